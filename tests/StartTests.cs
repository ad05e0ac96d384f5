// The program's start (issue 8): jobs M1, M2, M3 + W1, driven through the host's own commands.
using System;
using System.Collections.Generic;
using System.IO;
using Host;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection
{
}

[Collection("Engine")]
public class StartTests : IDisposable
{
    readonly string data = Path.Combine(Path.GetTempPath(), "tactics-rpg-test-" + Guid.NewGuid().ToString("N"));
    readonly CommandRunner runner = new CommandRunner(new StringWriter());

    public StartTests()
    {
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

    string Screen(params string[] commands)
    {
        runner.Run(commands);
        runner.Execute("screen");
        return runner.LastScreen;
    }

    [Fact]
    public void M1_LogosAndSavingWarningLeadToTheMainMenu()
    {
        Assert.Contains("scene SCN_Logos", Screen("wait 8"));
        string menu = Screen("wait 5");
        Assert.Contains("scene SCN_MainMenu", menu);
        Assert.Equal(new List<GameState> { GameState.MainMenu, GameState.Screen }, GameManager.States);
        Assert.Contains("  button StartGameButton\n", menu);
        Assert.Contains("  button QuitGameButton\n", menu);
        Assert.DoesNotContain("NormalModeButton", menu);
    }

    [Fact]
    public void M2_OptionsCreditsAndQuit()
    {
        string options = Screen("wait 13", "click OptionsButton");
        Assert.Contains("button closeButton", options);
        Assert.Contains("text   vSyncLocalizer: \"Yes\"", options);
        Assert.DoesNotContain("closeButton", Screen("click closeButton"));
        Assert.Equal(new List<GameState> { GameState.MainMenu, GameState.Screen }, GameManager.States);

        Assert.Contains("scene SCN_Credits", Screen("click CreditsButton", "wait 1"));
        Assert.Contains("button StartGameButton", Screen("wait 12"));
        Assert.Equal(GameScenes.MainMenuScene, SceneManager.GetActiveScene().name);

        Assert.Contains("Are you sure you want to quit the game?", Screen("click QuitGameButton"));
        Assert.False(Engine.QuitRequested);
        runner.Run(new[] { "click ConfirmButton", "wait 1" });
        Assert.True(Engine.QuitRequested);
        Assert.True(runner.Ended);
    }

    [Fact]
    public void M3_W1_NewGameThroughTheMovieAndIntroToTheFirstScene()
    {
        GameManager.HasLockpick = GameManager.CogniEnabled = true;
        runner.Run(new[] { "wait 13", "click StartGameButton", "click NormalModeButton" });
        Assert.Contains("text   Title: \"New Game\"", Screen());
        Assert.Equal(new List<GameState> { GameState.MainMenu, GameState.Screen, GameState.Options, GameState.Screen }, GameManager.States);

        runner.Execute("click SaveSlot2");
        Assert.Equal(GameScenes.OpeningMovieScene, SceneManager.GetActiveScene().name);
        Assert.Equal(new List<GameState> { GameState.SceneTransition, GameState.Animation, GameState.CameraDisabled }, GameManager.States);
        Assert.Contains("(screen fader at", Screen());
        Assert.False(GameManager.HasLockpick || GameManager.CogniEnabled || GameManager.IsHardMode);
        Assert.Equal(4, PartyManager.Instance.units.Count);

        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == GameScenes.IntroScene, 5));
        Assert.Contains("scene SCN_WorldMap", Screen("wait 3"));
        Assert.Empty(GameManager.States);
        Assert.InRange(GameManager.playTime, 1f, 10f);
        Assert.Equal(new[] { "Aurora" }, PartyManager.Instance.activeUnits.ConvertAll(u => u.identifier));
        Assert.Equal(3, Inventory.Instance.items.Count);

        string save = File.ReadAllText(Path.Combine(data, "SaveData_1.data"));
        Assert.Contains("\"slotIndex\": 1", save);
        Assert.Contains("\"isHardMode\": false", save);
        Assert.Contains("\"savedActiveScene\": \"SCN_WorldMap\"", save);
    }
}
