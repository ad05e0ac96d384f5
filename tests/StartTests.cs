// The program's start: jobs M1, M2, M3 + W1, driven through the host's own commands.
using System.Collections.Generic;
using System.IO;
using Host;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Turns off parallel runs for every test class joined to "Engine". These tests read static game
/// state such as GameManager.States, Engine.ErrorCount and the manager singletons, so running them
/// at once would mix their results.
/// </summary>
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection
{
}

[Collection("Engine")]
public class StartTests : HostTest
{
    [Fact]
    public void M1_LogosAndSavingWarningLeadToTheMainMenu()
    {
        // Screen returns the screen dump after its commands. Eight seconds in, the logos scene
        // shows the saving warning, and five more reach the menu. That 8 + 5 is why later tests
        // begin with "wait 13".
        string warning = Screen("wait 8");
        Assert.Contains("scene SCN_Logos", warning);
        Assert.Contains("text   SavingWarning: \"This game saves by itself as you play.\"", warning);
        string menu = Screen("wait 5");
        Assert.Contains("scene SCN_MainMenu", menu);
        // Assert.Equal on lists compares order too. MainMenu must sit below Screen.
        Assert.Equal(new List<GameState> { GameState.MainMenu, GameState.Screen }, GameManager.States);
        // The trailing "\n" ends the match at the name, so a longer button name with the same
        // start would not pass.
        Assert.Contains("  button StartGameButton\n", menu);
        Assert.Contains("  button QuitGameButton\n", menu);
        // The difficulty buttons appear only after StartGameButton is clicked, as the M3 tests
        // show.
        Assert.DoesNotContain("NormalModeButton", menu);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void M2_OptionsCreditsAndQuit()
    {
        string options = Screen("wait 13", "click OptionsButton");
        Assert.Contains("button closeButton", options);
        Assert.Contains("text   vSyncLocalizer: \"Yes\"", options);
        // Closing the options takes their close button out of the dump and leaves the stack as the
        // menu had it.
        Assert.DoesNotContain("closeButton", Screen("click closeButton"));
        Assert.Equal(new List<GameState> { GameState.MainMenu, GameState.Screen }, GameManager.States);

        Assert.Contains("scene SCN_Credits", Screen("click CreditsButton", "wait 1"));
        // One second into the credits plus twelve more bring the menu back.
        Assert.Contains("button StartGameButton", Screen("wait 12"));
        Assert.Equal(GameScenes.MainMenuScene, SceneManager.GetActiveScene().name);

        Assert.Contains("Are you sure you want to quit the game?", Screen("click QuitGameButton"));
        // Opening the confirmation alone does not ask the engine to quit. Only the confirm does.
        Assert.False(Engine.QuitRequested);
        runner.Run(new[] { "click ConfirmButton", "wait 1" });
        Assert.True(Engine.QuitRequested);
        Assert.True(runner.Ended);
    }

    [Fact]
    public void M3_W1_NewGameThroughTheMovieAndIntroToTheFirstScene()
    {
        // Both flags are set before the new game, so the check below proves that starting one
        // clears them.
        GameManager.HasLockpick = GameManager.CogniEnabled = true;
        runner.Run(new[] { "wait 13", "click StartGameButton", "click NormalModeButton" });
        Assert.Contains("text   Title: \"New Game\"", Screen());
        Assert.Equal(new List<GameState> { GameState.MainMenu, GameState.Screen, GameState.Options, GameState.Screen }, GameManager.States);

        // SaveSlot2 writes slotIndex 1 to SaveData_1.data. Slot buttons count from one, while
        // indices and file names count from zero.
        runner.Execute("click SaveSlot2");
        Assert.Equal(GameScenes.OpeningMovieScene, SceneManager.GetActiveScene().name);
        // Entering the movie replaces the two menu states with these three.
        Assert.Equal(new List<GameState> { GameState.SceneTransition, GameState.Animation, GameState.CameraDisabled }, GameManager.States);
        Assert.Contains("(screen fader at", Screen());
        Assert.False(GameManager.HasLockpick || GameManager.CogniEnabled || GameManager.IsHardMode);
        // All four units are in the party here, yet once the world map is reached only "Aurora" is
        // active.
        Assert.Equal(4, PartyManager.Instance.units.Count);

        // RunUntil steps the engine until the intro scene is active, and fails if the limit of 5
        // passes first.
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == GameScenes.IntroScene, 5));
        Assert.Contains("scene SCN_WorldMap", Screen("wait 3"));
        Assert.Empty(GameManager.States);
        // Play time counts only from the new game on, so a few seconds of movie and intro fall
        // between 1 and 10.
        Assert.InRange(GameManager.playTime, 1f, 10f);
        Assert.Equal(new[] { "Aurora" }, PartyManager.Instance.activeUnits.ConvertAll(u => u.identifier));
        Assert.Equal(3, Inventory.Instance.items.Count);

