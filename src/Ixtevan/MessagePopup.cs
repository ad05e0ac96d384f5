/*
 * Shows one modal popup screen with a message and either a single continue button or a
 * confirm/cancel pair. It plays a sound picked by the message type and calls back the caller's
 * action. Each Show call pushes the Popup game state and both close paths pop it, so opening and
 * closing should stay paired. OnConfirm and OnCancel are the shared state: Confirm drops OnCancel
 * and runs OnConfirm, while Close drops OnConfirm and runs OnCancel. The gamepad east button
 * reaches the cancel button only while a two-button confirmation is shown.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MessagePopup : ScreenBase
{
	/// <summary>
	/// Points at this component once AwakeInitialization has run.
	/// </summary>
	public static MessagePopup Instance;

	[LocalizationKey] public string continueKey;

	/// <summary>
	/// True from any Show call until Confirm or Close runs.
	/// </summary>
	public bool HasPopUpActive;
	public TextMeshProUGUI messageLabel;
	public TextMeshProUGUI confirmLabel;
	public TextMeshProUGUI cancelLabel;
	public Button confirmButton;
	public Button cancelButton;

	[SerializeField] private AudioClip popUpAudioClip;
	[SerializeField] private AudioClip errorAudioClip;
	[SerializeField] private AudioClip warningAudioClip;
	[SerializeField] private AudioClip partyHealedAudioClip;
	[SerializeField] private AudioClip saveSuccessfulAudioClip;
	[SerializeField] private AudioClip itemCraftedAudioClip;
	[SerializeField] private AudioClip scrollDecipheredAudioClip;
	[SerializeField] private AudioClip skillLearnedAudioClip;
	[SerializeField] private AudioClip joinedPartyAudioClip;
	[SerializeField] private AudioClip leftPartyAudioClip;
	[SerializeField] private AudioClip chaosAudioClip;

	private GlobalActionsListener globalActions;

	public System.Action OnConfirm;
	public System.Action OnCancel;


	/// <summary>
	/// The confirm button goes through Confirm and the cancel button through the overridden Close,
	/// so only the cancel path fires OnCancel.
	/// </summary>
	protected override void AwakeInitialization()
	{
		Instance = this;
		globalActions = GlobalActionsListener.Instance;


		confirmButton.onClick.AddListener(Confirm);
		cancelButton.onClick.AddListener(() => { Close(); });
	}


	private void ConfirmPerformed()
	{
		if (confirmButton.gameObject.activeSelf)
			confirmButton.onClick?.Invoke();
	}

	/// <summary>
	/// Pressed through the gamepad east button; it acts only when the cancel button is visible, so
	/// a one-button message ignores it.
	/// </summary>
	private void CancelPerformed()
	{
		if (cancelButton.gameObject.activeSelf)
			cancelButton.onClick?.Invoke();
	}

	private void Confirm()
	{
		HasPopUpActive = false;
		// Dropped so a stale cancel action cannot fire on a later Close.
		OnCancel = null;
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Popup);
		globalActions.OnGamepadEastButtonPressed -= CancelPerformed;

		// base.Close is used instead of the override, which would clear OnConfirm and run
		// OnCancel. The confirm action runs after the screen is closed; running it first would let
		// this close hide any popup it opens.
		base.Close();
		OnConfirm?.Invoke();
	}

	public override bool Close()
	{
		HasPopUpActive = false;
		// Cleared before closing so a cancelled popup never runs the confirm action.
		OnConfirm = null;

		var showing = base.Close();

		// OnCancel runs after the screen has closed and is then cleared, so it fires at most once.
		OnCancel?.Invoke();
		OnCancel = null;

		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Popup);
		globalActions.OnGamepadEastButtonPressed -= CancelPerformed;

		return showing;
	}

	/// <summary>
	/// One-button form: confirm is centred at x 0 and the east-button hook is removed, so only
	/// confirm dismisses it. OnConfirm is reset here, and the overload sets it afterwards.
	/// </summary>
	public void ShowMessage(string localizedMessage, PopUpMessageType messageType = PopUpMessageType.Default)
	{
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Popup);

		PlaySound(messageType);

		HasPopUpActive = true;
		OnConfirm = null;
		messageLabel.text = localizedMessage;
		confirmLabel.text = DCString.ContinueKey.Localized();
		confirmButton.targetGraphic.rectTransform.anchoredPosition3D = new Vector3(0f, -15f, 0f);

		cancelButton.gameObject.SetActive(false);

		globalActions.OnGamepadEastButtonPressed -= CancelPerformed;

		Show();
	}

	public void ShowMessage(string localizedMessage, System.Action OnConfirm,
		PopUpMessageType messageType = PopUpMessageType.Default)
	{
		ShowMessage(localizedMessage, messageType);
		this.OnConfirm = OnConfirm;
	}

	public void ShowConfirmationMessage(string message, string confirmText, string cancelText,
		System.Action OnConfirm, PopUpMessageType messageType = PopUpMessageType.Default)
	{
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Popup);

		PlaySound(messageType);

		HasPopUpActive = true;
		messageLabel.text = message;
		confirmLabel.text = confirmText;
		cancelLabel.text = cancelText;
		// Confirm is shifted to x -160 to make room for the cancel button, which is now visible.
		confirmButton.targetGraphic.rectTransform.anchoredPosition3D = new Vector3(-160, -15, 0);
		this.OnConfirm = OnConfirm;

		cancelButton.gameObject.SetActive(true);

		// Both Confirm and Close remove this hook again.
		globalActions.OnGamepadEastButtonPressed += CancelPerformed;

		Show();
	}

	public void ShowConfirmationMessage(string message, string confirmText, string cancelText,
		System.Action Confirm, System.Action Cancel, PopUpMessageType messageType = PopUpMessageType.Default)
	{
		ShowConfirmationMessage(message, confirmText, cancelText, Confirm, messageType);
		// Set after the call because the inner overload leaves OnCancel untouched.
		OnCancel = Cancel;
	}

	/// <summary>
	/// Maps each message type to its clip. ChaosMessage, and any type not listed, plays no sound.
	/// </summary>
	private void PlaySound(PopUpMessageType messageType)
	{
		switch (messageType)
		{
			case PopUpMessageType.Default:
				AudioManager.PlayClip(popUpAudioClip);
				break;
			case PopUpMessageType.Error:
				AudioManager.PlayClip(errorAudioClip);
				break;
			case PopUpMessageType.Warning:
				AudioManager.PlayClip(warningAudioClip);
				break;
			case PopUpMessageType.PartyHealed:
				AudioManager.PlayClip(partyHealedAudioClip);
				break;
			case PopUpMessageType.SaveSuccessful:
				AudioManager.PlayClip(saveSuccessfulAudioClip);
				break;
			case PopUpMessageType.ItemCrafted:
				AudioManager.PlayClip(itemCraftedAudioClip);
				break;
			case PopUpMessageType.ScrollDeciphered:
				AudioManager.PlayClip(scrollDecipheredAudioClip);
				break;
			case PopUpMessageType.UnitJoinedParty:
				AudioManager.PlayClip(joinedPartyAudioClip);
				break;
			case PopUpMessageType.UnitLeftParty:
				AudioManager.PlayClip(leftPartyAudioClip);
				break;
			case PopUpMessageType.SkillLearned:
				AudioManager.PlayClip(skillLearnedAudioClip);
				break;
			case PopUpMessageType.Chaos:
				AudioManager.PlayClip(chaosAudioClip);
				break;
			case PopUpMessageType.ChaosMessage:
				break;
		}
	}
}
