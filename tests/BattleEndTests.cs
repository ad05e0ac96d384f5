// Board reactions, the end of a battle and the battle HUD (issue 15): jobs B7, B8, B9 and M12 game over with M5 retry
// through the host's commands from the program's start, then the rules they rest on.
using System;
using System.Collections.Generic;
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[Collection("Engine")]
public class BattleEndTests : IDisposable
{
    readonly string data = Path.Combine(Path.GetTempPath(), "tactics-rpg-test-" + Guid.NewGuid().ToString("N"));
    readonly StringWriter output = new StringWriter();
    readonly CommandRunner runner;

    public BattleEndTests()
    {
        runner = new CommandRunner(output);
        runner.Boot(data);
    }

    public void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(data))
        {
            Directory.Delete(data, true);
        }
    }

    static BattleManager Battle => BattleManager.Instance;

    static bool PlayerControls => PlayerController.Instance.CanControl;

    static Unit UnitNamed(string identifier) => Battle.allUnits.Find(u => u.identifier == identifier);

    string Screen(params string[] commands)
    {
        runner.Run(commands);
        runner.Execute("screen");
        return runner.LastScreen;
    }

    // A new game to the map; with cogni, the scribe's first visit in the village enables it on the way.
    void ToTheMap(bool cogni = false)
    {
        runner.Run(new[] { "wait 13", "click StartGameButton", "click NormalModeButton", "click SaveSlot2", "wait 8" });
        if (cogni)
        {
            runner.Run(new[] { "click VillageNode", "wait 3", "click Scribe", "click closeButton", "click ExitToMap", "wait 3" });
        }
    }

    void StartBattle(Battle battle = null)
    {
        if (battle == null)
        {
            runner.Execute("click ForestNode");
        }
        else
        {
            BattleManager.Setup.LoadAndStartBattle(battle);
        }
        Assert.True(Engine.RunUntil(() => Battle.IsSetupPhase && PlayerControls, 10));
        runner.Execute("click StartBattleButton");
        Assert.True(Engine.RunUntil(() => Battle.BattlePhase == BattleStates.Battle && Battle.IsPlayerPhase && PlayerControls, 10));
    }

    [Fact]
    public void B8_KillingTheLastEnemyShowsTheVictoryScreenPaysTheRewardsAndRunsItsEvents()
    {
        ToTheMap(cogni: true);
        Item potion = Resources.Load<Item>("Items/Item_Potion");
        int potions = potion.amountOwned, cogni = Inventory.Instance.Cogni;
        StartBattle(Resources.Load<Battle>("BattleEnd/Skirmish"));
        var completed = new List<Objective>();
        AbstractMessenger<BattleMessages>.AddHandler<Objective>(BattleMessages.ObjectiveCompleted, o => completed.Add(o));
        runner.Execute("press SelectEndTurn");
        Engine.RunUntil(() => VictoryScreen.Instance.gameObject.activeSelf, 10);
        Console.WriteLine(Screen() + output);
        Assert.True(VictoryScreen.Instance.gameObject.activeSelf);
        Assert.Single(completed);
        Assert.True(completed[0].successful);
        string rank = Screen("wait 3");
        Console.WriteLine(rank);
        string rewards = Screen("click RankContinueButton", "click ConfirmButton", "wait 6");
        Console.WriteLine(rewards);
        Assert.Equal(cogni + 25, Inventory.Instance.Cogni);
        Assert.Equal(potions + 1, potion.amountOwned);
        string map = Screen("click ContinueButton", "wait 6");
        Console.WriteLine(map);
        Assert.True(Resources.Load<MapConnection>("Map/ForestMines").visible);
        Assert.Equal(0, Engine.ErrorCount);
    }
}
