// The world map, the village and its HUD, pause, save and load: jobs W2, M13, M5, M4, from the start.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

[Collection("Engine")]
public class WorldTests : HostTest
{
    // A save file with its whitespace folded.
    string Saved(string file)
    {
        // Folding every whitespace run to one space lets asserts match JSON fragments such as
        // "\"hash\": 3002, \"visible\": false" whatever the file's line breaks and indentation.
        return Regex.Replace(File.ReadAllText(Path.Combine(data, file)), @"\s+", " ");
    }

    // A new game in the second slot, played to the world map.
    void NewGame()
    {
        // Thirteen seconds reach the menu, and six more after the slot choice land on the world
        // map, which is then checked.
        runner.Run(new[] { "wait 13", "click StartGameButton", "click NormalModeButton", "click SaveSlot2", "click ConfirmButton", "wait 6" });
        Assert.Equal(GameScenes.WorldMapScene, SceneManager.GetActiveScene().name);
    }

    void ToVillage()
    {
        NewGame();
        runner.Run(new[] { "click VillageNode", "wait 3" });
        Assert.Equal(GameScenes.VillageScene, SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Looked up on each use, so it reads the marker of the scene currently loaded.
    /// </summary>
    static Transform Marker => Engine.Find("PlayerMarker").transform;

    [Fact]
    public void W2_TheMarkerWalksToAClickedNodeWhoseEventsRun()
    {
        NewGame();
        // The marker starts at the origin.
        Assert.Equal(Vector3.zero, Marker.position);
        Assert.Contains("scene SCN_Village", Screen("click VillageNode", "wait 3"));

        Assert.Contains("scene SCN_WorldMap", Screen("click ExitToMap", "wait 3"));
        Location forest = Resources.Load<Location>("Locations/Forest");
        Assert.False(forest.visited);
        // With no settle time the test catches the walk in progress, while Animation is on the
        // stack.
        runner.SettleSeconds = 0f;
        runner.Execute("click ForestNode");
        Assert.Contains(GameState.Animation, GameManager.States);
        Assert.True(Engine.RunUntil(() => forest.visited, 3));
        // The forest node lies at (4, 0, 0). The marker must end within 0.01 of it.
        Assert.True(Vector3.Distance(new Vector3(4f, 0f, 0f), Marker.position) < 0.01f);
        Assert.Equal("Forest", GameManager.CurrentNode);
        // Arrival removes the Animation state and records the node before the forest scene loads.
        Assert.DoesNotContain(GameState.Animation, GameManager.States);
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "SCN_Forest", 3));
    }

    [Fact]
    public void W2_ARevealOpensTheMinesRouteAndAutosaves()
    {
        NewGame();
        MapConnection route = Resources.Load<MapConnection>("Map/ForestMines");
        // Before the reveal there is no mines node, and the save records the route as hidden.
        Assert.Null(Engine.Find("MinesNode"));
        Assert.Contains("\"hash\": 3002, \"visible\": false", Saved("SaveData_1.data"));

        Resources.Load<EventCollection>("Map/RevealMines").Execute();
        // The reveal plays as an animation, and six seconds later it has ended.
        Assert.Contains(GameState.Animation, GameManager.States);
        runner.Execute("wait 6");
        Assert.True(route.visible);
        Assert.True(Engine.Find("MinesNode").GetComponent<BoxCollider2D>().enabled);
        Assert.Empty(GameManager.States);
        // The reveal wrote the save again, which now records the route as visible.
        Assert.Contains("\"hash\": 3002, \"visible\": true", Saved("SaveData_1.data"));
    }

    [Fact]
    public void W2_ANewGameAfterQuittingStartsFromAFreshWorld()
    {
        NewGame();
        Resources.Load<EventCollection>("Map/RevealMines").Execute();
        runner.Run(new[] { "wait 6", "press Escape", "click quitButton", "click ConfirmButton", "wait 3" });
        // Quitting to the menu leaves the route asset visible.
        Assert.True(Resources.Load<MapConnection>("Map/ForestMines").visible);

        NewGame();
        // Only a new game resets the world assets, hiding the route and closing the mines.
        Assert.False(Resources.Load<MapConnection>("Map/ForestMines").visible);
        Assert.False(Resources.Load<Location>("Locations/Mines").open);
        Assert.Null(Engine.Find("MinesNode"));
    }

