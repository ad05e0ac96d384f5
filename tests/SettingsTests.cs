// Options, languages, music and achievements: jobs M6, M7, M10, M8 through the host's commands from the
// program's start, then the music rules the scenes rest on.
using System.IO;
using System.Linq;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[Collection("Engine")]
public class SettingsTests : HostTest
{
    /// <summary>
    /// Returns an empty string while the file does not exist, so the asserts can run before
    /// anything was saved.
    /// </summary>
    string Saved(string file) => File.Exists(Path.Combine(data, file)) ? File.ReadAllText(Path.Combine(data, file)) : "";

    void NewGame() => runner.Run(new[] { "wait 13", "click StartGameButton", "click NormalModeButton", "click SaveSlot2", "wait 8" });

    /// <summary>
    /// The source currently playing music, read by field name; a crossfade moves it to a new
    /// source, so tests compare references to see the change.
    /// </summary>
    static AudioSource Music => SceneKit.Get<AudioSource>(AudioManager.Instance, "activeMusicSource");

    /// <summary>
    /// Name of the font asset on the label's TextMeshPro text.
    /// </summary>
    static string Font(string label) => Engine.Find(label).GetComponent<TextMeshProUGUI>().font.name;

    [Fact]
    public void M6_OptionsTakeEffectCloseSavesThemANewRunShowsThemAndTheBattleGridFollows()
    {
        runner.Run(new[] { "wait 13", "click OptionsButton", "click increaseMusicVolumeButton", "click rightVSyncButton", "click rightGridStyleButton",
            "click rightTileFillButtonButton", "click increaseResolutionButton", "click leftFullScreenModeButton" });
        // Each option takes effect at once: one volume step takes the music from 0.5 to 0.6, and
        // the right steps turn vSync, the grid and the tile fill off.
        Assert.Equal(0.6f, AudioManager.Instance.MusicVolume);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal(global::Grid.GridStyle.Disabled, global::Grid.Style);
        Assert.False(global::Grid.TileFillEnabled);
        // A resolution change waits for its own apply button instead of taking effect at once.
        Assert.Contains("button applyResolution", Screen());
        runner.Execute("click applyResolution");
        Assert.Equal((1280, 720), (UnityEngine.Screen.width, UnityEngine.Screen.height));
        Assert.Equal((FullScreenMode.Windowed, false), (UnityEngine.Screen.fullScreenMode, UnityEngine.Screen.fullScreen));
        // Changes stay unsaved until the options screen is closed.
        Assert.DoesNotContain("\"MusicVolume\": 0.6", Saved("PlayerPrefs.json"));

        runner.Execute("click closeButton");
        Assert.Contains("\"MusicVolume\": 0.6,", Saved("PlayerPrefs.json"));
        // The restart shows the values read back from the saved prefs; the apply button is gone
        // because the resolution already matches.
        runner.Run(new[] { "restart", "wait 13" });
        string options = Screen("click OptionsButton");
        Assert.Contains("text   musicVolumeText: \"60\"", options);
        Assert.Contains("text   resolutionText: \"1280x720\"", options);
        Assert.Contains("text   fullScreenModeLocalizer: \"Windowed\"", options);
        Assert.Contains("text   vSyncLocalizer: \"No\"", options);
        Assert.Contains("text   gridStyleLocalizer: \"Disabled\"\n  text   tileFillLocalizer: \"Disabled\"", options);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.DoesNotContain("applyResolution", options);

        runner.Execute("click closeButton");
        NewGame();
        // The forest battle's board follows the saved grid and tile-fill choices.
        Assert.Contains("board  grid outlines off, shadows off, plain tiles unfilled\n", Screen("click ForestNode", "wait 3"));
    }

    [Fact]
    public void M7_LanguageRightShowsPortugueseRussianTakesItsFontAndANewRunKeepsIt()
    {
        // One step right picks Portuguese, stored as language 1, and it still uses the default
        // font.
        string portuguese = Screen("wait 13", "click OptionsButton", "click rightLanguageButton");
        Assert.Contains("text   MusicVolumeLabel: \"Volume da música\"", portuguese);
        Assert.Contains("text   vSyncLocalizer: \"Sim\"", portuguese);
        Assert.Contains("text   StartGameLabel: \"Novo jogo\"", portuguese);
        Assert.Equal(1, UnityEngine.PlayerPrefs.GetInt("Language", 0));
        Assert.Equal("Font_Default", Font("MusicVolumeLabel"));

        // Two more steps right reach Russian, which swaps the labels to the Russian font.
        runner.Run(new[] { "click rightLanguageButton", "click rightLanguageButton" });
        Assert.Equal(Language.RUS, LocalizationManager.Instance.language);
        Assert.Equal("Font_Russian", Font("MusicVolumeLabel"));

        runner.Run(new[] { "click closeButton", "restart" });
        // After a restart the title screen keeps Russian and its font.
        Assert.Contains("text   StartGameLabel: \"Новая игра\"", Screen("wait 13"));
        Assert.Equal("Font_Russian", Font("StartGameLabel"));
    }

