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

    [Fact]
    public void I6_TheInnkeeperAddsAFourthMemberPoisonsInHardModeHealsAndGivesChaos()
    {
        ToVillage();
        Assert.Equal(new[] { "Aurora" }, Party.Select(u => u.identifier));
        Assert.Contains("Message: \"Hellaron joined the party.\"", Innkeeper(4));
        Assert.Equal(new[] { "Aurora", "Fren", "Brigandine", "Hellaron" }, Party.Select(u => u.identifier));

        Assert.Contains("Message: \"The stew was bad: the party is poisoned.\"", Innkeeper(2));
        Assert.All(Party, u => Assert.InRange(u.Health, 11, 15));
        Assert.Contains("Message: \"The party is fully healed.\"", Innkeeper(1));
        Assert.All(Party, u => Assert.Equal(20, u.Health));

        Innkeeper(5, "wait 1");
        Assert.Equal(2, ChaosManager.Instance.chaosValue);
        Assert.Contains("chaosLabelLocalizer: \"Unruly\"", Screen("press U"));
    }

    [Fact]
    public void PoisonAndRestOutsideHardModeChangeNothingAndShowNoPopup()
    {
        ToVillage("NormalModeButton");
        Unit aurora = Party[0];
        aurora.Health = 12;
        Assert.DoesNotContain("Message:", Innkeeper(2, "wait 1"));
        Assert.Equal(12, aurora.Health);
        Assert.DoesNotContain("Message:", Innkeeper(1, "wait 1"));
        Assert.Equal(20, aurora.Health);
        Assert.Empty(GameManager.States);
    }
}
