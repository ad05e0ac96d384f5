/*
 * Runs the title menu. It has an intro animation, a main button row, a difficulty row, and gamepad
 * face-button shortcuts. Awake wires every button, hides both rows and keeps the canvas
 * non-interactive until the intro coroutine finishes and Show enables it. Choosing a difficulty
 * sets GameManager's story and hard flags and opens the save manager, and BackButton returns to
 * the main row. Shortcut handlers are added to the shared GlobalActionsListener in Select and
 * StartGame and removed in Deselect, BackButton and OnDestroy. The adds in Select are each
 * preceded by a remove, so selecting the menu again does not stack duplicate subscriptions.
 */
using InControl;
using System.Collections;
using System.Runtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : SelectablesScreen<Selectable>
{
    /// <summary>
    /// QuitGame checks this flag, so no second quit prompt opens while the exit fade is running.
    /// </summary>
    private bool exitingGame;
    /// <summary>
    /// Select reads this flag to skip gamepad focus and shortcuts while the intro is still playing.
    /// </summary>
    private bool animatingIntro;
    private bool isSelectingMode;

    [SerializeField] private Button startGameButton;
    [SerializeField] private Button loadGameButton;
    [SerializeField] private Button optionsButton;
    [SerializeField] private Button creditsButton;
    [SerializeField] private Button quitGameButton;

    [SerializeField] private Button hardModeButton;
    [SerializeField] private Button normalModeButton;
    [SerializeField] private Button storyModeButton;
    [SerializeField] private Button backButton;

    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private GameObject mainButtons;
    [SerializeField] private GameObject startGameButtons;
    [SerializeField] private GameObject linkGroup;
    [SerializeField] private GameObject skipButton;

    private GlobalActionsListener globalActions;

    [SerializeField] private Animator animator;
    [SerializeField] private Camera menuCamera;
    public string creditsSceneName;

    [SerializeField] private SaveManager saveManager;

    protected override void AwakeInitialization()
    {
        base.AwakeInitialization();
        globalActions = Singleton<GlobalActionsListener>.Instance;
        // The animator stays off so the intro does not start until StartMainMenuAnimation enables
        // it.
        animator.enabled = false;
        startGameButton.onClick.AddListener(StartGame);
        optionsButton.onClick.AddListener(ShowOptions);
        loadGameButton.onClick.AddListener(LoadGame);
        creditsButton.onClick.AddListener(Credits);
        quitGameButton.onClick.AddListener(QuitGame);

        hardModeButton.onClick.AddListener(HardModeButton);
        normalModeButton.onClick.AddListener(NormalModeButton);
        storyModeButton.onClick.AddListener(StoryModeButton);
        backButton.onClick.AddListener(BackButton);

        canvasGroup.interactable = false;
        mainButtons.SetActive(false);
        startGameButtons.SetActive(false);

        // The skip button appears only in debug builds. The null check lets the field be left
        // unassigned.
        if (skipButton)
        {
            if (Debug.isDebugBuild)
            {
                skipButton.SetActive(true);
            }
            else
            {
                skipButton.SetActive(false);
            }
        }


        // The camera size is applied once now and then again on every ResolutionChanged message.
        // The handler is removed in OnDestroy.
        OnResolutionChanged();
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.ResolutionChanged, OnResolutionChanged);
        AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.StopMusic);
    }

    protected override void StartInitialization()
    {
        // The MainMenu state is added here and removed in OnDestroy.
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.MainMenu);
    }

    /// <summary>
    /// The platform initializers below are identical: each hides the quit button and the link
    /// group.
    /// </summary>
    private void InitializationOnSwitch()
    {
        quitGameButton.gameObject.SetActive(false);
        linkGroup?.SetActive(false);
    }

    private void InitializationOnPlaystation()
    {
        quitGameButton.gameObject.SetActive(false);
        linkGroup?.SetActive(false);
    }

    private void InitializationOnXbox()
    {
        quitGameButton.gameObject.SetActive(false);
        linkGroup?.SetActive(false);
    }

    public void StartMainMenuAnimation()
    {
        StartCoroutine(MainMenuAnimation());
    }

    public void HideButtonsFromLoginScreen()
    {
        mainButtons.SetActive(false);
        startGameButtons.SetActive(false);
    }

    /// <summary>
    /// selected is set in Select and cleared through base.Deselect.
    /// </summary>
    public bool IsMainMenuSelected()
    {
        return selected;
    }

    public void ShowButtonsFromLoginScreen()
    {
        // firstSelected is what Select later focuses for gamepad users, so it must point at the
        // row being shown.
        firstSelected = startGameButton.gameObject;

        mainButtons.SetActive(true);
        startGameButtons.SetActive(false);
        if (InputManager.IsGamepad)
        {
            startGameButton.Select();
        }
    }

    private void OnResolutionChanged()
    {
        // Screens wider than 2:1 use the wide size. 2560x1080 (about 2.37) gets the wide size, and
        // 1920x1080 (about 1.78) gets the side-view size.
        menuCamera.orthographicSize = menuCamera.aspect > 2f ? DCVariables.defaultWideViewCameraSize : DCVariables.sideViewCameraSize;
    }

    private IEnumerator MainMenuAnimation()
    {
        animatingIntro = true;
        animator.enabled = true;
        mainButtons.SetActive(true);
        startGameButtons.SetActive(false);
        // Advancing the animator by zero time applies its state now, so the wait that follows
        // reads the intro state. One extra frame is then yielded before Show.
        animator.Update(0f);
        yield return animator.WaitForCurrentAnimToFinish(0);
        yield return null;

        animatingIntro = false;
        Show();
    }

    public override void Show()
    {
        // The canvas becomes interactive here, ending the non-interactive period that Awake
        // started.
        canvasGroup.interactable = true;

        base.Show();
    }

    public override void Select()
    {
        selected = true;
        if (isSelectingMode)
        {
            // The handler is removed before it is added, so it is attached exactly once however
            // often Select runs.
            globalActions.OnGamepadEastButtonPressed -= BackButton;
            globalActions.OnGamepadEastButtonPressed += BackButton;
        }

        if (InputManager.IsGamepad && !animatingIntro)
        {
            // The link shortcuts are bound only while the link group is visible. The console
            // initializers hide it, which leaves these buttons unbound there.
            if (linkGroup.activeSelf)
            {
                globalActions.OnGamepadNorthButtonPressed -= DiscordButton;
                globalActions.OnGamepadWestButtonPressed -= WishlistButton;
                globalActions.OnGamepadNorthButtonPressed += DiscordButton;
                globalActions.OnGamepadWestButtonPressed += WishlistButton;
            }
            // Clearing the selection first makes the event system treat firstSelected as newly
            // selected, even if it was already current.
            GameManager.EventSystem.SetSelectedGameObject(null);
            GameManager.EventSystem.SetSelectedGameObject(firstSelected);
        }
    }

    public override void Deselect()
    {
        globalActions.OnGamepadEastButtonPressed -= BackButton;
        globalActions.OnGamepadNorthButtonPressed -= DiscordButton;
        globalActions.OnGamepadWestButtonPressed -= WishlistButton;
        base.Deselect();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Shortcuts are detached from the shared listener, so it does not keep calling into a
        // destroyed menu.
        globalActions.OnGamepadEastButtonPressed -= BackButton;
        globalActions.OnGamepadNorthButtonPressed -= DiscordButton;
        globalActions.OnGamepadWestButtonPressed -= WishlistButton;

        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.ResolutionChanged, OnResolutionChanged);
        // Both the Screen and MainMenu states are removed as the menu is destroyed.
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Screen);
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.MainMenu);
    }

    public void DiscordButton()
    {
        // The external page opens only if the player accepts the confirmation popup.
        MessagePopup.Instance.ShowConfirmationMessage(LocalizationManager.GetString("DEMO/OPENINBROWSERMESSAGE"), DCString.ConfirmKey.Localized(), DCString.CancelKey.Localized(),
            () => Application.OpenURL("https://discord.com/invite/example-invite"));
    }

    public void WishlistButton()
    {
        MessagePopup.Instance.ShowConfirmationMessage(LocalizationManager.GetString("DEMO/OPENINBROWSERMESSAGE"), DCString.ConfirmKey.Localized(), DCString.CancelKey.Localized(),
            () => Application.OpenURL("https://store.steampowered.com/app/STEAM_APP_ID?utm_source=prologue&utm_campaign=prologue&utm_medium=steam"));
    }

    private void StartGame()
    {
        // Switches to the difficulty row and points gamepad focus at normal mode. The east button
        // is bound to BackButton while this row is shown.
        firstSelected = normalModeButton.gameObject;
        mainButtons.SetActive(false);
        startGameButtons.SetActive(true);

        globalActions.OnGamepadEastButtonPressed += BackButton;
        if (InputManager.IsGamepad)
        {
            normalModeButton.Select();
        }
    }

    private void ShowOptions()
    {
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.ShowOptionsMenu);
    }

    private void LoadGame()
    {
        saveManager.Show(false, false);
    }

    private void Credits()
    {
        SceneController.Instance.FadeAndLoadScene(creditsSceneName);
    }

    private void QuitGame()
    {
        // Once the exit coroutine has started, further quit requests are ignored.
        if (exitingGame)
        {
            return;
        }

        MessagePopup.Instance.ShowConfirmationMessage(LocalizationManager.GetString("UI/QUITGAMEWARNING"), LocalizationManager.GetString("UI/CONFIRM"), LocalizationManager.GetString("UI/CANCEL"), ConfirmQuitGame);
    }

    private void NormalModeButton()
    {
        // Each mode button sets both flags, so a choice made earlier in this session cannot leak
        // into the next one.
        GameManager.IsStoryMode = false;
        GameManager.IsHardMode = false;
        saveManager.Show(true, true);
    }

    private void HardModeButton()
    {
        GameManager.IsStoryMode = false;
        GameManager.IsHardMode = true;
        saveManager.Show(true, true);
    }

    private void StoryModeButton()
    {
        GameManager.IsStoryMode = true;
        GameManager.IsHardMode = false;
        saveManager.Show(true, true);
    }

    private void BackButton()
    {
        // Restores the main row and its default focus, and unbinds the east-button shortcut that
        // StartGame added.
        firstSelected = startGameButton.gameObject;
        globalActions.OnGamepadEastButtonPressed -= BackButton;
        mainButtons.SetActive(true);
        startGameButtons.SetActive(false);
        if (InputManager.IsGamepad)
        {
            startGameButton.Select();
        }
    }

    private void ConfirmQuitGame()
    {
        StartCoroutine(QuitGameRoutine());
    }

    private IEnumerator QuitGameRoutine()
    {
        // The flag is set before the fade, so QuitGame stays blocked for the whole exit.
        exitingGame = true;

        // The screen is faded to full opacity (alpha 1) before Application.Quit is called.
        yield return ScreenFader.Instance.FadeToAlpha(1f, 0.15f);

        Application.Quit();
    }
}
