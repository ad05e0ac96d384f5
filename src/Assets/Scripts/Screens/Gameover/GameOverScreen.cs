/*
 * Shows the game-over menu and sends its three buttons to one of three paths: restart the battle,
 * open the save manager, or fade to the scene set in sceneName. Show adds the Unpausable game
 * state before opening and then starts the game-over music clip. LoadLastSave and QuitToMenu each
 * remove that state before leaving, so it stays balanced with Show. LoadGame does not close this
 * screen, so the state stays in place while the save manager is open.
 */
using InControl;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameOverScreen : SelectablesScreen<Selectable>
{
    public static GameOverScreen Instance;

    [SerializeField] private Button loadLastSaveButton;
    [SerializeField] private Button loadGameButton;
    [SerializeField] private Button quitToMenuButton;

    [SerializeField] private AudioClip gameOverClip;

    /// <summary>
    /// Used only in the editor: OnValidate copies this object's name into sceneName, and QuitToMenu
    /// loads that string at runtime.
    /// </summary>
    [SerializeField] private Object sceneObject;
    [SerializeField] private string sceneName;

    protected override void AwakeInitialization()
    {
        base.AwakeInitialization();
        Instance = this;

        loadLastSaveButton.onClick.AddListener(LoadLastSave);
        loadGameButton.onClick.AddListener(LoadGame);
        quitToMenuButton.onClick.AddListener(QuitToMenu);
    }

    public override void Show()
    {
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Unpausable);
        base.Show();
        AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.PlayMusic, gameOverClip, false);
    }

    private void LoadLastSave()
    {
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Unpausable);
        // The screen closes before the restart is broadcast, so the battle restarts with this menu
        // already dismissed.
        Close();
        AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.RestartBattle);
    }

    private void LoadGame()
    {
        SaveManager.Instance.Show(false, false);
    }

    private void QuitToMenu()
    {
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Unpausable);
        // Close is handed to FadeAndLoadScene as a callback instead of being called now, so the
        // menu is not closed before the fade and load begin.
        SceneController.Instance.FadeAndLoadScene(sceneName, () => { Close(); });
    }

    private void OnValidate()
    {
        // Unity's implicit bool check skips the copy when the reference is unassigned or
        // destroyed, which leaves the last sceneName in place.
        if (sceneObject)
        {
            sceneName = sceneObject.name;
        }
    }
}
