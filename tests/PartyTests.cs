// The party: jobs I4, I5, I6 through the host's commands, then the rules they rest on.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class PartyTests : HostTest
{
    public PartyTests()
    {
        // Every test starts from the title screen reached after this wait.
        runner.Run(new[] { "wait 13" });
    }

    void ToVillage(string mode = "HardModeButton")
    {
        runner.Run(new[] { "click StartGameButton", "click " + mode, "click SaveSlot1", "wait 8", "click VillageNode", "wait 2" });
    }

    // The Innkeeper's answer, its popup (if any) closed.
    string Innkeeper(int answer, string close = "click ConfirmButton")
    {
        // The screen is read before the popup closes, so the returned text holds the Innkeeper's
        // message.
        string said = Screen("click Innkeeper", "wait 2", "click Answer" + answer, "wait 1");
        runner.Run(new[] { close, "wait 2" });
        return said;
    }

    static List<Unit> Party => PartyManager.Instance.activeUnits;

    static Unit Aurora => Party[0];

    // The forest battle from the village, won at its start through the battle's judge to keep the tests short (host/party.txt
    // wins it by input in four turns, with the Innkeeper's friends). Its victory screen pays the battle's rewards.
    void ForestVictory()
    {
        runner.Run(new[] { "click ExitToMap", "wait 3", "click ForestNode", "wait 3", "click StartBattleButton", "wait 3" });
        // The battle ends as a victory at once, and the rewards are still paid through the victory
        // screen that follows.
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
        // In hard mode each stew takes 5 to 9 health from 20, so two stews leave between 20 - 18 =
        // 2 and 20 - 10 = 10.
        Assert.InRange(health, 2, 10);
        Assert.Contains("totalMightValue: \"<color=#FF0000>5</color>\"", Screen("press U"));
        // The tome adds 2 to the base Might: 5 becomes 7.
        Assert.Contains("totalMightValue: \"<color=#FF0000>7</color>\"", Screen("click TomeSlot1", "click TomeButton(Clone)"));
        string refused = Screen("click MightNode1", "click MightRow");
        Assert.Contains("pointsAvailableValue: \"0\"", refused);
        // With no points, a node click is refused without a message, and the count stays at 0.
        Assert.DoesNotContain("Message:", refused);
        // The potion heals 10. Health is at most 10 here, so the result, health + 10, never passes
        // 20.
        Assert.Contains("healthText: \"" + (health + 10) + "/20\"", Screen("click itemsButton", "click ItemButton(Clone)", "click UnitSlot1"));

        // Two points from the forest victory: the customization after the learned skill spends them on Might, one a node.
        runner.Run(new[] { "click CloseButton" });
        ForestVictory();
        runner.Run(LearnCleave);
        runner.Run(Enumerable.Repeat("click ContinueButton", 7).ToArray());
        string spent = Screen("click MightNode1", "click ConfirmButton");
        Assert.Contains("pointsAvailableValue: \"1\"", spent);
        // Each node costs one point: Might 7 + 1 = 8, with one point left.
        Assert.Contains("totalMightValue: \"<color=#FF0000>8</color>\"", spent);
        Assert.Contains("pointsAvailableValue: \"0\"", Screen("click MightNode2", "click ConfirmButton"));
        // With both points spent, the third node takes no click.
        Assert.Contains("click: 'MightNode3' did not respond", Said("click MightNode3"));

        // The Potion of Undo (asked first) gives both points back: Might 5 + 2 again.
        string undone = Screen("click itemsButton", "click ItemButton(Clone) 4", "click ConfirmButton", "click customizeButton");
        Assert.Contains("pointsAvailableValue: \"2\"", undone);
        Assert.Contains("totalMightValue: \"<color=#FF0000>7</color>\"", undone);
        // The tome's +2 stays after the undo. Only the points come back, and the potion is used
        // up.
        Assert.Equal(0, Resources.Load<Item>("Items/Item_PotionOfUndo").amountOwned);
    }

    // From the victory screen: the skill tutorial's four pages, the second card (Cleave), confirmed and learned.
    static readonly string[] LearnCleave = { "click ContinueButton", "wait 3", "click ContinueButton", "click ContinueButton", "click ContinueButton",
        "click ContinueButton", "wait 2", "click SkillCard2", "click ConfirmButton", "wait 1", "click ConfirmButton", "wait 2" };

    [Fact]
    public void I5_AForestVictoryOf260TakesALevel1HeroToLevel3AndItLearnsOneOfTwoOfferedSkills()
    {
        ToVillage();
        Innkeeper(5, "wait 1");
        ForestVictory();
        // Of the 260 experience, 10 remain after the two levels. The two levels bring 2 points and
        // a new skill to learn.
        Assert.Equal((3, 10, 2, true), (Aurora.level, Aurora.exp, Aurora.attributePointsAvailable, Aurora.newSkillUnlocked));

        // Frenzy (chaos 2) and Cleave are offered; Shove, eligible too, is not: at most two cards.
        string cards = Screen(LearnCleave.Take(7).ToArray());
        Assert.Contains("nameTextLocalizer: \"Frenzy\"", cards);
        Assert.Contains("nameTextLocalizer: \"Cleave\"", cards);
        Assert.DoesNotContain("Shove", cards);
        runner.Run(LearnCleave.Skip(7));
        // The learned skill takes the first slot, and the other two stay empty.
        Assert.Equal(new[] { "Cleave", null, null }, Aurora.skills.Select(s => s ? s.name : null));
        Assert.False(Aurora.newSkillUnlocked);
        Assert.Contains("Title: \"Customization\"", Screen());
    }

    [Fact]
    public void I6_TheInnkeeperAddsAFourthMemberPoisonsInHardModeHealsAndGivesChaos()
    {
        ToVillage();
        Assert.Equal(new[] { "Aurora" }, Party.Select(u => u.identifier));
        Assert.Contains("Message: \"Hellaron joined the party.\"", Innkeeper(4));
        Assert.Equal(new[] { "Aurora", "Fren", "Brigandine", "Hellaron" }, Party.Select(u => u.identifier));

        Assert.Contains("Message: \"The stew was bad: the party is poisoned.\"", Innkeeper(2));
        // Each member loses 5 to 9. Aurora's 11 to 15 is that loss from 20.
        Assert.All(Party, u => Assert.InRange(u.Health, u.MaxHealth - 9, u.MaxHealth - 5));
        Assert.InRange(Aurora.Health, 11, 15);
        Assert.Contains("Message: \"The party is fully healed.\"", Innkeeper(1));
        Assert.All(Party, u => Assert.Equal(u.MaxHealth, u.Health));

        Innkeeper(5, "wait 1");
        // Each brawl adds 2 chaos, so three brawls make 6.
        Assert.Equal(2, ChaosManager.Instance.chaosValue);
        Assert.Contains("chaosLabelLocalizer: \"Unruly\"", Screen("press U"));

        // Two more brawls: chaos 6, the second chaos level.
        runner.Execute("click CloseButton");
        Innkeeper(5, "wait 1");
        Innkeeper(5, "wait 1");
        Assert.Contains("chaosLabelLocalizer: \"Reckless\"", Screen("press U"));
    }

    [Fact]
    public void I4_NextAndPreviousChangeTheUnitAndASkillSlotEquipsALearnedSkill()
    {
        ToVillage();
        Innkeeper(4);
        runner.Execute("press U");
        var walked = new List<string>();
        foreach (string button in new[] { "NextUnitButton", "NextUnitButton", "PreviousUnitButton", "NextUnitButton" })
        {
            runner.Execute("click " + button);
            // The walk starts on Aurora: Next goes to Fren, and Previous goes back to him from
            // Brigandine.
            walked.Add(CustomizationScreen.Instance.SelectedUnit.identifier);
        }
        Assert.Equal(new[] { "Fren", "Brigandine", "Fren", "Brigandine" }, walked);
        Unit brigandine = Party[2];
        Assert.Equal(new[] { "Volley", "Quake", null }, brigandine.skills.Select(s => s ? s.name : null));

        // The third slot lists her learned skills: Volley moves there, then the slot is changed to Quake.
        string list = Screen("click SkillSlot3");
        Assert.Contains("nameLocalizer: \"Volley\"", list);
        Assert.Contains("nameLocalizer: \"Quake\"", list);
        runner.Execute("click SkillButton(Clone)");
        // A skill is never equipped twice. Choosing Volley for slot 3 empties slot 1.
        Assert.Equal(new[] { null, "Quake", "Volley" }, brigandine.skills.Select(s => s ? s.name : null));
        runner.Run(new[] { "click SkillSlot3", "click SkillButton(Clone) 2" });
        // Choosing Quake for slot 3 moves it out of slot 2 and unequips Volley.
        Assert.Equal(new[] { null, null, "Quake" }, brigandine.skills.Select(s => s ? s.name : null));

        // Closed, the screen leaves no state behind: the HUD is back.
        Assert.Contains("button CustomizeButton", Screen("click CloseButton"));
        Assert.Empty(GameManager.States);
    }

    [Fact]
    public void PoisonAndRestOutsideHardModeChangeNothingAndShowNoPopup()
    {
        ToVillage("NormalModeButton");
        Unit aurora = Aurora;
        // Health is set below the maximum, so the rest's heal can be seen. Outside hard mode the
        // stew leaves it at 12, and the rest still heals without a popup.
        aurora.Health = 12;
        Assert.DoesNotContain("Message:", Innkeeper(2, "wait 1"));
        Assert.Equal(12, aurora.Health);
        Assert.DoesNotContain("Message:", Innkeeper(1, "wait 1"));
        Assert.Equal(20, aurora.Health);
        Assert.Empty(GameManager.States);
    }

    [Fact]
    public void APotionOnAUnitAtFullHealthIsRefusedAndKept()
    {
        ToVillage();
        int potions = Resources.Load<Item>("Items/Item_Potion").amountOwned;
        Assert.Contains("healthText: \"20/20\"", Screen("press U", "click itemsButton", "click ItemButton(Clone)", "click UnitSlot1"));
        Assert.Equal(potions, Resources.Load<Item>("Items/Item_Potion").amountOwned);
    }
}
