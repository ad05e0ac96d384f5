// Board reactions, the end of a battle and the battle HUD: jobs B7, B8, B9 and M12 game over with M5 retry
// through the host's commands from the program's start, then the rules they rest on.
using System.Collections.Generic;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// xUnit runs test classes that share the "Engine" collection one after another, so these tests
/// never drive the shared engine at the same time as the other battle and ending tests.
/// </summary>
[Collection("Engine")]
public class BattleEndTests : HostTest
{
    /// <summary>
    /// Every caller has already reached the setup phase and chosen tile 1 4 before this runs, so
    /// the ForestNode click repeats; the first wait only needs setup with controls to hold
    /// afterwards, and the second waits for the player phase of the battle proper.
    /// </summary>
    void StartBattle()
    {
        runner.Execute("click ForestNode");
        Assert.True(Engine.RunUntil(() => Battle.IsSetupPhase && PlayerControls, 10));
        runner.Execute("click StartBattleButton");
        Assert.True(Engine.RunUntil(() => Battle.BattlePhase == BattleStates.Battle && Battle.IsPlayerPhase && PlayerControls, 10));
    }

    /// <summary>
    /// Read again on each access, so tests take a baseline first and compare against it: the chest
    /// adds one (potions + 1), and a load or a retry must bring the count back to the baseline.
    /// </summary>
    static int Potions => Resources.Load<Item>("Items/Item_Potion").amountOwned;

    // Aurora deployed at 1,4 walks over the Thorns (2,4) to the chest (3,4).
    void ToTheChest()
    {
        // Runs during setup, before StartBattle, so the click picks Aurora's deploy tile.
        runner.Execute("tile 1 4");
        StartBattle();
        // The first click of 3 4 marks the destination and the second carries the walk out, as B9
        // shows when the hit appears only after the second click.
        runner.Run(new[] { "tile 3 4", "tile 3 4" });
        Assert.True(Engine.RunUntil(() => PlayerControls, 5));
    }

    void EndTurnToThePlayerPhase()
    {
        // Waiting for the enemy phase first matters: without it, the next wait could pass at once
        // on the player phase that is still running.
        runner.Execute("press SelectEndTurn");
        Assert.True(Engine.RunUntil(() => Battle.IsEnemyPhase, 5));
        Assert.True(Engine.RunUntil(() => Battle.IsPlayerPhase && PlayerControls, 30));
    }

