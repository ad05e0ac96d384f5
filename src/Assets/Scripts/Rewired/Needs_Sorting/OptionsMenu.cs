/*
 * Drives an options screen that edits audio volumes, language, display mode and resolution, vsync,
 * cursor confinement, mirrored movement, difficulty and grid drawing, and stores each choice
 * through pan.PlayerPrefs. It opens in response to the ShowOptionsMenu message, rebuilds its
 * resolution list and labels on each Show, and flushes saved data in Close. Every row has a left
 * and a right button. When a row gains selection, SelectGroup hooks the D-pad and left stick to
 * that pair, so gamepad input presses the same buttons a mouse would. Display mode and resolution
 * are only staged, and an Apply button appears while they differ from the live screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using pan;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PlayerPrefs = pan.PlayerPrefs;

public class OptionsMenu : SelectablesScreen<Selectable>
{
    /// <summary>
    /// Selectables taken out of navigation by ConsoleInitialization; every other selectable stays
    /// reachable.
    /// </summary>
    [ SerializeField ] private List<Selectable> consoleRemoveSelectables;
    [ SerializeField ] private GameObject        resolutionOptions;
    [ SerializeField ] private GameObject        constrainCursorGroup;
    [ SerializeField ] private GameObject        applyButtonEnabler;

    [ SerializeField ] private Button            increaseGlobalVolumeButton;
    [ SerializeField ] private Button            decreaseGlobalVolumeButton;

    [ SerializeField ] private Button            increaseMusicVolumeButton;
    [ SerializeField ] private Button            decreaseMusicVolumeButton;

    [ SerializeField ] private Button            increaseSFXVolumeButton;
    [ SerializeField ] private Button            decreaseSFXVolumeButton;

    [ SerializeField ] private Button            increaseResolutionButton;
    [ SerializeField ] private Button            decreaseResolutionButton;

    [ SerializeField ] private Button            leftMirrorGridButton;
    [ SerializeField ] private Button            rightMirrorGridButton;

    [ SerializeField ] private Button            leftConfineCursorButton;
    [ SerializeField ] private Button            rightConfineCursorButton;

    [ SerializeField ] private Button            leftVSyncButton;
    [ SerializeField ] private Button            rightVSyncButton;

    [ SerializeField ] private Button            leftGameModeButton;
    [ SerializeField ] private Button            rightGameModeButton;

    [ SerializeField ] private Button            leftGridStyleButton;
    [ SerializeField ] private Button            rightGridStyleButton;

    [ SerializeField ] private Button            leftTileFillButton;
    [ SerializeField ] private Button            rightTileFillButtonButton;

    [ SerializeField ] private Button            leftFullScreenModeButton;
    [ SerializeField ] private Button            rightFullScreenModeButton;

    [ SerializeField ] private Button            leftResolutionButton;
    [ SerializeField ] private Button            rightResolutionButton;

    [ SerializeField ] private Button            leftLanguageButton;
    [ SerializeField ] private Button            rightLanguageButton;
    [ SerializeField ] private Button            applyResolution;

    [ SerializeField ] private Button            closeButton;

    [ SerializeField ] private Slider            soundVolumeSlider;
    [ SerializeField ] private Slider            musicVolumeSlider;
    [ SerializeField ] private Slider            sfxVolumeSlider;

    [ SerializeField ] private TextMeshProUGUI   soundVolumeText;
    [ SerializeField ] private TextMeshProUGUI   musicVolumeText;
    [ SerializeField ] private TextMeshProUGUI   sfxVolumeText;
    [ SerializeField ] private TextMeshProUGUI   resolutionText;

    [ SerializeField ] private TipElement        changeLanguageTip;
    [ SerializeField ] private TextLocalizer     fullScreenModeLocalizer;
    [ SerializeField ] private TextLocalizer     mirrorredLocalizer;
    [ SerializeField ] private TextLocalizer     confinedLocalizer;
    [ SerializeField ] private TextLocalizer     vSyncLocalizer;
    [ SerializeField ] private TextLocalizer     gameModeLocalizer;
    [ SerializeField ] private TextLocalizer     gridStyleLocalizer;
    [ SerializeField ] private TextLocalizer     tileFillLocalizer;

    [ SerializeField ] private UISelectEventListener soundSelectEventListener;
    [ SerializeField ] private UISelectEventListener musicSelectEventListener;
    [ SerializeField ] private UISelectEventListener sfxSelectEventListener;
    [ SerializeField ] private UISelectEventListener resolutionSelectEventListener;
    [ SerializeField ] private UISelectEventListener fullScreenModeSelectEventListener;
    [ SerializeField ] private UISelectEventListener mirrorGridUpToggleEventListener;
    [ SerializeField ] private UISelectEventListener constrainCursorEventListener;
    [ SerializeField ] private UISelectEventListener vSyncEventListener;
    [ SerializeField ] private UISelectEventListener languageSelectEventListener;
    [ SerializeField ] private UISelectEventListener gameModeEventListener;
    [ SerializeField ] private UISelectEventListener gridStyleEventListener;
    [ SerializeField ] private UISelectEventListener tileFillEventListener;

    /// <summary>
    /// Seconds a stick must stay held past the 0.7 threshold before auto-repeat starts;
    /// repeatInterval is the gap between repeats after that.
    /// </summary>
    [ SerializeField ] private float             repeatDelay = 0.8f;
    [ SerializeField ] private float             repeatInterval = 0.2f;
    /// <summary>
    /// Time at which a held stick may fire again; zero means no press is being tracked, so the next
    /// deflection fires at once.
    /// </summary>
    [ SerializeField ] private float             nextInputTime = 0f;

    private GlobalActionsListener    globalActions;

    private const string   k_DefaultKey = "UI/DEFAULT";
    private const string   k_FlippdeKey = "UI/FLIPPED";

    private AudioManager   audioManager;
    private PlayerController playerController;

    private const string key_FullScreenMode    = "FullScreenMode";
    private const string key_ConfineCursor     = "ConstrainCursor";
    private const string key_VSyncCount        = "VSyncEnabled";

    /// <summary>
    /// Position of selectedResolution within the deduplicated resolutions list, moved by
    /// ChangeResolution.
    /// </summary>
    private int            resolutionIndex;
    private int            languageEnumLength;
    private int            gridStyleEnumLength;

    /// <summary>
    /// Set in Show when the MainMenu game state is active; it locks the difficulty row.
    /// </summary>
    private bool           isMenu;
    /// <summary>
    /// True once a held stick has passed repeatDelay, which switches later repeats to
    /// repeatInterval.
    /// </summary>
    private bool           repeating;
    private bool           isHardMode;
    private bool           isStoryMode;
    private bool           tileFillEnabled;

    /// <summary>
    /// Buttons that the D-pad and stick press for the selected row; null when no row is selected.
    /// </summary>
    private Button         activeLeftButton;
    private Button         activeRightButton;

    private Grid.GridStyle gridStyle;
    /// <summary>
    /// Staged resolution and mode; Apply pushes them to Screen, and CheckResolutionSettings
    /// compares them with it.
    /// </summary>
    private Resolution     selectedResolution;
    private FullScreenMode fullScreenMode;

    /// <summary>
    /// Screen.resolutions with width-by-height duplicates removed, rebuilt on every Show.
    /// </summary>
    private List<Resolution>     resolutions = new List<Resolution>();

    /// <summary>
    /// Only these two modes are offered; a mode's position here is the value saved under
    /// key_FullScreenMode.
    /// </summary>
    private readonly List<FullScreenMode> screenModes = new List<FullScreenMode>
                                                        {
                                                            FullScreenMode.Windowed,
                                                            FullScreenMode.FullScreenWindow
                                                        };

    /// <summary>
    /// Wires every button, slider and row listener once. It also restores the saved vsync count, or
    /// seeds the saved value from the current quality setting when none exists yet.
    /// </summary>
    protected override void AwakeInitialization ()
    {
        base.AwakeInitialization();

        // Registered here and removed in OnDestroy, so the menu can be opened by message while the
        // object is alive.
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.ShowOptionsMenu, Show);
        // Enum sizes give the upper bounds used for wrapping in ChangeLanguage and
        // ChangeGridStyle.
        languageEnumLength  = Enum.GetNames(typeof(Language)).Length;
        gridStyleEnumLength = Enum.GetNames(typeof(Grid.GridStyle)).Length;

        // Language, full-screen mode, resolution, difficulty and grid style are stepped by a
        // signed amount. The binary settings register the same toggle on both arrows, so either
        // side flips them.
        leftLanguageButton.onClick.AddListener(() => { ChangeLanguage(-1); });
        rightLanguageButton.onClick.AddListener(() => { ChangeLanguage(1); });

        leftFullScreenModeButton.onClick.AddListener(() => { ChangeFullScreenMode(-1); });
        rightFullScreenModeButton.onClick.AddListener(() => { ChangeFullScreenMode(1); });

        increaseResolutionButton.onClick.AddListener(() => { ChangeResolution(1); });
        decreaseResolutionButton.onClick.AddListener(() => { ChangeResolution(-1); });

        leftMirrorGridButton.onClick.AddListener(ToggleMirrorGridUp);
        rightMirrorGridButton.onClick.AddListener(ToggleMirrorGridUp);

        leftConfineCursorButton.onClick.AddListener(ToggleConfineCursor);
        rightConfineCursorButton.onClick.AddListener(ToggleConfineCursor);

        leftVSyncButton.onClick.AddListener(ToggleVSync);
        rightVSyncButton.onClick.AddListener(ToggleVSync);

        leftGameModeButton.onClick.AddListener(() => { ChangeGameDifficulty(-1); });
        rightGameModeButton.onClick.AddListener(() => { ChangeGameDifficulty(1); });

        leftGridStyleButton.onClick.AddListener(() => { ChangeGridStyle(-1); });
        rightGridStyleButton.onClick.AddListener(() => { ChangeGridStyle(1); });

        leftTileFillButton.onClick.AddListener(ToggleTileFill);
        rightTileFillButtonButton.onClick.AddListener(ToggleTileFill);

        increaseGlobalVolumeButton.onClick.AddListener(IncreaseGlobalVolume);
        decreaseGlobalVolumeButton.onClick.AddListener(DecreaseGlobalVolume);
        increaseMusicVolumeButton.onClick.AddListener(IncreaseMusicVolume);
        decreaseMusicVolumeButton.onClick.AddListener(DecreaseMusicVolume);
        increaseSFXVolumeButton.onClick.AddListener(IncreaseSFXVolume);
        decreaseSFXVolumeButton.onClick.AddListener(DecreaseSFXVolume);

        closeButton.onClick.AddListener(() => { Close(); });
        applyResolution.onClick.AddListener(ApplyResolution);

        // Entering a row hands its button pair to SelectGroup, and leaving any row clears it
        // through DeselectGroup.
        soundSelectEventListener.SelectEnter += () =>
                                                {
                                                    SelectGroup(decreaseGlobalVolumeButton, increaseGlobalVolumeButton);
                                                };
        musicSelectEventListener.SelectEnter += () =>
                                                {
                                                    SelectGroup(decreaseMusicVolumeButton, increaseMusicVolumeButton);
                                                };
        sfxSelectEventListener.SelectEnter += () =>
                                              {
                                                  SelectGroup(decreaseSFXVolumeButton, increaseSFXVolumeButton);
                                              };
        languageSelectEventListener.SelectEnter += () =>
                                                   {
                                                       SelectGroup(leftLanguageButton, rightLanguageButton);
                                                   };
        resolutionSelectEventListener.SelectEnter += () =>
                                                     {
                                                         SelectGroup(leftResolutionButton, rightResolutionButton);
                                                     };
        fullScreenModeSelectEventListener.SelectEnter += () =>
                                                         {
                                                             SelectGroup(leftFullScreenModeButton,
                                                                         rightFullScreenModeButton);
                                                         };
        mirrorGridUpToggleEventListener.SelectEnter += () =>
                                                       {
                                                           SelectGroup(leftMirrorGridButton, rightMirrorGridButton);
                                                       };
        constrainCursorEventListener.SelectEnter += () =>
                                                    {
                                                        SelectGroup(leftConfineCursorButton, rightConfineCursorButton);
                                                    };
        vSyncEventListener.SelectEnter += () =>
                                          {
                                              SelectGroup(leftVSyncButton, rightVSyncButton);
                                          };
        gameModeEventListener.SelectEnter += () =>
                                             {
                                                 SelectGroup(leftGameModeButton, rightGameModeButton);
                                             };
        gridStyleEventListener.SelectEnter += () =>
                                              {
                                                  SelectGroup(leftGridStyleButton, rightGridStyleButton);
                                              };
        tileFillEventListener.SelectEnter += () =>
                                             {
                                                 SelectGroup(leftTileFillButton, rightTileFillButtonButton);
                                             };

        soundSelectEventListener.SelectExit += DeselectGroup;
        musicSelectEventListener.SelectExit += DeselectGroup;
        sfxSelectEventListener.SelectExit += DeselectGroup;
        languageSelectEventListener.SelectExit += DeselectGroup;
        resolutionSelectEventListener.SelectExit += DeselectGroup;
        fullScreenModeSelectEventListener.SelectExit += DeselectGroup;
        mirrorGridUpToggleEventListener.SelectExit += DeselectGroup;
        constrainCursorEventListener.SelectExit += DeselectGroup;
        vSyncEventListener.SelectExit += DeselectGroup;
        gameModeEventListener.SelectExit += DeselectGroup;
        gridStyleEventListener.SelectExit += DeselectGroup;
        tileFillEventListener.SelectExit += DeselectGroup;

        // Slider changes, whether from dragging, the arrow buttons or UpdateLabels, all flow
        // through these setters to broadcast the new volume.
        soundVolumeSlider.onValueChanged.AddListener(SetGlobalVolume);
        musicVolumeSlider.onValueChanged.AddListener(SetMusicVolume);
        sfxVolumeSlider.onValueChanged.AddListener(SetSFXVolume);

        // Kept hidden until CheckResolutionSettings finds a pending display change.
        applyResolution.gameObject.SetActive(false);

        if (PlayerPrefs.HasKey(key_VSyncCount))
        {
            QualitySettings.vSyncCount = PlayerPrefs.GetInt(key_VSyncCount, 0);
        }
        else
        {
            PlayerPrefs.SetInt(key_VSyncCount, QualitySettings.vSyncCount);
        }
    }

    /// <summary>
    /// Hides the resolution and cursor rows and drops the configured selectables from the navigable
    /// set. It then has the remaining selectables rebuild their navigation as a vertical chain.
    /// </summary>
    private void ConsoleInitialization ()
    {
        resolutionOptions.SetActive(false);
        constrainCursorGroup.SetActive(false);
        applyButtonEnabler.gameObject.SetActive(false);

        foreach (Selectable remove in consoleRemoveSelectables)
        {
            selectables.Remove(remove);
        }

        selectables.PrepareNavigation(Navigation.Mode.Vertical, true);
    }

    /// <summary>
    /// Caches the singletons before UpdateLabels, which reads playerController. SelectGroup,
    /// DeselectGroup, CheckResolutionSettings, Deselect and Close all dereference globalActions and
    /// so depend on this having run.
    /// </summary>
    protected override void StartInitialization ()
    {
        base.StartInitialization();
        audioManager   = AudioManager.Instance;
        playerController = PlayerController.Instance;
        globalActions    = GlobalActionsListener.Instance;

        UpdateLabels();
    }

    public override void Select ()
    {
        // Refreshes the Apply button and its north-button binding before the base selection logic
        // runs.
        CheckResolutionSettings();
        base.Select();
    }

    /// <summary>
    /// Detaches every gamepad hook this screen may have added, so input stops reaching the rows
    /// once the screen loses focus.
    /// </summary>
    public override void Deselect ()
    {
        globalActions.OnDPadWestButtonPressed  -= DpadLeftPress;
        globalActions.OnDPadEastButtonPressed  -= DpadRightPress;
        globalActions.OnLeftStickHorizontalAction -= HorizontalInput;
        globalActions.OnGamepadNorthButtonPressed -= ApplyResolution;

        base.Deselect();
    }

    protected override void OnDestroy ()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.ShowOptionsMenu, Show);
        base.OnDestroy();
    }

    /// <summary>
    /// Pushes the Options game state and reloads everything from the live game state. Resolutions
    /// are collapsed to unique width-by-height pairs, keeping the first of each; for example,
    /// 1920x1080 at 60 Hz and at 144 Hz become one entry. Then the entry matching the current
    /// screen size is selected. If no entry matches, resolutionIndex and selectedResolution keep
    /// their previous values, which are zeroed on the first Show.
    /// </summary>
    public override void Show ()
    {
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Options);
        base.Show();

        isHardMode     = GameManager.IsHardMode;
        isStoryMode    = GameManager.IsStoryMode;
        isMenu         = GameManager.States.Contains(GameState.MainMenu);
        var screenRes = Screen.resolutions;
        var dupeCheck  =  new Dictionary<string, Resolution>(16);

        resolutions.Clear();

        foreach (var resolution in screenRes)
        {
            var key = $"{resolution.width}x{resolution.height}";

            if (!dupeCheck.ContainsKey(key))
            {
                dupeCheck.Add(key, resolution);
                resolutions.Add(resolution);
            }
        }

        for (var i = 0; i < resolutions.Count; i++)
        {
            var res = resolutions[i];

            if (res.width == Screen.width && res.height == Screen.height)
            {
                resolutionIndex = i;
                selectedResolution = resolutions[i];

                break;
            }
        }

        // Hidden first, then CheckResolutionSettings shows it again only if the staged values
        // differ from the screen.
        applyResolution.gameObject.SetActive(false);
        CheckResolutionSettings();
        UpdateLabels();
    }

    /// <summary>
    /// Flushes saved preferences, removes all gamepad hooks, and announces the save and the removal
    /// of the Options state before the base close.
    /// </summary>
    public override bool Close ()
    {
        PlayerPrefs.SaveData();

        globalActions.OnDPadWestButtonPressed      -= DpadLeftPress;
        globalActions.OnDPadEastButtonPressed      -= DpadRightPress;
        globalActions.OnGamepadNorthButtonPressed  -= ApplyResolution;
        globalActions.OnLeftStickHorizontalAction  -= HorizontalInput;

        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.GameSaved);
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Options);

        return base.Close();
    }

    /// <summary>
    /// Turns stick deflection into repeated button presses. Below 0.7 either way, the tracking
    /// resets. The first push fires at once; holding then waits repeatDelay, then fires every
    /// repeatInterval. For example, pushing at t=1.0 fires, the next press comes on the first frame
    /// after 1.8, and later presses come 0.2 s after each one.
    /// </summary>
    private void HorizontalInput (float value)
    {
        if (Math.Abs(value) < 0.7f)
        {
            nextInputTime = 0;
            repeating     = false;

            return;
        }

        // While a timer is pending, frames before it expires return without firing; the first
        // frame after it marks the hold as repeating.
        if (nextInputTime > 0)
        {
            if (Time.time > nextInputTime)
            {
                repeating = true;
            }
            else
            {
                return;
            }
        }

        if (value < 0f)
        {
            if (activeLeftButton)
            {
                activeLeftButton.onClick?.Invoke();
            }
        }
        else
        {
            if (activeRightButton)
            {
                activeRightButton.onClick?.Invoke();
            }
        }

        if (!repeating)
        {
            nextInputTime = Time.time + repeatDelay;
        }
        else
        {
            nextInputTime = Time.time + repeatInterval;
        }
    }

    /// <summary>
    /// D-pad presses fire once per press, with no repeat timing.
    /// </summary>
    private void DpadLeftPress()
    {
        if (activeLeftButton)
        {
            activeLeftButton.onClick?.Invoke();
        }
    }

    private void DpadRightPress()
    {
        if (activeRightButton)
        {
            activeRightButton.onClick?.Invoke();
        }
    }

    /// <summary>
    /// Clears repeat state so a stick already held when switching rows starts fresh. Unsubscribing
    /// before subscribing keeps exactly one copy of each handler, even when SelectEnter fires
    /// repeatedly.
    /// </summary>
    private void SelectGroup (Button leftButton, Button rightButton)
    {
        repeating         = false;
        nextInputTime     = 0;
        activeLeftButton  = leftButton;
        activeRightButton = rightButton;

        globalActions.OnDPadWestButtonPressed     -= DpadLeftPress;
        globalActions.OnDPadEastButtonPressed     -= DpadRightPress;
        globalActions.OnLeftStickHorizontalAction -= HorizontalInput;

        globalActions.OnDPadWestButtonPressed     += DpadLeftPress;
        globalActions.OnDPadEastButtonPressed     += DpadRightPress;
        globalActions.OnLeftStickHorizontalAction += HorizontalInput;
    }

    private void DeselectGroup ()
    {
        activeLeftButton  = null;
        activeRightButton = null;

        globalActions.OnDPadWestButtonPressed     -= DpadLeftPress;
        globalActions.OnDPadEastButtonPressed     -= DpadRightPress;
        globalActions.OnLeftStickHorizontalAction -= HorizontalInput;
    }

    /// <summary>
    /// Steps from the currently loaded language; Repeat gets the inclusive bounds 0 to count minus
    /// one. The new index is stored under the localization manager's key, and the tip's
    /// pointer-enter handler is run with no event data.
    /// </summary>
    private void ChangeLanguage (int change)
    {
        var toLanguage = (int) LocalizationManager.Instance.language + change;
        toLanguage = toLanguage.Repeat(0, languageEnumLength - 1);
        LocalizationManager.Instance.LoadLanguage((Language) toLanguage);
        PlayerPrefs.SetInt(LocalizationManager.Instance.GetLanguagePrefsKey(), toLanguage);

        changeLanguageTip.OnPointerEnter(null);
    }

    /// <summary>
    /// Steps through screenModes starting from the staged mode. A mode outside the list has IndexOf
    /// -1, so +1 lands on Windowed. The label key is "UI/" plus the uppercase enum name, such as
    /// UI/FULLSCREENWINDOW. Nothing is applied here; the change only affects whether Apply is
    /// offered.
    /// </summary>
    private void ChangeFullScreenMode (int change)
    {
        var toScreenMode = screenModes.IndexOf(fullScreenMode) + change;
        toScreenMode = toScreenMode.Repeat(0, screenModes.Count - 1);
        fullScreenMode = screenModes[toScreenMode];
        fullScreenModeLocalizer.SetKey("UI/" + fullScreenMode.ToString().ToUpper());

        CheckResolutionSettings();
    }

    /// <summary>
    /// Moves through the deduplicated list and shows the choice as WIDTHxHEIGHT without applying
    /// it.
    /// </summary>
    private void ChangeResolution (int change)
    {
        resolutionIndex    += change;
        resolutionIndex    = resolutionIndex.Repeat(0, resolutions.Count - 1);
        selectedResolution = resolutions[resolutionIndex];

        resolutionText.text = $"{selectedResolution.width}x{selectedResolution.height}";

        CheckResolutionSettings();
    }

    /// <summary>
    /// Does nothing while on the main menu. Otherwise the three modes form a ring: right goes Story
    /// to Normal to Hard to Story, and left goes the reverse. For example, from Hard with change
    /// +1, isHardMode clears and isStoryMode becomes true. The new flags are written straight to
    /// GameManager.
    /// </summary>
    private void ChangeGameDifficulty (int change)
    {
        if (isMenu)
        {
            return;
        }

        if (isHardMode)
        {
            isHardMode  = false;
            isStoryMode = change > 0;
        }
        else if (isStoryMode)
        {
            isStoryMode = false;
            isHardMode  = change < 0;
        }
        else
        {
            isStoryMode = change < 0;
            isHardMode  = change > 0;
        }

        GameManager.IsHardMode  = isHardMode;
        GameManager.IsStoryMode = isStoryMode;

        if (isMenu)
        {
            gameModeLocalizer.SetKey(string.Empty);
        }
        else if (isStoryMode)
        {
            gameModeLocalizer.SetKey("UI/STORYPLAYMODE");
        }
        else if (isHardMode)
        {
            gameModeLocalizer.SetKey("UI/HARDPLAYMODE");
        }
        else
        {
            gameModeLocalizer.SetKey("UI/NORMALPLAYMODE");
        }
    }

    /// <summary>
    /// Starts from Grid.Style, not the cached gridStyle field. It applies the wrapped value to Grid
    /// at once and saves its integer. The label changes only for Full, Faded and Disabled.
    /// </summary>
    private void ChangeGridStyle (int change)
    {
        var newIndex = (int) Grid.Style;
        newIndex  += change;
        newIndex  =  newIndex.Repeat(0, gridStyleEnumLength - 1);
        gridStyle  = (Grid.GridStyle) newIndex;

        Grid.Style = gridStyle;
        PlayerPrefs.SetInt(Grid.k_GridStylePrefKey, newIndex);

        switch (gridStyle)
        {
            case Grid.GridStyle.Full :
                gridStyleLocalizer.SetKey("UI/FULL");

                break;

            case Grid.GridStyle.Faded :
                gridStyleLocalizer.SetKey("UI/FADED");

                break;

            case Grid.GridStyle.Disabled :
                gridStyleLocalizer.SetKey("UI/DISABLED");

                break;
        }
    }

    /// <summary>
    /// Applies to Grid immediately and saves 1 or 0 under the grid's tile-fill key.
    /// </summary>
    private void ToggleTileFill ()
    {
        tileFillEnabled      = !tileFillEnabled;
        Grid.TileFillEnabled = tileFillEnabled;
        PlayerPrefs.SetInt(Grid.k_GridTileFillPrefKey, tileFillEnabled ? 1 : 0);
        tileFillLocalizer.SetKey(tileFillEnabled ? "UI/ENABLED" : "UI/DISABLED");
    }

    /// <summary>
    /// Ignored on console. Otherwise the coroutine starts and the button hides right away, so
    /// repeat presses during the frames it waits do nothing visible.
    /// </summary>
    private void ApplyResolution ()
    {
        if (PlatformManager.IsConsole())
        {
            return;
        }

        StartCoroutine(Apply());
        applyResolution.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets the mode first and lets two frame ends pass before SetResolution, which passes the
    /// current Screen.fullScreen flag. The mode is saved as its screenModes index: 0 for windowed,
    /// 1 for full-screen window. ResolutionChanged is broadcast one more frame later.
    /// </summary>
    private IEnumerator Apply ()
    {
        Screen.fullScreenMode = fullScreenMode;

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Screen.SetResolution(selectedResolution.width, selectedResolution.height, Screen.fullScreen);

        PlayerPrefs.SetInt(key_FullScreenMode, screenModes.IndexOf(fullScreenMode));

        yield return null;

        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.ResolutionChanged);
    }

    /// <summary>
    /// Any difference in width, height or mode shows Apply and binds the gamepad north button to
    /// it. The remove-then-add pair keeps that binding single across repeated checks. With no
    /// difference, both the button and the binding are removed.
    /// </summary>
    private void CheckResolutionSettings ()
    {
        if (selectedResolution.width  != Screen.width ||
            selectedResolution.height != Screen.height ||
            fullScreenMode            != Screen.fullScreenMode)
        {
            globalActions.OnGamepadNorthButtonPressed -= ApplyResolution;
            globalActions.OnGamepadNorthButtonPressed += ApplyResolution;

            applyResolution.gameObject.SetActive(true);
        }
        else
        {
            globalActions.OnGamepadNorthButtonPressed -= ApplyResolution;

            applyResolution.gameObject.SetActive(false);
        }
    }

    private void ToggleVSync ()
    {
        // Switches between off and one sync per frame; any nonzero count, such as 2, counts as on
        // and becomes 0.
        var vsyncCount = QualitySettings.vSyncCount == 0 ? 1 : 0;
        QualitySettings.vSyncCount = vsyncCount;
        vSyncLocalizer.SetKey(QualitySettings.vSyncCount > 0 ? DCString.YesKey : DCString.NoKey);
        PlayerPrefs.SetInt(key_VSyncCount, QualitySettings.vSyncCount);
    }

    private void ToggleRunInBackground (bool runInBackground)
    {
        Application.runInBackground = runInBackground;
    }

    /// <summary>
    /// Flips the player controller's mirror flag directly and saves it under the controller's own
    /// key as 1 or 0.
    /// </summary>
    private void ToggleMirrorGridUp ()
    {
        var mirror = !playerController.mirrorMoveDirection;
        playerController.mirrorMoveDirection     = mirror;
        mirrorredLocalizer.SetKey(mirror ? "UI/YES" : "UI/NO");
        PlayerPrefs.SetInt(playerController.mirrorMoveDirectionKey, mirror ? 1 : 0);
    }

    /// <summary>
    /// The new state is derived from the current lock mode, so Locked, like None, counts as not
    /// confined and becomes Confined.
    /// </summary>
    private void ToggleConfineCursor ()
    {
        var confine = Cursor.lockState != CursorLockMode.Confined;
        confinedLocalizer.SetKey(confine ? "UI/YES" : "UI/NO");
        Cursor.lockState = confine ? CursorLockMode.Confined : CursorLockMode.None;

        PlayerPrefs.SetInt(key_ConfineCursor, confine ? 1 : 0);
    }

    /// <summary>
    /// Sliders work in 0 to 100 while the audio messages carry 0 to 1, so 75 broadcasts 0.75. The
    /// text shows the slider value rather than the argument.
    /// </summary>
    private void SetGlobalVolume (float volume)
    {
        AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.SetGlobalVolume, volume / 100f);
        soundVolumeText.text = soundVolumeSlider.value.ToString();
    }

    private void SetMusicVolume (float volume)
    {
        AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.SetMusicVolume, volume / 100f);
        musicVolumeText.text = musicVolumeSlider.value.ToString();
    }

    private void SetSFXVolume (float volume)
    {
        AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.SetSFXVolume, volume / 100f);
        sfxVolumeText.text = sfxVolumeSlider.value.ToString();
    }

    /// <summary>
    /// Steps from the audio manager's current level, not from the slider, in tenths clamped to 0 to
    /// 1, then rescales for the slider. For example, 0.95 plus 0.1 clamps to 1 and sets 100. If the
    /// value does not change, the slider raises no change event and nothing is broadcast.
    /// </summary>
    private void IncreaseGlobalVolume ()
    {
        soundVolumeSlider.value = Mathf.Clamp(audioManager.MasterVolume + 0.1f, 0f, 1f) * 100;
    }

    private void DecreaseGlobalVolume ()
    {
        soundVolumeSlider.value = Mathf.Clamp(audioManager.MasterVolume - 0.1f, 0f, 1f) * 100;
    }

    private void IncreaseMusicVolume ()
    {
        musicVolumeSlider.value = Mathf.Clamp(audioManager.MusicVolume + 0.1f, 0f, 1f) * 100;
    }

    private void DecreaseMusicVolume ()
    {
        musicVolumeSlider.value = Mathf.Clamp(audioManager.MusicVolume - 0.1f, 0f, 1f) * 100;
    }

    /// <summary>
    /// The SFX row reads and steps the audio manager's UIVolume.
    /// </summary>
    private void IncreaseSFXVolume ()
    {
        sfxVolumeSlider.value = Mathf.Clamp(audioManager.UIVolume + 0.1f, 0f, 1f) * 100;
    }

    private void DecreaseSFXVolume ()
    {
        sfxVolumeSlider.value = Mathf.Clamp(audioManager.UIVolume - 0.1f, 0f, 1f) * 100;
    }

    /// <summary>
    /// Rebuilds every label and pushes saved settings back into the game. Stored volumes are
    /// fractions that are scaled and truncated, so 0.755 becomes 75. Setting a slider to a new
    /// value fires its setter and rebroadcasts the volume. With no saved entry, mirroring defaults
    /// to on, cursor confinement to off, grid style to Faded and tile fill to on. Display mode and
    /// vsync labels are read from the live Screen and QualitySettings.
    /// </summary>
    private void UpdateLabels ()
    {
        if (PlayerPrefs.HasKey("SoundVolume"))
        {
            soundVolumeSlider.value = (int) (PlayerPrefs.GetFloat("SoundVolume", 0f) * 100f);
        }

        if (PlayerPrefs.HasKey("MusicVolume"))
        {
            musicVolumeSlider.value = (int) (PlayerPrefs.GetFloat("MusicVolume", 0f) * 100f);
        }

        if (PlayerPrefs.HasKey("SFXVolume"))
        {
            sfxVolumeSlider.value = (int) (PlayerPrefs.GetFloat("SFXVolume", 0f) * 100f);
        }

        soundVolumeText.text = soundVolumeSlider.value.ToString();
        musicVolumeText.text = musicVolumeSlider.value.ToString();
        sfxVolumeText.text   = sfxVolumeSlider.value.ToString();

        var mirrorGrid = true;
        var playerMirrorKey = playerController.mirrorMoveDirectionKey;
        if (PlayerPrefs.HasKey(playerMirrorKey))
        {
            mirrorGrid = PlayerPrefs.GetInt(playerMirrorKey, 0) == 1;
        }

        mirrorredLocalizer.SetKey(mirrorGrid ? "UI/YES" : "UI/NO");
        playerController.mirrorMoveDirection = mirrorGrid;

        var confinedCursor = false;

        if (PlayerPrefs.HasKey(key_ConfineCursor))
        {
            confinedCursor = PlayerPrefs.GetInt(key_ConfineCursor, 0) == 1;
        }

        confinedLocalizer.SetKey(confinedCursor ? "UI/YES" : "UI/NO");
        Cursor.lockState = confinedCursor? CursorLockMode.Confined : CursorLockMode.None;

        vSyncLocalizer.SetKey(QualitySettings.vSyncCount > 0 ? DCString.YesKey : DCString.NoKey);

        // Resets the staged mode to the live one, so a mode changed but not applied is discarded
        // on the next Show.
        fullScreenMode = Screen.fullScreenMode;
        fullScreenModeLocalizer.SetKey("UI/" + Screen.fullScreenMode.ToString().ToUpper());

        resolutionText.text = $"{selectedResolution.width}x{selectedResolution.height}";

        // Difficulty can only be changed outside the main menu, matching the early return in
        // ChangeGameDifficulty.
        leftGameModeButton.interactable  = !isMenu;
        rightGameModeButton.interactable = !isMenu;

        if (PlayerPrefs.HasKey(Grid.k_GridStylePrefKey))
        {
            gridStyle = (Grid.GridStyle) PlayerPrefs.GetInt(Grid.k_GridStylePrefKey, 0);
        }
        else
        {
            gridStyle = Grid.GridStyle.Faded;
        }

        if (PlayerPrefs.HasKey(Grid.k_GridTileFillPrefKey))
        {
            tileFillEnabled = PlayerPrefs.GetInt(Grid.k_GridTileFillPrefKey, 0) == 1;
        }
        else
        {
            tileFillEnabled = true;
        }

        // Stored grid values are pushed into Grid here as well as shown, so loading the menu also
        // restores the grid settings.
        Grid.Style = gridStyle;
        Grid.TileFillEnabled = tileFillEnabled;

        switch (gridStyle)
        {
            case Grid.GridStyle.Full :
                gridStyleLocalizer.SetKey("UI/FULL");

                break;

            case Grid.GridStyle.Faded :
                gridStyleLocalizer.SetKey("UI/FADED");

                break;

            case Grid.GridStyle.Disabled :
                gridStyleLocalizer.SetKey("UI/DISABLED");

                break;
        }

        tileFillLocalizer.SetKey(tileFillEnabled ? "UI/ENABLED" : "UI/DISABLED");

        // On the main menu the difficulty label gets an empty key; elsewhere it shows the flags
        // captured in Show.
        if (isMenu)
        {
            gameModeLocalizer.SetKey(string.Empty);
        }
        else if (isStoryMode)
        {
            gameModeLocalizer.SetKey("UI/STORYPLAYMODE");
        }
        else if (isHardMode)
        {
            gameModeLocalizer.SetKey("UI/HARDPLAYMODE");
        }
        else
        {
            gameModeLocalizer.SetKey("UI/NORMALPLAYMODE");
        }
    }
}
