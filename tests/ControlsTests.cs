// Controls and devices, the camera: jobs M9, M11, from the start.
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Test classes in one xUnit collection never run in parallel, so the engine-wide singletons these
/// tests read and the reset in HostTest's Dispose are never shared with another running test.
/// </summary>
[Collection("Engine")]
public class ControlsTests : HostTest
{
    /// <summary>
    /// Starts a normal-mode game in the second save slot, confirms the slot's prompt and waits
    /// until the map is up.
    /// </summary>
    void NewGame()
    {
        runner.Run(new[] { "wait 13", "click StartGameButton", "click NormalModeButton", "click SaveSlot2", "click ConfirmButton", "wait 6" });
    }

    /// <summary>
    /// A pad button switches input to the gamepad: the cursor hides, the first menu button is
    /// selected, and the d-pad moves the selection. In the options, DPadRight on the music row sets
    /// its volume to 0.6. Moving the mouse later hands control back.
    /// </summary>
    [Fact]
    public void M9_APadButtonSwitchesToGamepadModeMovesThroughTheMenuAndOptionsAndTheMouseSwitchesBack()
    {
        runner.Execute("wait 13");
        string pad = Screen("press Action1 0.3");
        Assert.True(InputManager.IsGamepad);
        Assert.Contains("mouse cursor hidden", pad);
        Assert.Contains("button StartGameButton (selected)", pad);

        Assert.Contains("button LoadGameButton (selected)", Screen("press DPadDown"));
        Assert.Contains("text   Title: \"Load Game\"", Screen("press Action1"));

        // The options: the d-pad walks their rows and left/right change the selected row's value.
        Assert.Contains("button soundSelectEventListener (selected)", Screen("press Action2", "press DPadDown", "press DPadDown", "press Action1"));
        // DPadDown moves to the music row first, so DPadRight changes the music volume and not the
        // sound volume.
        Assert.Contains("button musicSelectEventListener (selected)", Screen("press DPadDown", "press DPadRight"));
        Assert.Equal(0.6f, AudioManager.Instance.MusicVolume);

        // The first move to (980, 560) leaves pad mode on. Only the next move to (1100, 560)
        // switches back to the mouse and shows the cursor again.
        runner.Run(new[] { "press Action2", "mouse 980 560" });
        Assert.True(InputManager.IsGamepad);
        Assert.DoesNotContain("mouse cursor hidden", Screen("mouse 1100 560"));
        Assert.False(InputManager.IsGamepad);
    }

    [Fact]
    public void M9_ThePadShowsItsPromptsAndTheVirtualCursorInPlay()
    {
        NewGame();
        // Entering the village with the mouse shows no pad prompts; they appear only once the
        // stick is used.
        runner.Run(new[] { "click VillageNode", "wait 3" });
        Assert.DoesNotContain("Prompt", Screen());

        string pad = Screen("press LeftStickRight 0.3");
        Assert.Contains("image  VirtualCursor: VirtualCursor", pad);
        Assert.Contains("button CustomizeButton\n  image  Prompt: Xbox_DPadUp", pad);
        Assert.True(VirtualCursor.Instance.enabled);
    }

    /// <summary>
    /// The first wheel step zooms from size 10 to 8, and a second step stays at 8, the bound. A
    /// pointer on the right edge scrolls to x 2.2 within 2 seconds and no further in 2 more.
    /// </summary>
    [Fact]
    public void M11_TheWheelZoomsTheEdgeScrollsAndADragPullsTheCameraWithinBounds()
    {
        NewGame();
        Assert.Contains("(camera at 0.0, 0.0, size 10.0)", Screen());
        Assert.Contains("size 8.0", Screen("wheel 1"));
        Assert.Contains("size 8.0", Screen("wheel 1"));
        Assert.Contains("size 10.0", Screen("wheel -1"));

        Assert.Contains("(camera at 2.2, 0.0, size 10.0)", Screen("mouse 1919 540", "wait 2"));
        Assert.Contains("(camera at 2.2, 0.0, size 10.0)", Screen("wait 2"));

        // Centring the pointer stops the edge scroll, so the drag starts from a still camera.
        runner.Execute("mouse 960 540");
        float before = CameraController.Instance.transform.position.x;
        // Dragging 108 pixels to the right with the middle button pulls the camera 2 units left;
        // the check rounds to one decimal place.
        runner.Execute("mouse 1068 540 middle");
        Assert.Equal(before - 2f, CameraController.Instance.transform.position.x, 1);
    }

