/*
 * Runs the in-game pause menu. It stops game time and music when it opens, and restores them when
 * it closes. The same pause input both opens and closes the menu, because the handler on
 * globalActions.OnPause is swapped: PausePerformed is attached while the menu is closed, and
 * UnpausePerformed while it is selected. Show records the current time scale and broadcasts speed
 * 0 plus the Pause state, and Close broadcasts the reverse. Battle messages show or hide the retry
 * button and enable or disable it. Game state changes decide whether Save can be used.
 */
using System;
using System.Collections.Generic;
using InControl;
using UnityEngine;
using UnityEngine.UI;

public class PauseMenu : SelectablesScreen<Selectable>
{
	public static PauseMenu Instance;

	[SerializeField]
	private string sceneName = string.Empty;

	[SerializeField]
	private Button resumeButton;

	[SerializeField]
	private Button retryButton;

	[SerializeField]
	private Button saveButton;

	[SerializeField]
	private Button loadButton;

	[SerializeField]
	private Button optionsButton;

	[SerializeField]
	private Button quitButton;

	[SerializeField]
	private AudioClip openClip;

	[SerializeField]
	private AudioClip closeClip;

	[SerializeField]
	private GlobalActionsListener globalActions;

	/// <summary>
	/// If any of these states is active in GameManager.States, PausePerformed ignores the pause
	/// input.
	/// </summary>
	private readonly List<GameState> unpausableStates = new List<GameState>
	{
		GameState.Popup,
		GameState.MainMenu,
		GameState.Options,
		GameState.SceneTransition,
		GameState.Unpausable
	};

	/// <summary>
	/// Show captures the time scale here and Close restores it, so a game running at 1.5 resumes at
	/// 1.5 rather than at 1.
	/// </summary>
	private float oldTimeScale = 1f;