    [Fact]
    public void B7_ThornsHurtTheHeroAndTheCatapultsRockJoinsTheBattle()
    {
        ToTheMap();
        runner.Execute("click ForestNode");
        Assert.True(Engine.RunUntil(() => Battle.IsSetupPhase && PlayerControls, 10));
        var triggered = new List<string>();
        // Registered before the battle starts so the first step is recorded; the exact one-element
        // check below fails if the Thorns trigger twice or for another unit.
        AbstractMessenger<BattleMessages>.AddHandler<TileEffect, Unit>(BattleMessages.TileEffectTriggered, (e, u) => triggered.Add(e.name + " " + u.identifier));
        runner.Execute("tile 1 4");
        StartBattle();
        // One step onto the Thorns: stepped on once.
        runner.Run(new[] { "tile 2 4", "tile 2 4" });
        Assert.True(Engine.RunUntil(() => PlayerControls, 5));
        Unit aurora = UnitNamed("Aurora");
        // Aurora starts at 20 and the Thorns take 10; B9 checks the same state as a 0.5 health
        // fill.
        Assert.Equal(10, aurora.Health);
        Assert.True(aurora.HasStatusEffect(StatusEffectType.Bleed));
        Assert.Equal(new[] { "Thorns(Clone) Aurora" }, triggered);

        EndTurnToThePlayerPhase();
        // Reads the private target of the first CatapultAction found; after one full enemy phase
        // it must be aiming at the tile Aurora stands on.
        var target = (global::Tile)typeof(CatapultAction).GetField("targetTile", BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(UnityEngine.Object.FindObjectOfType<CatapultAction>());
        Assert.Same(aurora.CurrentTile, target);
        // Aurora steps off to 2 5 before ending the turn, so the rock lands on an empty tile and
        // can become a unit there.
        runner.Run(new[] { "tile 2 5", "tile 2 5", "press SelectEndTurn" });
        // Waits on the old target tile, not on Aurora, because the rock lands where the catapult
        // aimed.
        Assert.True(Engine.RunUntil(() => target.unit != null, 10));
        Assert.Equal("MorningStar", target.unit.identifier);
        Assert.Contains(target.unit, Battle.neutralUnits);
        Assert.Contains(target.unit, Battle.allUnits);
        Assert.Equal(0, Engine.ErrorCount);
    }

    // The forest won by the party, as host/battle-end.txt plays it after its restart (its comments say each move): in the
    // village the scribe's first visit turns cogni on and the Innkeeper's friends join; then four turns.
    static readonly string[] ToTheForest = { "wait 13", "click StartGameButton", "click NormalModeButton", "click SaveSlot2", "click ConfirmButton",
        "wait 8", "click VillageNode", "wait 3", "click Scribe", "click ContinueButton", "click ContinueButton",
        "click ContinueButton", "click ContinueButton", "click closeButton", "click Innkeeper", "wait 2", "click Answer4", "wait 1",
        "click ConfirmButton", "wait 2", "click ExitToMap", "wait 3", "click ForestNode", "wait 3", "click StartBattleButton", "wait 3",
        "tile 1 3", "tile 4 3", "tile 4 3", "wait 3", "tile 1 4", "tile 1 3", "tile 1 3", "wait 2", "tile 1 3", "tile 2 2", "tile 2 2", "wait 2",
        "press UpArrow", "press Return", "press SelectEndTurn", "wait 15" };

    /// <summary>
    /// Continues from the board ToTheForest leaves, with the Wolf at 5,3 (asserted before it runs).
    /// The three scripts run in this order, and each relies on the positions the previous one
    /// leaves.
    /// </summary>
    static readonly string[] RendIntoTheBarrel = { "tile 2 2", "tile 5 2", "tile 5 2", "wait 3", "press SelectSkill0", "tile 5 3", "wait 4",
        "press UpArrow", "press Return", "tile 4 3", "tile 3 4", "tile 3 4", "wait 3" };

    /// <summary>
    /// Ends on the winning blow; any change to its moves or waits shifts every later tile
    /// reference.
    /// </summary>
    static readonly string[] ToTheVictory = { "tile 3 3", "tile 3 3", "wait 3", "tile 1 1", "tile 2 3", "tile 2 3", "wait 3", "press SelectEndTurn",
        "wait 16", "tile 3 4", "press SelectAttack", "tile 3 5", "wait 4", "tile 2 3", "tile 2 5", "tile 2 5", "wait 3", "press SelectAttack",
        "tile 3 5", "wait 4", "press UpArrow", "press Return", "press UpArrow", "press Return", "tile 5 2", "tile 6 1", "tile 6 1", "wait 3",
        "press SelectSkill0", "tile 6 0", "wait 4", "press DownArrow", "press Return", "tile 3 3", "tile 5 1", "tile 5 1", "wait 3",
        "press RightArrow", "press Return", "wait 15", "tile 6 1", "press SelectSkill0", "tile 7 1", "wait 9" };

    // From the rewards: the skill Aurora learns (its tutorial's pages) and the customization (its tutorial's), closed.
    static readonly string[] PastTheLearnedSkill = { "click ContinueButton", "wait 3", "click ContinueButton", "click ContinueButton",
        "click ContinueButton", "click ContinueButton", "wait 2", "click SkillCard1", "click ConfirmButton", "wait 1", "click ConfirmButton", "wait 2",
        "click ContinueButton", "click ContinueButton", "click ContinueButton", "click ContinueButton", "click ContinueButton", "click ContinueButton",
        "click ContinueButton", "click CloseButton", "wait 6" };

    [Fact]
    public void B8_TheForestWonByInputBreaksTheBarrelQuickSelectsAHeroShowsTheVictoryPaysTheRewardsAndRunsItsEvents()
    {
        // Registered before ToTheForest runs so the chest's completion in RendIntoTheBarrel is
        // caught; exactly one completed objective is expected.
        var completed = new List<Objective>();
        AbstractMessenger<BattleMessages>.AddHandler<Objective>(BattleMessages.ObjectiveCompleted, o => completed.Add(o));
        runner.Run(ToTheForest);
        Unit barrel = UnitNamed("Barrel"), wolf = UnitNamed("Wolf");
        global::Tile tile = barrel.CurrentTile;
        Assert.Equal(new Vector2(5, 3), wolf.CurrentTile.Coordinates);
        Item ether = Resources.Load<Item>("Items/Item_Ether");
        // Baselines are taken after ToTheForest, so the checks below count only what the barrel,
        // chest and victory add.
        int ethers = ether.amountOwned, potions = Potions, cogni = Inventory.Instance.Cogni;

        // B7: Rend pushes the Wolf into the barrel, which breaks; its blast after the action ends the Wolf, drops the
        // barrel's Ether and takes its tile out. Brigandine then takes the chest: its objective is completed.
        runner.Run(RendIntoTheBarrel);
        Assert.False(wolf.IsAlive);
        Assert.DoesNotContain(barrel, Battle.neutralUnits);
        Assert.False(tile.walkable);
        Assert.Equal(ethers + 1, ether.amountOwned);
        Assert.True(completed.Count == 1 && completed[0].successful);

        // B9: the second quick select portrait picks the next hero.
        Assert.Contains("text   UnitName: \"Fren\"", Screen("click QuickUnitSelection(Clone) 2"));

        runner.Run(ToTheVictory);
        Assert.True(VictoryScreen.Instance.gameObject.activeSelf);
        Assert.Contains("text   rankTextLocalizer: \"All objectives completed\"", Screen());
        // Continue, pressed while the objective's reward is shown, skips the count without paying that reward twice.
        runner.Run(new[] { "click RankContinueButton", "click ConfirmButton" });
        // 50 + 10 is the 60 the rewards screen shows; a second payment of either part pushes the
        // total past 60, and the recheck after the rewards screen catches a late one.
        Assert.True(Engine.RunUntil(() => Inventory.Instance.Cogni == cogni + 50 + 10, 6));
        string rewards = Screen("click ContinueButton");
        Assert.Contains("text   Cogni: \"60\"", rewards);
        Assert.Contains("text   Experience: \"270\"", rewards);
        Assert.Equal(cogni + 50 + 10, Inventory.Instance.Cogni);
        Assert.Equal(potions + 2, Potions);
        // Level 3 and 20 exp are the result after the 270 experience shown on the rewards screen.
        Assert.Equal((3, 20), (UnitNamed("Aurora").level, UnitNamed("Aurora").exp));
        Assert.Contains("scene SCN_WorldMap", Screen(PastTheLearnedSkill));
        // The battle's events run by the time the world map is back, so the next connection is
        // already visible.
        Assert.True(Resources.Load<MapConnection>("Map/ForestMines").visible);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void M12_GameOverLoadsTheLastSaveAndM5RetryRestartsTheBattleWithItsObjectivesOpen()
    {
        ToTheMap();
        runner.Execute("click ForestNode");
        Assert.True(Engine.RunUntil(() => Battle.IsSetupPhase && PlayerControls, 10));
        // Taken in setup, before the chest, so it is the count the last save and the retry must
        // restore.
        int potions = Potions;
        // The same objective object must come back as Objectives.objectives[0] after the retry, so
        // the retry reopens this instance rather than making a new one.
        Objective chest = Resources.Load<Battle>("Battles/Forest").objectives[0];
        ToTheChest();
        Assert.True(chest.successful);
        Assert.Equal(potions + 1, Potions);
        EndTurnToThePlayerPhase();
        // A second end turn without moving leaves the party to the enemy until game over.
        runner.Execute("press SelectEndTurn");
        Assert.True(Engine.RunUntil(() => GameOverScreen.Instance.gameObject.activeSelf, 30));
        Assert.Contains(GameState.Unpausable, GameManager.States);
        Assert.False(PartyManager.Instance.GetUnit(0).IsAlive);

        runner.Execute("click loadLastSaveButton");
        Assert.True(Engine.RunUntil(() => Battle.IsSetupPhase && PlayerControls, 10));
        // The reload restores full health, takes back the chest's potion and removes the
        // MorningStar the catapult dropped.
        Assert.Equal(20, UnitNamed("Aurora").Health);
        Assert.Equal(potions, Potions);
        Assert.Null(UnitNamed("MorningStar"));
        Assert.DoesNotContain(GameState.Unpausable, GameManager.States);

        runner.Execute("tile 1 4");
        StartBattle();
        runner.Run(new[] { "tile 3 4", "tile 3 4" });
        Assert.True(chest.successful);
        // The chest is taken again so the retry has a completed objective to reopen; the retry
        // must also undo the potion once more.
        runner.Run(new[] { "wait 1", "press Escape", "click retryButton", "click ConfirmButton" });
        Assert.True(Engine.RunUntil(() => Battle.IsSetupPhase && PlayerControls, 10));
        Assert.Equal(potions, Potions);
        runner.Execute("tile 1 4");
        StartBattle();
        Assert.False(chest.Completed);
        Assert.Same(chest, Objectives.objectives[0]);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void B9_SnapshotAndPopUpShowTheHitAndTheSpeedToggleAndHotkeySendTheSpeed()
    {
        ToTheMap();
        runner.Execute("click ForestNode");
        Assert.True(Engine.RunUntil(() => Battle.IsSetupPhase && PlayerControls, 10));
        runner.Execute("tile 1 4");
        StartBattle();
        runner.Execute("tile 3 4");
        // The second click performs the walk over the Thorns, so the captured screen holds the
        // 10-damage pop-up and the Bleed icon.
        string hit = Screen("tile 3 4");
        Assert.Contains("text   Text: \"10\"", hit);
        Assert.Contains("image  StatusEffectIcon(Clone): StatusIcon_Bleed", hit);
        UnitSnapshot snapshot = UnitNamed("Aurora").snapshot;
        // 10 of 20 health left gives the 0.5 fill.
        Assert.Equal(0.5f, SceneKit.Get<UnityEngine.UI.Image>(snapshot, "healthFill").fillAmount);

        var speeds = new List<bool>();
        AbstractMessenger<BattleMessages>.AddHandler<bool>(BattleMessages.ChangeBattleSpeed, speeds.Add);
        // Each input sends one message: the toggle sends true, then F1 sends false, and the order
        // is checked.
        runner.Run(new[] { "click speedToggle", "press F1" });
        Assert.Equal(new[] { true, false }, speeds);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void HUD_HidesOnALoadAndComesBackWithTheNextBattle()
    {
        ToTheMap();
        runner.Execute("click ForestNode");
        Assert.True(Engine.RunUntil(() => Battle.IsSetupPhase && PlayerControls, 10));
        // Loading slot 2 from the pause menu during setup leaves the battle for the world map,
        // where the HUD must be hidden.
        runner.Run(new[] { "press Escape", "click loadButton", "click SaveSlot2", "click ConfirmButton", "wait 5" });
        Assert.Equal("SCN_WorldMap", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.False(BattleScreen.Instance.gameObject.activeSelf);

        runner.Execute("click ForestNode");
        Assert.True(Engine.RunUntil(() => Battle.IsSetupPhase && PlayerControls, 10));
        Assert.True(BattleScreen.Instance.gameObject.activeSelf);
        Assert.Contains("button StartBattleButton", Screen());
        Vector3 far = new Vector3(0f, 1000f, 0f);
        // After the reload, the highlighter must still create a skill tile placed exactly at the
        // requested point.
        Assert.Equal(far, GridHighlighter.Instance.CreateSkillTile(far).transform.position);
        Assert.Equal(0, Engine.ErrorCount);
    }
}