    [Fact]
    public void M10_SceneMusicFadesUpPausesWithTheGameFollowsTheVolumeAndCrossfadesIntoTheBattle()
    {
        NewGame();
        AudioSource map = Music;
        Assert.Equal("Music_WorldMap", map.clip.name);
        runner.Execute("click VillageNode");
        // A scene change hands the music to a new source; the wait ends when the reference
        // changes.
        Assert.True(Engine.RunUntil(() => Music != map, 5));
        AudioSource village = Music;
        Assert.Equal("Music_Village", village.clip.name);
        // The village music starts low and fades up to 0.5; the map's source has been destroyed by
        // then, so Unity's object check is false.
        Assert.InRange(village.volume, 0f, 0.3f);
        Assert.True(Engine.RunUntil(() => village.volume == 0.5f, 2));
        Assert.False(map);
        // The ambience loops, fading up to the effects volume.
        AudioSource ambience = Engine.Find("Ambience").GetComponent<AudioSource>();
        Assert.True(ambience.isPlaying && ambience.loop);
        Assert.True(Engine.RunUntil(() => ambience.volume == AudioManager.Instance.UIVolume, 4));

        // Escape pauses both the music and the ambience without moving the music's position, and a
        // second Escape resumes both.
        runner.Execute("press Escape");
        float at = village.time;
        runner.Execute("wait 2");
        Assert.False(village.isPlaying || ambience.isPlaying);
        Assert.Equal(at, village.time);
        runner.Execute("press Escape");
        Assert.True(village.isPlaying && ambience.isPlaying);
        // A bird's call within its interval (10 to 30 seconds).
        Assert.True(Engine.RunUntil(() => Engine.LiveComponents().OfType<AudioSource>().Any(a => a.isPlaying && a.clip.name == "Ambience_Bird"), 30));
        runner.Run(new[] { "press Escape", "click optionsButton", "click increaseMusicVolumeButton" });
        // The volume option applies to the source already playing: 0.5 becomes 0.6.
        Assert.Equal(0.6f, village.volume);

        // Leaving, the ambience fades out from the moment the scene is left.
        float left = 1f;
        // Records the ambience volume at the moment the scene change is announced; a value below
        // the effects volume shows the fade had already started.
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillChangeScene, () => left = ambience.volume);
        runner.Run(new[] { "click closeButton", "press Escape", "click ExitToMap", "wait 3" });
        Assert.True(left < AudioManager.Instance.UIVolume);
        map = Music;
        runner.Execute("click ForestNode");
        Assert.True(Engine.RunUntil(() => Music != map, 5));
        Assert.Equal("Music_Battle", Music.clip.name);
        Engine.Seconds(0.2f);
        // 0.2 seconds into the crossfade both sources play: the map music fading down from 0.6,
        // the battle music rising from low.
        Assert.True(map && map.isPlaying && map.volume > 0f && map.volume < 0.6f);
        Assert.InRange(Music.volume, 0.05f, 0.2f);
        runner.Execute("wait 1");
        // A second later the old source is gone and the battle music is at the full 0.6.
        Assert.False(map);
        Assert.Equal(0.6f, Music.volume);
    }

    [Fact]
    public void M10_PlayFromStartRestartsTheSameClipWherePlayMusicLeavesItAndALoadFromThePauseMenuPlaysOn()
    {
        NewGame();
        runner.Run(new[] { "click VillageNode", "wait 3" });
        AudioSource village = Music;
        AudioClip clip = village.clip;
        Assert.True(village.time > 1f);
        // PlayMusic with the clip already playing leaves its position alone;
        // PlaySameMusicFromBeginning restarts it at 0 on the same source.
        AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.PlayMusic, clip, true);
        Assert.True(village.time > 1f);
        AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.PlaySameMusicFromBeginning, clip, true);
        Assert.Same(village, Music);
        Assert.Equal(0f, village.time);
        Assert.True(village.isPlaying);

        // Saving and loading the same slot from the pause menu lands in the village again with its
        // music still playing.
        runner.Run(new[] { "press Escape", "click saveButton", "click SaveSlot1", "click ConfirmButton", "click loadButton", "click SaveSlot1", "click ConfirmButton", "wait 4" });
        Assert.Equal("Music_Village", Music.clip.name);
        Assert.True(Music.isPlaying);
    }

    // The forest's enemies fall in the player phase, struck down here as the heroes' attacks would (B4), and
    // the battle's judge ends it; the victory screen's rewards report the kills.
    [Fact]
    public void M8_EnemiesDefeatedInTheForestAreCountedWithTheVictoryScreensRewards()
    {
        NewGame();
        runner.Execute("click ForestNode");
        // Setup and then the player phase must be reached, with control enabled, before the units
        // are struck.
        Assert.True(Engine.RunUntil(() => BattleManager.Instance.IsSetupPhase && PlayerController.Instance.CanControl, 10));
        runner.Execute("click StartBattleButton");
        Assert.True(Engine.RunUntil(() => BattleManager.Instance.IsPlayerPhase && PlayerController.Instance.CanControl, 10));
        // Walks a copy of the enemy list, so the loop does not depend on the list while units
        // fall.
        foreach (Unit enemy in BattleManager.Instance.enemyUnits.ToArray())
        {
            enemy.Damage(enemy.Health);
        }
        UnityEngine.Object.FindObjectOfType<BattleJudge>().EndBattle(true);
        runner.Execute("wait 4");
        // The kills are not counted during the rank screen or after its continue; only the
        // rewards' confirm adds all three.
        Assert.Equal(0, Achievements.Instance.enemiesDefeated);
        runner.Execute("click RankContinueButton");
        Assert.Equal(0, Achievements.Instance.enemiesDefeated);
        runner.Execute("click ConfirmButton");
        Assert.Equal(3, Achievements.Instance.enemiesDefeated);
    }

    [Fact]
    public void M8_LocksAreCountedSavedAndLoadedAndANewGameResetsThem()
    {
        NewGame();
        runner.Run(new[] { "click VillageNode", "wait 3", "click LockedDoor", "click ContinueButton", "click ContinueButton", "click TopButton2", "click BottomButton1", "click BottomButton1",
            "click BottomButton1", "wait 1" });
        Assert.Equal(1, Achievements.Instance.locksOpened);
        runner.Run(new[] { "click ConfirmButton", "wait 1", "click ContinueButton", "wait 1", "press Escape", "click saveButton", "click SaveSlot1" });
        // The first slot is saved to the file with index 0, so the opened lock appears in
        // SaveData_0.
        Assert.Contains("\"locksOpened\": 1,", Saved("SaveData_0.data"));

        runner.Run(new[] { "click ConfirmButton", "press Escape", "click quitButton", "click ConfirmButton", "wait 3", "click LoadGameButton", "click SaveSlot1", "wait 4" });
        Assert.Equal("SCN_Village", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // Loading that slot from the title brings back the village and the count of one.
        Assert.Equal(1, Achievements.Instance.locksOpened);

        runner.Run(new[] { "press Escape", "click quitButton", "click ConfirmButton", "wait 3", "click StartGameButton", "click NormalModeButton",
            "click SaveSlot3", "wait 8" });
        // A new game on another slot starts the count at zero again.
        Assert.Equal(0, Achievements.Instance.locksOpened);
    }

    // The scribe's store is the one whose every tome completes ACH_ARTIFICER: the last one bought sends it (the tester's
    // Z+S gives the cogni and opens it).
    [Fact]
    public void M8_BuyingTheScribesLastTomeSendsArtificerToThePlatformLayer()
    {
        var completed = new System.Collections.Generic.List<AchievementsEnum>();
        // Collects every achievement completion sent, so the test can see both that none arrive
        // early and that exactly one arrives.
        AbstractMessenger<AchievementMessages>.AddHandler<AchievementsEnum>(AchievementMessages.CompleteAchievement, completed.Add);
        NewGame();
        runner.Run(new[] { "click VillageNode", "wait 3", "press Z+S", "click StoreButton(Clone)", "click ConfirmButton", "click ConfirmButton" });
        // The first tome bought leaves the store incomplete and sends nothing.
        Assert.Empty(completed);
        runner.Run(new[] { "click StoreButton(Clone) 2", "click ConfirmButton" });
        // Buying the second tome completes the store and sends the achievement once.
        Assert.Equal(new[] { AchievementsEnum.ACH_ARTIFICER }, completed);
    }
}
