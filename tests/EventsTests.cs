// The scripted events: job W4's events that no data fired before, run by the village's events lists from the
// program's start: the bell's music and sound, the armory's lockpicks and closing, the rest's save, the old well's
// message, the crafter's notes over the running crafting tutorial.
using System.IO;
using Xunit;

[Collection("Engine")]
public class EventsTests : HostTest
{
    /// <summary>
    /// SaveSlot1 writes SaveData_0; the file is read fresh on each use.
    /// </summary>
    string Save => File.ReadAllText(Path.Combine(data, "SaveData_0.data"));

    [Fact]
    public void W4_TheVillagesListsPlayMusicAndSoundCloseTheArmorySaveAtTheRestShowTheWellsLineAndContinueTheTutorial()
    {
        runner.Run(new[] { "wait 13", "click StartGameButton", "click NormalModeButton", "click SaveSlot1", "wait 6", "click VillageNode", "wait 3" });

        string ringing = Screen("click BellTower");
        Assert.Contains("(sound Sfx_Bell at volume 0.80)", ringing);
        // The village music starts only two seconds after the bell's sound.
        Assert.DoesNotContain("Music_Village", ringing);
        Assert.Contains("(sound Music_Village at volume 0.50)", Screen("wait 2"));

        Assert.False(GameManager.HasLockpick);
        // Closing the armory gives the lockpick and removes the Armory button.
        runner.Run(new[] { "click Armory", "click closeButton" });
        Assert.True(GameManager.HasLockpick);
        Assert.Contains("no active button or selectable named 'Armory'", Said("click Armory"));

        // The lockpick is not saved until the rest at the innkeeper writes the save.
        Assert.Contains("\"hasLockpick\": false", Save);
        runner.Run(new[] { "click Innkeeper", "wait 2", "click Answer1", "wait 2" });
        Assert.Contains("\"hasLockpick\": true", Save);

        string well = Screen("click OldWell", "wait 1");
        // The well's message is a popup over the dialogue, between two screens.
        Assert.Contains("states [Screen, Dialogue, Popup, Screen]", well);
        Assert.Contains("Message: \"An old well. Far down, its bucket hangs stuck.\"", well);
        runner.Run(new[] { "click ConfirmButton", "wait 1" });
        Assert.Empty(GameManager.States);

        string notes = Screen("click Crafter");
        // The notes popup opens over the craft screen and the screen under it.
        Assert.Contains("states [Screen, Screen, Popup]", notes);
        Assert.Contains("Message: \"The crafter's notes: every recipe lists the ingredients it needs and how many.\"", notes);
        string first = Screen("click ContinueButton");
        Assert.Contains("states [Screen, Screen]", first);
        Assert.Contains("Message: \"Pick a recipe to craft an item.\"", first);
        Assert.Same(CraftingTutorial.Instance, TutorialManager.Instance.ActiveTutorial);
    }
}
