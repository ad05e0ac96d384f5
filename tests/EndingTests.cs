// The story's set pieces and the way out: jobs W7 (cinematic, scene animation, memory, Aurora's dream)
// and M12 (outro, to be continued, credits, reload) from the program's start, then the cinematic's act hand-on.
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

[Collection("Engine")]
public class EndingTests : HostTest
{
    static string Scene => SceneManager.GetActiveScene().name;

    new static Vector2? Place(Unit unit) => unit.CurrentTile ? unit.CurrentTile.Coordinates : (Vector2?)null;

    void ToVillage()
    {
        runner.Run(new[] { "wait 13", "click StartGameButton", "click NormalModeButton", "click SaveSlot2", "wait 8", "click VillageNode", "wait 2" });
        Assert.Equal(GameScenes.VillageScene, Scene);
    }

    [Fact]
    public void W7_W8_TheForestCinematicPlaysBothActsInOrderThenPopsItsStateIntoTheObjectivesTutorialAndTheBattle()
    {
        ToVillage();
        int ended = 0;
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.CinematicEnded, () => ended++);
        // The Innkeeper's friends join: the trail's spawns bring the party that is there.
        runner.Run(new[] { "click Innkeeper", "wait 2", "click Answer4", "wait 1", "click ConfirmButton", "wait 2" });
        Unit aurora = PartyManager.Instance.GetUnit(0);
        runner.Execute("click ForestTrail");

        // Act 1: placed by its start event, Aurora walks in; its end event brings the battle's foes.
        Assert.True(Engine.RunUntil(() => Place(aurora) == new Vector2(2, 2), 5));
        Assert.Contains(GameState.Cinematic, GameManager.States);
        Assert.Empty(Battle.enemyUnits);
        Assert.True(Engine.RunUntil(() => Battle.enemyUnits.Count == 3, 5));
        // Act 2: its start event sets her back; its track puts her on the deploy line; its end event starts the objectives
        // tutorial (once: the trail's next use leads to the battle's setup).
        Assert.Equal(new Vector2(1, 2), Place(aurora));
        Assert.Contains(GameState.Cinematic, GameManager.States);
        Assert.True(Engine.RunUntil(() => !GameManager.States.Contains(GameState.Cinematic), 5));
        Assert.Equal(new Vector2(1, 3), Place(aurora));
        Assert.Equal(1, ended);
        Assert.False(CinematicManager.Instance.IsInCinematic);
        Assert.True(Resources.Load<global::Boolean>("Guides/ObjectivesTutorialDone").isTrue);
        Assert.Contains("Title: \"Extra objectives\"\n  text   Message: \"Some battles have extra objectives.\"", Screen("wait 1"));
        Assert.Contains("Message: \"Complete them for more experience and cogni.\"", Screen("click ContinueButton", "click ContinueButton"));