    // How far from the screen's centre the camera shows a unit, in pixels.
    static float OffCentre(string unit)
    {
        // Takes the first active unit with this identifier, skipping inactive objects that share
        // it, and projects it to screen pixels. First throws if there is none.
        Vector3 place = CameraController.Instance.Camera.WorldToScreenPoint(Engine.LiveComponents().OfType<Unit>().First(u => u.identifier == unit && u.gameObject.activeInHierarchy).transform.position);
        return (new Vector2(place.x, place.y) - new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f)).magnitude;
    }

    [Fact]
    public void M11_InBattleTheCameraFollowsTheActiveUnit()
    {
        NewGame();
        runner.Run(new[] { "click ForestNode", "wait 3", "click StartBattleButton", "wait 3" });
        // Aurora is nearer the centre while the player acts. After the turn ends, the Wolf is
        // nearer, so the camera follows whoever acts.
        Assert.True(OffCentre("Aurora") < OffCentre("Wolf"));
        runner.Run(new[] { "press SelectEndTurn", "wait 4" });
        Assert.True(OffCentre("Wolf") < OffCentre("Aurora"));
    }

    /// <summary>
    /// The tester's key combinations open each screen with the tester's own puzzle, store and
    /// recipes. LeftAlt+L raises the heroes, and Z+B+F1 loads the first tester battle.
    /// </summary>
    [Fact]
    public void P5_TheTesterKeysOpenTheirScreensWithTheTestersAssetsAndLoadABattle()
    {
        NewGame();
        runner.Run(new[] { "click VillageNode", "wait 3" });
        // Single fails unless exactly one Tester is live, so the later Same checks compare against
        // that one.
        Tester tester = Engine.LiveComponents().OfType<Tester>().Single();
        // L alone opens nothing; the Z modifier is needed.
        Assert.DoesNotContain("LockpickCloseButton", Screen("press L"));

        Assert.Contains("button LockpickCloseButton", Screen("press Z+L", "click ContinueButton", "click ContinueButton"));
        // Same checks reference identity: the screen's activePuzzle is the tester's object itself,
        // not a copy.
        Assert.Same(tester.puzzle, SceneKit.Get<LockpickPuzzle>(LockpickScreen.Instance, "activePuzzle"));
        Assert.Contains("button Tab1", Screen("click LockpickCloseButton", "press Z+O"));
        Assert.Contains("button StoreButton(Clone)", Screen("click CloseButton", "press Z+S"));
        Assert.Same(tester.store, SceneKit.Get<Store>(ScribeScreen.Instance, "store"));
        Assert.Contains("button RecipeButton(Clone)", Screen("click closeButton", "press Z+G"));

        // LeftAlt+L: the heroes at level 4, each with a skill to learn; the learn-skill screen shows the first.
        string learn = Screen("click closeButton", "press LeftAlt+L");
        Assert.Contains("unitNameLocalizer: \"Aurora\"", learn);
        Assert.Contains("button SkillCard1", learn);
        // Skip(1) leaves out the first active unit, whose learn-skill screen is open. Each of the
        // rest must still have a skill waiting.
        Assert.All(PartyManager.Instance.activeUnits.Skip(1), u => Assert.True(u.newSkillUnlocked));

        // F1 picks battles[0], which is loaded in the forest scene.
        runner.Run(new[] { "press Z+B+F1", "wait 3" });
        Assert.Equal("SCN_Forest", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Same(tester.battles[0], BattleManager.Instance.ActiveBattle);
    }
}
