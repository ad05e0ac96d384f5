/*
 * Persistent singleton that holds the game's state stack and a few global session values. Other
 * code pushes and pops states by broadcasting AddGameState and RemoveGameState. The last entry in
 * the list is the active state, and each change is rebroadcast as GameStateChanged, which this
 * class also handles to switch UI input on or off. Play time accumulates every frame, and loading
 * a save or starting a new game resets parts of this state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class GameManager : Singleton<GameManager>
{
    [SerializeField]
    private List<GameState> states = new List<GameState>();
    [SerializeField]
    private string introSceneName;
    [SerializeField]
    private string currentLocation;
    [SerializeField]
    private string currentLocationNameKey;
    [SerializeField]
    private string currentNode;
    public static float playTime;

    public static bool IsHardMode = false;

    public static bool IsStoryMode = false;

    /// <summary>
    /// StartNewGame sets this flag and the next four to false.
    /// </summary>
    public static bool HasLockpick = true;

    public static bool CogniEnabled = true;

    public static bool SkillTutDone = true;

    public static bool CustoTutorialDone = true;

    public static bool LockpickTutorialDone = false;

    public static EventSystem EventSystem;

    public static string CurrentNode
    {
        get
        {
            return Singleton<GameManager>.Instance.currentNode;
        }
        set
        {
            Singleton<GameManager>.Instance.currentNode = value;
        }
    }

    public static string CurrentLocation
    {
        get
        {
            return Singleton<GameManager>.Instance.currentLocation;
        }
        set
        {
            Singleton<GameManager>.Instance.currentLocation = value;
        }
    }

    public static string CurrentLocationNameKey
    {
        get
        {
            return Singleton<GameManager>.Instance.currentLocationNameKey;
        }
        set
        {
            Singleton<GameManager>.Instance.currentLocationNameKey = value;
        }
    }

    /// <summary>
    /// Every static accessor goes through the singleton instance, so the instance must exist before
    /// any of them is used.
    /// </summary>
    public static List<GameState> States => Singleton<GameManager>.Instance.states;

    public static GameState ActiveGameState
    {
        get
        {
            if (States.Count > 0)
            {
                return States.Last();
            }
            return GameState.None;
        }
    }

    public override void InstanceAwake()
    {
        // A second copy destroys itself before registering anything, leaving the first instance in
        // place.
        if (Singleton<GameManager>.Instance != this)
        {
            Object.DestroyImmediate(base.gameObject);
            return;
        }
        GameManager.EventSystem = base.GetComponentInChildren<EventSystem>();
        Time.timeScale = 1f;
        // Static callbacks on other classes are cleared here, dropping whatever handlers they
        // held.
        SceneAnimation.OnAnimationStarted = null;
        SceneEnterAnimation.OnAnimationStarted = null;
        MapController.OnRevealNodesStart = null;
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillLoadGame, OnWillLoadGame);
        AbstractMessenger<SystemMessages>.AddHandler<float>(SystemMessages.ChangeGameSpeed, OnGameSpeedChanged);
        AbstractMessenger<SystemMessages>.AddHandler<GameState>(SystemMessages.AddGameState, AddState);
        AbstractMessenger<SystemMessages>.AddHandler<GameState>(SystemMessages.GameStateChanged, GameStateChanged);
        AbstractMessenger<SystemMessages>.AddHandler<GameState>(SystemMessages.RemoveGameState, RemoveState);
        Object.DontDestroyOnLoad(base.gameObject);
    }

    private void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler<float>(SystemMessages.ChangeGameSpeed, OnGameSpeedChanged);
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillLoadGame, OnWillLoadGame);
        AbstractMessenger<SystemMessages>.RemoveHandler<GameState>(SystemMessages.AddGameState, AddState);
        AbstractMessenger<SystemMessages>.RemoveHandler<GameState>(SystemMessages.GameStateChanged, GameStateChanged);
        AbstractMessenger<SystemMessages>.RemoveHandler<GameState>(SystemMessages.RemoveGameState, RemoveState);
    }

    private void Update()
    {
        // This adds scaled time, so play time stops while timeScale is 0 and runs twice as fast at
        // speed 2.
        GameManager.playTime += Time.deltaTime;
    }

    private void OnWillLoadGame()
    {
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.ChangeGameSpeed, 1f);
        // Every entry except SceneTransition is dropped, so the transition the load runs under
        // stays on the stack.
        states.RemoveAll((GameState s) => s != GameState.SceneTransition);
    }

    private void OnGameSpeedChanged(float speed)
    {
        Time.timeScale = speed;
    }

    private void AddState(GameState state)
    {
        // SceneTransition is never stacked twice, but the change is still broadcast. Any other
        // state is appended even if it is already present.
        if (states.Contains(GameState.SceneTransition) && state == GameState.SceneTransition)
        {
            AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.GameStateChanged, state);
            return;
        }
        states.Add(state);
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.GameStateChanged, state);
    }

    private void RemoveState(GameState state)
    {
        // Pause is removed from the end of the list; any other state loses its first occurrence.
        // Example: removing Pause from [Dialogue, Pause, Screen, Pause] leaves [Dialogue, Pause,
        // Screen] and broadcasts Screen.
        if (state == GameState.Pause)
        {
            int num = states.LastIndexOf(state);
            if (num >= 0)
            {
                states.RemoveAt(num);
            }
        }
        else
        {
            states.Remove(state);
        }
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.GameStateChanged, (states.Count == 0) ? GameState.None : states.Last());
    }

    /// <summary>
    /// States in which the player works with UI turn the event system and its input module back on.
    /// Cinematic, animation and transition states turn input off and clear the current selection.
    /// Any other state leaves input unchanged.
    /// </summary>
    private void GameStateChanged(GameState state)
    {
        switch (state)
        {
            default:
                return;
            case GameState.None:
            case GameState.MainMenu:
            case GameState.Screen:
            case GameState.Battle:
            case GameState.Dialogue:
            case GameState.Lockpick:
            case GameState.Puzzle:
            case GameState.Shop:
            case GameState.Pause:
                if (GameManager.EventSystem)
                {
                    GameManager.EventSystem.enabled = true;
                    BaseInputModule inputModule = GameManager.EventSystem.GetComponent<BaseInputModule>();
                    if (inputModule)
                    {
                        inputModule.enabled = true;
                    }
                    return;
                }
                break;
            case GameState.Cinematic:
            case GameState.Animation:
            case GameState.SceneTransition:
                if (GameManager.EventSystem.currentInputModule)
                {
                    GameManager.EventSystem.currentInputModule.enabled = false;
                }
                if (GameManager.EventSystem)
                {
                    GameManager.EventSystem.enabled = false;
                    GameManager.EventSystem.SetSelectedGameObject(null);
                }
                break;
        }
    }

    /// <summary>
    /// The flags are cleared before the NewGameStarted broadcast, so listeners already see the
    /// reset values when it arrives; the intro scene is loaded afterwards.
    /// </summary>
    public void StartNewGame()
    {
        playTime = 0;
        GameManager.HasLockpick = false;
        GameManager.CogniEnabled = false;
        GameManager.SkillTutDone = false;
        GameManager.CustoTutorialDone = false;
        GameManager.LockpickTutorialDone = false;
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.NewGameStarted);
        SceneController.Instance.FadeAndLoadScene(introSceneName);
    }
}