        // Its last page's Continue ends it and starts the battle.
        runner.Execute("click ContinueButton");
        Assert.Null(TutorialManager.Instance.ActiveTutorial);
        Assert.True(Engine.RunUntil(() => Battle.IsPlayerPhase && PlayerController.Instance.CanControl, 10));
        Assert.Contains("text   text: \"Collect the treasure chest\"", Screen());
        Assert.Equal(PartyManager.Instance.activeUnits, Battle.playerUnits.OrderBy(u => PartyManager.Instance.activeUnits.IndexOf(u)));
    }

    [Fact]
    public void W7_TheBellsSceneAnimationPlaysOnItsDispatchAndTheMemoryShowsItsLinesThenReturns()
    {
        ToVillage();
        runner.Execute("click BellTower");
        var bell = Engine.Find("BellAnimation").GetComponent<SceneAnimation>();
        Assert.Contains(GameState.Animation, GameManager.States);
        Assert.True(bell.anim.enabled);
        Assert.Contains("button CustomizeButton", Screen("wait 2"));
        Assert.Empty(GameManager.States);
        Assert.False(bell.anim.enabled);

        string first = Screen("click MemoryStone", "wait 3");
        Assert.Contains("scene SCN_MemoryPlayer", first);
        Assert.Contains("MemoryText: \"Aurora: I remember the sea", first);
        Assert.Contains("MemoryText: \"Mother: Sleep now", Screen("wait 5"));
        Assert.Contains("scene SCN_Village, t=", Screen("wait 8"));
        Assert.Empty(GameManager.States);
    }

    [Fact]
    public void W7_M12_InTheDreamAKilledShadeIsReplacedInColumnTwoAndTheDefeatLeadsThroughTheOutroToTheCredits()
    {
        ToVillage();
        // W8: the dream's battle starts the battle tutorial: its pages, then the setup tile, the start, the move tile, the
        // skill on its tile (which then stops pulsing) and the facing, each as it asks, then its last pages.
        string first = Screen("click DreamGate", "wait 2");
        Assert.Equal(GameScenes.DreamScene, Scene);
        Assert.Contains("Title: \"Battles\"\n  text   Message: \"In battle your party fights on a grid of tiles.\"", first);
        Assert.Equal(new[] { "Aurora", "Fren", "Brigandine" }, PartyManager.Instance.activeUnits.ConvertAll(u => u.identifier));
        var shades = new List<Unit>(Battle.enemyUnits);
        Unit archer = shades.Find(u => u.identifier == "DreamArcher");
        Assert.Contains("board  blue tiles 13,7\n", Screen("click ContinueButton", "click ContinueButton", "click ContinueButton", "click ContinueButton", "wait 3"));
        Assert.Contains("Message: \"When your units are ready, start the battle.\"", Screen("tile 13 7"));
        Assert.Contains("Message: \"A battle goes in phases: yours, then the enemy's.\"", Screen("click StartBattleButton", "wait 3"));
        runner.Run(Enumerable.Repeat("click ContinueButton", 7).ToArray());
        Assert.Contains("board  blue tiles 12,8\n", Screen());
        Assert.Contains("Message: \"Select Aurora's skill.\"", Screen("tile 12 8", "tile 12 8", "wait 2", "click ContinueButton", "click ContinueButton"));
        Assert.Contains("board  red tiles 8,9\n", Screen("click Skill1Button"));
        Assert.Contains("Title: \"Facing\"", Screen("tile 8 9", "wait 3"));
        Assert.Equal(Vector3.one, global::Grid.GetTile(new Vector2(8, 9)).transform.localScale);
        Assert.Contains("Message: \"Now try to win the battle on your own.\"", Screen("press LeftArrow", "press Return", "wait 1"));
        runner.Run(new[] { "click ContinueButton", "click ContinueButton", "click ContinueButton" });
        Assert.Null(TutorialManager.Instance.ActiveTutorial);
        Assert.Equal(new Vector2(12, 8), Place(PartyManager.Instance.GetUnit(0)));
        Assert.True(Battle.IsPlayerPhase && PlayerController.Instance.CanControl);

        // The archer walks into the dream's fire; a new shade walks into column 2.
        runner.Execute("press SelectEndTurn");
        Assert.True(Engine.RunUntil(() => !archer.IsAlive, 10));
        Unit spawned = null;
        Assert.True(Engine.RunUntil(() => (spawned = Battle.enemyUnits.Find(u => !shades.Contains(u) && u.CurrentTile)) != null, 10));
        Assert.Equal(2f, Place(spawned).Value.x);

        // The party falls: the scripted defeat fades to black in the dream, then the story goes on to the outro.
        var fader = ScreenFader.Instance.GetComponent<CanvasGroup>();
        Assert.True(Engine.RunUntil(() => fader.alpha >= 0.99f, 30));
        Assert.Equal(GameScenes.DreamScene, Scene);
        Assert.True(Engine.RunUntil(() => Scene == GameScenes.OutroScene, 5));
        Assert.True(Engine.RunUntil(() => Scene == GameScenes.ToBeContinuedScene, 15));

        string buttons = Screen("wait 9");
        Assert.Contains("button ContinueButton", buttons);
        Assert.Contains("Open this link in your browser?", Screen("click DiscordButton"));
        runner.Run(new[] { "click CancelButton", "click ContinueButton" });
        Assert.True(Engine.RunUntil(() => Scene == GameScenes.CreditsScene, 5));
    }

    [Fact]
    public void M12_TheCreditsScrollAndReloadSceneLeavesOneGameManagerAndAFreshMenu()
    {
        runner.Run(new[] { "wait 13", "click CreditsButton", "wait 1" });
        Transform container = Engine.Find("CreditsContainer").transform;
        float start = container.localPosition.y;
        runner.Execute("wait 1");
        Assert.True(container.localPosition.y > start);
        Assert.Contains("ThankYou: \"Thank you for playing!\"", Screen("wait 3"));

        Assert.True(Engine.RunUntil(() => Scene == GameScenes.MainMenuScene && GameManager.States.Contains(GameState.Screen), 15));
        Assert.Single(Engine.LiveComponents().OfType<GameManager>());
        Assert.Equal(new List<GameState> { GameState.MainMenu, GameState.Screen }, GameManager.States);
        Assert.Contains("button StartGameButton", Screen());
    }

    // A cinematic's acts, each with a start and an end event, and its own end event, recorded in order.
    static Cinematic Scripted(List<string> played, int acts, bool waitsForStart)
    {
        var cinematic = ScriptableObject.CreateInstance<Cinematic>();
        cinematic.sceneName = GameScenes.ForestScene;
        cinematic.PreStartEventCollection = Events(waitsForStart ? new GameEvent[] { ScriptableObject.CreateInstance<StartCinematic>() } : new GameEvent[0]);
        cinematic.OnEndEventCollection = Events(Record(played, "end"));
        for (int i = 1; i <= acts; i++)
        {
            var act = ScriptableObject.CreateInstance<CinematicAct>();
            act.OnStartEvents = Events(Record(played, "act" + i + " start"));
            act.OnEndEvents = Events(Record(played, "act" + i + " end"));
            cinematic.acts.Add(act);
        }
        return cinematic;
    }

    static EventCollection Events(params GameEvent[] events)
    {
        var collection = ScriptableObject.CreateInstance<EventCollection>();
        collection.events = events;
        return collection;
    }

    static GameEvent Record(List<string> played, string name)
    {
        var record = ScriptableObject.CreateInstance<ExecuteUnityEvent>();
        record.unityEvent.AddListener(() => played.Add(name));
        return record;
    }

    [Fact]
    public void W7_ACinematicEndsAfterItsLastActAndOneWithoutActsEndsOnceStarted()
    {
        runner.Execute("wait 13");
        var played = new List<string>();
        CinematicManager.Instance.OpenCinematic(Scripted(played, 1, false));
        Assert.True(Engine.RunUntil(() => played.Contains("end"), 5));
        runner.Execute("wait 1");
        Assert.Equal(new[] { "act1 start", "act1 end", "end" }, played);

        played.Clear();
        CinematicManager.Instance.OpenCinematic(Scripted(played, 0, true));
        Assert.True(Engine.RunUntil(() => played.Contains("end"), 5));
        runner.Execute("wait 1");
        Assert.Equal(new[] { "end" }, played);
        Assert.False(CinematicManager.Instance.IsInCinematic);
        Assert.DoesNotContain(GameState.Cinematic, GameManager.States);
        Assert.Equal(0, Engine.ErrorCount);
    }
}
