/*
 * Keeps the stack of open screens, with the last list entry as the top, and gives that top focus.
 * ScreenShown adds a screen or moves it to the top, and ScreenClosed removes it. AddGameState or
 * RemoveGameState for Screen is broadcast only when a screen joins or leaves the list, not when it
 * is moved. The gamepad east button closes the top screen if it allows input closing. A scene
 * change empties the list without closing or deselecting the screens.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class ScreensManager : MonoBehaviour
{
    /// <summary>
    /// Creates a persistent manager on first use when none exists, and Awake also sets m_Instance.
    /// </summary>
    public static ScreensManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new GameObject("ScreensManager", typeof(ScreensManager)).GetComponent<ScreensManager>();
                DontDestroyOnLoad(m_Instance);
            }
            return m_Instance;
        }
    }
    public static ScreenBase SelectedScreen
    {
        get { return Instance.selectedScreen; }
        set { Instance.selectedScreen = value; }
    }
    public static ScreensManager m_Instance;

    [SerializeField]
    private List<ScreenBase> screens = new List<ScreenBase>();
    [SerializeField]
    private ScreenBase selectedScreen;

    private void Awake()
    {
        m_Instance = this;
    }

    private void Start()
    {
        Singleton<GlobalActionsListener>.Instance.OnGamepadEastButtonPressed += CloseTopScreenLocal;
    }

    private void OnEnable()
    {
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillChangeScene, ClearScreens);
    }

    private void OnDisable()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillChangeScene, ClearScreens);
    }

    private void OnDestroy()
    {
        Singleton<GlobalActionsListener>.Instance.OnGamepadEastButtonPressed -= CloseTopScreenLocal;
    }

    /// <summary>
    /// No RemoveGameState broadcasts or Deselect calls happen here.
    /// </summary>
    private static void ClearScreens()
    {
        SelectedScreen = null;
        Instance.screens.Clear();
    }

    private void CloseTopScreenLocal()
    {
        CloseTopScreen();
    }

    public static void ScreenShown(ScreenBase screen)
    {
        if (!Instance.screens.Contains(screen))
        {
            Instance.screens.Add(screen);
            AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Screen);
        }
        else if (Instance.screens.Last() != screen)
        {
            Instance.screens.Remove(screen);
            Instance.screens.Add(screen);
        }

        SelectTopScreen();
    }

    public static void ScreenClosed(ScreenBase screen)
    {
        if (Instance.screens.Remove(screen))  
            AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Screen);
        // Focus moves only when the closed screen held it, so closing a screen below the top
        // leaves focus alone.
        if (screen == SelectedScreen)
        {
            SelectTopScreen();
        }
    }

    public static void MakeTopScreen(ScreenBase screen)
    {
        if (Instance.screens.Remove(screen))
        {
            Instance.screens.Add(screen);
        }
    }

    public static void SelectTopScreen()
    {
        var newSelected = Instance.screens.Last();

        // The old screen is deselected only when focus actually moves. Re-showing the top screen
        // just calls Select again.
        if (SelectedScreen && SelectedScreen != newSelected)
        {
            SelectedScreen.Deselect();
        }

        SelectedScreen = newSelected;

        if (SelectedScreen)
        {
            SelectedScreen.Select();
        }
    }

    public static bool CloseTopScreen()
    {
        if (GameManager.ActiveGameState == GameState.Pause)
            return false;

        var topScreen = Instance.screens.Last();

        if (topScreen && topScreen.CanBeInputClosed)
        {
            // ScreenBase.Close already reports through ScreenClosed. The following SelectTopScreen
            // still selects the new top when the closed screen did not hold focus.
            topScreen.Close();
            SelectTopScreen();
            return true;
        }
        else
        {
            return false;
        }
    }
}
