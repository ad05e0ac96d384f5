// Tutorials, the glossary and the journal: jobs W8 and W9 from the start, in the village.
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// In the Engine collection, so it never runs in parallel with other engine tests.
/// </summary>
[Collection("Engine")]
public class GuidesTests : HostTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts from a new game in slot 1,
    /// in the village, after the base constructor has booted on a fresh folder.
    /// </summary>
    public GuidesTests()
    {
        runner.Run(new[] { "wait 13", "click StartGameButton", "click NormalModeButton", "click SaveSlot1", "wait 6", "click VillageNode", "wait 3" });
    }

    /// <summary>
    /// The crafter's first use runs the three-page tutorial over the craft screen and sets its done
    /// flag. Closing and reopening shows the craft screen alone.
    /// </summary>
    [Fact]
    public void W8_TheCrafterStartsTheCraftingTutorialOnItsFirstUseOnly()
    {
        // The first Continue closes the popup the crafter opens, leaving the tutorial's first page
        // over the craft screen.
        string first = Screen("click Crafter", "click ContinueButton");
        Assert.Contains("states [Screen, Screen]", first);
        Assert.Contains("text   Message: \"Pick a recipe to craft an item.\"", first);
        Assert.Contains("text   Message: \"A recipe needs the items it lists.\"", Screen("click ContinueButton"));
        Assert.Contains("text   Message: \"Craft to add the item to your bag.\"", Screen("click ContinueButton"));

        // The fourth Continue ends the tutorial, and the stack falls back to the craft screen
        // alone.
        string ended = Screen("click ContinueButton");
        Assert.Contains("states [Screen]", ended);
        Assert.DoesNotContain("ContinueButton", ended);
        Assert.Null(TutorialManager.Instance.ActiveTutorial);
        Assert.True(Resources.Load<global::Boolean>("Guides/CraftingTutorialDone").isTrue);

        // On reuse the craft screen is the only screen, with no tutorial page.
        string again = Screen("click closeButton", "click Crafter");
        Assert.Contains("states [Screen]", again);
        Assert.Contains("screenTitleLocalizer: \"Craft\"", again);
        Assert.DoesNotContain("ContinueButton", again);
    }

    // The notice board sets ShowBombTutorial: the forest battle's start shows the bomb tutorial's two pages, and the
    // battle starts only once the last one is read; the flag is spent.
    [Fact]
    public void W8_TheBombTutorialShowsItsTwoPagesBeforeTheBattleStarts()
    {
        // Exiting to the map and entering the forest reaches battle setup; the bomb flag comes
        // from the notice board.
        runner.Run(new[] { "click NoticeBoard", "click ExitToMap", "wait 4", "click ForestNode" });
        // The Instance test guards against the manager not existing yet while the scene loads.
        Assert.True(Engine.RunUntil(() => BattleManager.Instance && BattleManager.Instance.IsSetupPhase, 10));
        int started = 0;
        // Counts BattleStarted messages to show the battle starts only after the second page.
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleStarted, () => started++);
        string first = Screen("wait 3", "click StartBattleButton", "wait 1");
        Assert.Contains("states [Battle, Popup]", first);
        Assert.Contains("text   Message: \"Bombs on the board explode when hit.\"", first);
        Assert.Contains("text   Message: \"The blast hurts every unit next to them.\"", Screen("click ContinueButton"));
        Assert.Equal(0, started);

        // The last page's Continue sends BattleStarted once, shows the player phase and spends the
        // flag.
        string battle = Screen("click ContinueButton");
        Assert.Equal(1, started);
        Assert.Contains("text   PhaseText: \"Player Phase\"", battle);
        Assert.DoesNotContain("ContinueButton", battle);
        Assert.False(Resources.Load<global::Boolean>("Booleans/ShowBombTutorial").isTrue);
    }

    /// <summary>
    /// Reading the notice board unlocks entries marked New, and the unread count drops as each is
    /// opened or its tab shown. The journal keeps its own count.
    /// </summary>
    [Fact]
    public void W9_AnUnlockedEntryIsListedAsNewUntilOpenedInTheGlossaryAndTheJournal()
    {
        string fresh = Screen("press S");
        Assert.Contains("labelLocalizer: \"Aurora\"", fresh);
        Assert.Contains("newEntriesCountLabel: \"0\"", fresh);
        Assert.DoesNotContain("The Elder", fresh);

        // The notice board unlocks two glossary entries, so the count goes from 0 to 2.
        string unlocked = Screen("click CloseButton", "click NoticeBoard", "press S");
        Assert.Contains("newEntriesCountLabel: \"2\"", unlocked);
        Assert.Contains("labelLocalizer: \"The Elder\"\n  text   New: \"New\"", unlocked);

        // Opening the second entry drops the count to 1, and its New label goes.
        string seen = Screen("click EntryButton(Clone) 2");
        Assert.Contains("newEntriesCountLabel: \"1\"", seen);
        Assert.DoesNotContain("New: \"New\"", seen);
        Assert.Contains("paragraphLocalizer: \"He keeps the notice board.\"", seen);
        // Showing the second tab takes the count to 0.
        Assert.Contains("newEntriesCountLabel: \"0\"", Screen("click Tab2"));

        string journal = Screen("click CloseButton", "click JournalButton");
        Assert.Contains("paragraphLocalizer: \"The village has a notice board.\"", journal);
        Assert.Contains("newEntriesCountLabel: \"1\"", journal);
        string errand = Screen("click Tab2");
        Assert.Contains("labelLocalizer: \"The notice board\"", errand);
        Assert.Contains("newEntriesCountLabel: \"0\"", errand);
    }

    // A load resets the glossary to its start and then applies the save: what was unlocked after the save is hidden again.
    [Fact]
    public void W9_ALoadGivesBackTheGlossaryOfTheSave()
    {
        // The save to slot 2 comes before the notice board, so the Elder entry unlocked after it
        // is absent from that save.
        runner.Run(new[] { "press Escape", "click saveButton", "click SaveSlot2", "click ConfirmButton", "press Escape", "click NoticeBoard" });
        Assert.True(Resources.Load<GlossaryEntry>("Guides/Glossary/Elder").Visible);
        runner.Run(new[] { "press Escape", "click loadButton", "click SaveSlot2", "click ConfirmButton", "wait 3" });
        string loaded = Screen("press S");
        Assert.Contains("labelLocalizer: \"Aurora\"", loaded);
        Assert.DoesNotContain("The Elder", loaded);
        Assert.Contains("newEntriesCountLabel: \"0\"", loaded);
    }
}
