// The party (issue 16): jobs I4, I5, I6 through the host's commands, then the rules they rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[Collection("Engine")]
public class PartyTests : IDisposable
{
    readonly string data = Path.Combine(Path.GetTempPath(), "tactics-rpg-test-" + Guid.NewGuid().ToString("N"));
    readonly CommandRunner runner = new CommandRunner(new StringWriter());

    public PartyTests()
    {
        runner.Boot(data);
        runner.Run(new[] { "wait 13" });
    }

    public void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(data))
        {
            Directory.Delete(data, true);
        }
    }

    string Screen(params string[] commands)
    {
        runner.Run(commands);
        runner.Execute("screen");
        return runner.LastScreen;
    }

    void ToVillage(string mode = "HardModeButton")
    {
        runner.Run(new[] { "click StartGameButton", "click " + mode, "click SaveSlot1", "wait 8", "click VillageNode", "wait 2" });
    }

    // The Innkeeper's answer, its popup (if any) closed.
    string Innkeeper(int answer, string close = "click ConfirmButton")
    {
        string said = Screen("click Innkeeper", "wait 2", "click Answer" + answer, "wait 1");
        runner.Run(new[] { close, "wait 2" });
        return said;
    }

    static List<Unit> Party => PartyManager.Instance.activeUnits;

    static Unit Aurora => Party[0];

    // The forest battle from the village, won at its start through the battle's judge: the attacks that would win it
    // (B4) and the battle's end screens (issue 15) are not played yet. Its victory screen pays the battle's rewards.
    void ForestVictory()
    {
        runner.Run(new[] { "click ExitToMap", "wait 3", "click ForestNode", "wait 3", "click StartBattleButton", "wait 3" });
        UnityEngine.Object.FindObjectOfType<BattleJudge>().EndBattle(true);
        runner.Run(new[] { "wait 4", "click RankContinueButton", "click ConfirmButton", "wait 6" });
    }

    [Fact]
    public void I4_ATomeAPotionAPointAndThePotionOfUndoInTheCustomization()
    {
        ToVillage();
        Innkeeper(3, "click closeButton");
        Innkeeper(2);
        Innkeeper(2);
        int health = Aurora.Health;
        Assert.InRange(health, 2, 10);
        Assert.Contains("totalMightValue: \"<color=#FF0000>5</color>\"", Screen("press U"));
        Assert.Contains("totalMightValue: \"<color=#FF0000>7</color>\"", Screen("click TomeSlot1", "click TomeButton(Clone)"));
        string refused = Screen("click MightNode1", "click MightRow");
        Assert.Contains("pointsAvailableValue: \"0\"", refused);
        Assert.DoesNotContain("Message:", refused);
        Assert.Contains("healthText: \"" + (health + 10) + "/20\"", Screen("click itemsButton", "click ItemButton(Clone)", "click UnitSlot1"));
    }

    [Fact]
    public void I6_TheInnkeeperAddsAFourthMemberPoisonsInHardModeHealsAndGivesChaos()
    {
        ToVillage();
        Assert.Equal(new[] { "Aurora" }, Party.Select(u => u.identifier));
        Assert.Contains("Message: \"Hellaron joined the party.\"", Innkeeper(4));
        Assert.Equal(new[] { "Aurora", "Fren", "Brigandine", "Hellaron" }, Party.Select(u => u.identifier));

        Assert.Contains("Message: \"The stew was bad: the party is poisoned.\"", Innkeeper(2));
        Assert.All(Party, u => Assert.InRange(u.Health, u.MaxHealth - 9, u.MaxHealth - 5));
        Assert.InRange(Aurora.Health, 11, 15);
        Assert.Contains("Message: \"The party is fully healed.\"", Innkeeper(1));
        Assert.All(Party, u => Assert.Equal(u.MaxHealth, u.Health));

        Innkeeper(5, "wait 1");
        Assert.Equal(2, ChaosManager.Instance.chaosValue);
        Assert.Contains("chaosLabelLocalizer: \"Unruly\"", Screen("press U"));
    }

    [Fact]
    public void PoisonAndRestOutsideHardModeChangeNothingAndShowNoPopup()
    {
        ToVillage("NormalModeButton");
        Unit aurora = Aurora;
        aurora.Health = 12;
        Assert.DoesNotContain("Message:", Innkeeper(2, "wait 1"));
        Assert.Equal(12, aurora.Health);
        Assert.DoesNotContain("Message:", Innkeeper(1, "wait 1"));
        Assert.Equal(20, aurora.Health);
        Assert.Empty(GameManager.States);
    }
}