	protected override void AwakeInitialization()
	{
		Instance = this;
		// This replaces any reference assigned in the inspector with the singleton listener.
		globalActions = Singleton<GlobalActionsListener>.Instance;
		resumeButton.onClick.AddListener(delegate
		{
			Close();
		});
		retryButton.onClick.AddListener(RetryButton);
		saveButton.onClick.AddListener(SaveButton);
		loadButton.onClick.AddListener(LoadButton);
		optionsButton.onClick.AddListener(OptionsButton);
		quitButton.onClick.AddListener(QuitButton);
		base.transform.localPosition = Vector3.zero;
		// Removing the handler before adding it keeps exactly one subscription, even if
		// initialization runs more than once, because removing an absent delegate does nothing.
		globalActions.OnPause -= PausePerformed;
		globalActions.OnPause += PausePerformed;
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.ShowPauseMenu, Show);
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillChangeScene, RemoveRetryBattleButton);
		AbstractMessenger<SystemMessages>.AddHandler<GameState>(SystemMessages.GameStateChanged, OnGameStateChanged);
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.BattleTutorialStarted, BattleTutorialStarted);
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.BattleTutorialEnded, BattleTutorialEnded);
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleStarted, AddRetryBattleButton);
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleEnded, RemoveRetryBattleButton);
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerControlEnabled, EnableRetryButton);
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerControlDisabled, DisableRetryButton);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		globalActions.OnPause -= PausePerformed;
		globalActions.OnPause -= UnpausePerformed;
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.BattleTutorialStarted, BattleTutorialStarted);
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.BattleTutorialEnded, BattleTutorialEnded);
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.ShowPauseMenu, Show);
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillChangeScene, RemoveRetryBattleButton);
		AbstractMessenger<SystemMessages>.RemoveHandler<GameState>(SystemMessages.GameStateChanged, OnGameStateChanged);
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleStarted, AddRetryBattleButton);
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleEnded, RemoveRetryBattleButton);
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerControlEnabled, EnableRetryButton);
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerControlDisabled, DisableRetryButton);
	}

	/// <summary>
	/// During a battle tutorial, a battle starting or control being enabled no longer shows or
	/// enables the retry button. BattleEnded and PlayerControlDisabled still hide and disable it.
	/// </summary>
	private void BattleTutorialStarted()
	{
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleStarted, AddRetryBattleButton);
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerControlEnabled, EnableRetryButton);
	}

	private void BattleTutorialEnded()
	{
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleStarted, AddRetryBattleButton);
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerControlEnabled, EnableRetryButton);
	}

	private void PausePerformed()
	{
		if (GameManager.States.ContainsAnyOf(unpausableStates))
		{
			return;
		}
		// If another screen is selected and can be closed by input, that screen gets the pause
		// press and the menu does not open on top of it.
		if (ScreensManager.SelectedScreen)
		{
			if (ScreensManager.SelectedScreen.CanBeInputClosed)
			{
				return;
			}
		}
		Show();
	}

	private void UnpausePerformed()
	{
		if (selected)
		{
			Close();
		}
	}

	/// <summary>
	/// Entering Exploration enables Save. Any other state disables it, except while Pause is
	/// active, when Save keeps its current setting.
	/// </summary>
	private void OnGameStateChanged(GameState state)
	{
		if (state == GameState.Exploration)
		{
			AllowSave();
		}
		else if (!GameManager.States.Contains(GameState.Pause))
		{
			DisableSave();
		}
	}

	public override void Show()
	{
		// The time scale is captured before speed 0 is broadcast, so the value saved is the one
		// the game was running at.
		oldTimeScale = Time.timeScale;
		// While the menu is open, the pause input must not reopen it. Select attaches
		// UnpausePerformed in its place.
		globalActions.OnPause -= PausePerformed;
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.ChangeGameSpeed, 0f);
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Pause);
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.PauseGame);
		AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.PauseMusic);
		AudioManager.PlayClip(openClip);
		base.Show();
	}

	public override bool Close()
	{
		// If the menu opened while time was already stopped, restoring 0 would leave the game
		// frozen after resume, so 1 is used instead.
		if (oldTimeScale == 0f)
		{
			oldTimeScale = 1f;
		}
		// Removing and then adding re-arms the pause input with a single subscription, ready to
		// open the menu again.
		globalActions.OnPause -= PausePerformed;
		globalActions.OnPause += PausePerformed;
		AudioManager.PlayClip(closeClip);
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.ChangeGameSpeed, oldTimeScale);
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Pause);
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.ResumeGame);
		AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.ResumeMusic);
		return base.Close();
	}

	public override void Select()
	{
		base.Select();
		// Removing before adding prevents a second UnpausePerformed subscription when Select is
		// called repeatedly.
		globalActions.OnPause -= UnpausePerformed;
		globalActions.OnPause += UnpausePerformed;
	}

	public override void Deselect()
	{
		base.Deselect();
		globalActions.OnPause -= UnpausePerformed;
	}

	private void AddRetryBattleButton()
	{
		// The button is reactivated and the list refilled only when the retry button is not
		// already in the list, so repeated BattleStarted messages do nothing extra.
		if (!selectables.Contains(retryButton))
		{
			retryButton.gameObject.SetActive(value: true);
			// This overload skips inactive children, so the button has to be activated before the
			// selectables list is refilled.
			GetComponentsInChildren(selectables);
		}
	}

	private void RemoveRetryBattleButton()
	{
		selected = false;
		retryButton.gameObject.SetActive(value: false);
		// The list is refilled after deactivation so that the hidden retry button drops out of the
		// selectables.
		GetComponentsInChildren(selectables);
	}

	private void EnableRetryButton()
	{
		retryButton.interactable = true;
	}

	private void DisableRetryButton()
	{
		retryButton.interactable = false;
	}

	public void AllowSave()
	{
		saveButton.interactable = true;
	}

	public void DisableSave()
	{
		saveButton.interactable = false;
	}

	/// <summary>
	/// Loading a game leaves only PausePerformed subscribed. It closes through base.Close,
	/// bypassing this class's Close, so no close clip, speed change or state removal is broadcast.
	/// Only the music is resumed.
	/// </summary>
	protected override void OnWillLoadGame()
	{
		globalActions.OnPause -= PausePerformed;
		globalActions.OnPause -= UnpausePerformed;
		globalActions.OnPause += PausePerformed;
		selected = false;
		base.Close();
		AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.ResumeMusic);
		base.OnWillLoadGame();
	}

	private void RetryButton()
	{
		// The menu closes and RestartBattle is broadcast only after the player confirms.
		MessagePopup.Instance.ShowConfirmationMessage("UI/RETRYBATTLEWARNING".Localized(), DCString.ConfirmKey.Localized(), DCString.CancelKey.Localized(), delegate
		{
			Close();
			AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.RestartBattle);
		});
	}

	private void SaveButton()
	{
		// This guard keeps a non-interactable Save button from opening the save screen if the
		// click reaches this handler anyway.
		if (saveButton.interactable)
		{
			SaveManager.Instance.Show(saving: true);
		}
	}

	private void LoadButton()
	{
		SaveManager.Instance.Show(saving: false);
	}

	private void OptionsButton()
	{
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.ShowOptionsMenu);
	}

	private void QuitButton()
	{
		MessagePopup.Instance.ShowConfirmationMessage(LocalizationManager.GetString("UI/QUITTOMENUWARNING"), LocalizationManager.GetString("UI/CONFIRM"), LocalizationManager.GetString("UI/CANCEL"), QuitToMenu);
	}

	private void QuitToMenu()
	{
		// Show set the game speed to 0, so it is set back to 1 before the scene named by sceneName
		// is loaded.
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.ChangeGameSpeed, 1f);
		SceneController.Instance.FadeAndLoadScene(sceneName);
	}
}