        string save = File.ReadAllText(Path.Combine(data, "SaveData_1.data"));
        Assert.Contains("\"slotIndex\": 1", save);
        Assert.Contains("\"isHardMode\": false", save);
        Assert.Contains("\"savedActiveScene\": \"SCN_WorldMap\"", save);
    }

    [Fact]
    public void M2_GamepadEastLeavesTheDifficultyChoice()
    {
        // Thirteen seconds reach the menu, and StartGameButton opens the difficulty choice.
        Assert.Contains("button NormalModeButton", Screen("wait 13", "click StartGameButton"));
        string back = Screen("press Action2");
        Assert.DoesNotContain("NormalModeButton", back);
        Assert.Contains("button StartGameButton", back);
    }

    [Fact]
    public void M3_AnOccupiedSlotAsksBeforeItIsOverwritten()
    {
        // The first run writes SaveData_1 in normal mode, and its text is kept to compare with
        // later.
        runner.Run(new[] { "wait 13", "click StartGameButton", "click NormalModeButton", "click SaveSlot2", "wait 8" });
        string path = Path.Combine(data, "SaveData_1.data");
        string saved = File.ReadAllText(path);

        // Booting again on the same data folder keeps that save, so slot 2 is now occupied.
        runner.Boot(data);
        runner.Run(new[] { "wait 13", "click StartGameButton", "click HardModeButton" });
        Assert.Contains("Overwrite the saved game in this slot?", Screen("click SaveSlot2"));
        Assert.Contains("scene SCN_MainMenu", Screen("click CancelButton", "wait 3"));
        // Cancelling leaves the file byte for byte as it was.
        Assert.Equal(saved, File.ReadAllText(path));

        runner.Run(new[] { "click SaveSlot2", "click ConfirmButton", "wait 8" });
        // Only the confirmed choice overwrites the file, and it now holds the hard mode flag.
        Assert.Contains("\"isHardMode\": true", File.ReadAllText(path));
    }

    [Fact]
    public void W1_TheStateStackHoldsOneTransitionAndInputWaitsForItsEnd()
    {
        runner.Run(new[] { "wait 13" });
        var changes = new List<GameState>();
        // The handler records every state the stack reports, so the last entry is the state after
        // the final change.
        AbstractMessenger<SystemMessages>.AddHandler<GameState>(SystemMessages.GameStateChanged, changes.Add);
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.SceneTransition);
        // A second add of a state already on the stack is ignored. One SceneTransition entry
        // remains.
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.SceneTransition);
        Assert.Single(GameManager.States.FindAll(s => s == GameState.SceneTransition));
        // While a transition is on the stack, the event system is off and clicks wait.
        Assert.False(GameManager.EventSystem.enabled);

        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.SceneTransition);
        // Screen and MainMenu must also go before the stack is empty and the event system comes
        // back.
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Screen);
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.MainMenu);
        Assert.Empty(GameManager.States);
        // An empty stack reports GameState.None as its current state.
        Assert.Equal(GameState.None, changes[changes.Count - 1]);
        Assert.True(GameManager.EventSystem.enabled);
    }
}