    [Fact]
    public void M13_TheVillageHudOpensCustomizationGlossaryAndQuestLog()
    {
        ToVillage();
        string hud = Screen();
        Assert.Empty(GameManager.States);
        Assert.Contains("button CustomizeButton", hud);
        Assert.Contains("button journalToggle", hud);

        // U opens customization over the HUD. LastScreen is the dump of that same press.
        Assert.Contains("button NextUnitButton", Screen("press U"));
        Assert.DoesNotContain("button CustomizeButton", runner.LastScreen);
        Assert.Contains("button CustomizeButton", Screen("click CloseButton"));

        // S opens the glossary with one Screen state. Its close removes it.
        Assert.Contains("button Tab1", Screen("press S"));
        Assert.Equal(new List<GameState> { GameState.Screen }, GameManager.States);
        Assert.DoesNotContain("button Tab1", Screen("click CloseButton"));

        // V hides the journal toggle, and a second press brings it back.
        Assert.DoesNotContain("journalToggle", Screen("press V"));
        Assert.Contains("journalToggle", Screen("press V"));
    }

    [Fact]
    public void M5_PauseStopsTimeAndQuitLeadsToAFreshMenu()
    {
        ToVillage();
        string paused = Screen("press Escape");
        // Pausing sets the time scale to zero and pushes the Pause state.
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains(GameState.Pause, GameManager.States);
        Assert.Contains("button resumeButton", paused);
        Assert.DoesNotContain("button CustomizeButton", paused);
        // The pause menu covers the scene: a click on the Elder under it is refused.
        Assert.Contains("covered by 'PauseMenu'", Run("click Elder"));
        // The refused click started no dialogue.
        Assert.DoesNotContain(GameState.Dialogue, GameManager.States);

        // A second Escape resumes. Time runs again and the stack is empty.
        runner.Execute("press Escape");
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(GameManager.States);

        Assert.Contains("Quit to the main menu?", Screen("press Escape", "click quitButton"));
        Assert.Contains("scene SCN_MainMenu", Screen("click ConfirmButton", "wait 3"));
        // Quitting to the menu leaves exactly one GameManager alive.
        Assert.Single(Engine.LiveComponents().OfType<GameManager>());
        Assert.Equal(new List<GameState> { GameState.MainMenu, GameState.Screen }, GameManager.States);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void M4_SaveFromPauseThenLoadFromTheMenuAndInPlay()
    {
        ToVillage();
        GameManager.HasLockpick = true;
        // SaveSlot1 writes SaveData_0.data, including the current scene and the flag set just
        // before.
        Assert.Contains("Game saved.", Screen("press Escape", "click saveButton", "click SaveSlot1"));
        string save = File.ReadAllText(Path.Combine(data, "SaveData_0.data"));
        Assert.Contains("\"savedActiveScene\": \"SCN_Village\"", save);
        Assert.Contains("\"hasLockpick\": true", save);
        // Saving again to the same slot asks first.
        Assert.Contains("Overwrite the saved game in this slot?", Screen("click ConfirmButton", "click saveButton", "click SaveSlot1"));
        runner.Run(new[] { "click CancelButton", "click BackButton", "click quitButton", "click ConfirmButton", "wait 3" });

        // A new game clears the flag, so the loads below show it coming back from the file.
        NewGame();
        Assert.False(GameManager.HasLockpick);
        runner.Run(new[] { "press Escape", "click quitButton", "click ConfirmButton", "wait 3" });
        // the save also holds a quest that the game's data no longer has, read by a new run: the load skips it
        string path = Path.Combine(data, "SaveData_0.data");
        // Prepending the object with a comma after it keeps the savedQuests array valid JSON ahead
        // of the entries already there.
        File.WriteAllText(path, File.ReadAllText(path).Replace("\"savedQuests\": [", "\"savedQuests\": [{\"hash\": 3999, \"savedTasks\": []},"));
        // A restart reads the changed file fresh, and thirteen seconds reach the menu.
        runner.Run(new[] { "restart", "wait 13" });
        Assert.Contains("This slot is empty.", Screen("click LoadGameButton", "click SaveSlot3"));
        // Loading slot 1 from the menu returns to the village despite the extra quest.
        Assert.Contains("scene SCN_Village", Screen("click ConfirmButton", "click SaveSlot1", "wait 4"));
        Assert.True(GameManager.HasLockpick);
        Assert.Empty(GameManager.States);

        // Clearing the flag again lets the load from the pause menu show that it restores the
        // flag.
        GameManager.HasLockpick = false;
        Assert.Contains("Load this game?", Screen("press Escape", "click loadButton", "click SaveSlot1"));
        Assert.Contains("scene SCN_Village", Screen("click ConfirmButton", "wait 4"));
        Assert.True(GameManager.HasLockpick);
        // Loading from the pause menu leaves time running again.
        Assert.Equal(1f, Time.timeScale);
    }
}
