/*
 * Persistent singleton that owns the global action set and turns it into events. InstanceAwake
 * creates the set, adds keyboard and gamepad bindings, picks Action1 or Action2 for confirm and
 * cancel according to the platform swap, and keeps the object across scene loads. Start disables
 * duplicate instances and caches the input manager. Update hands the south and east actions to the
 * InControl input module as submit and cancel once that module exists. It then raises pause, skip,
 * face-button, d-pad and bumper events on press or release, and stick values every frame. The
 * stick values are also exposed as properties for polling.
 */
using System;
using InControl;
using UnityEngine;
using pan;

public class GlobalActionsListener : Singleton<GlobalActionsListener>
{
	private GlobalActionsSet actionSet;
	public Action OnPause;
	public Action OnGamepadWestButtonPressed;
	public Action OnGamepadEastButtonPressed;
	public Action OnGamepadEastButtonReleased;
	public Action OnGamepadNorthButtonPressed;
	public Action OnGamepadSouthButtonPressed;
	public Action OnGamepadSouthButtonReleased;
	public Action OnEnlargeText;
	public Action OnSkipDialogue;
	public Action OnSkipActionPressed;
	public Action OnSkipActionReleased;
	public Action OnDPadWestButtonPressed;
	public Action OnDPadEastButtonPressed;
	public Action OnDPadNorthButtonPressed;
	public Action OnDPadSouthButtonPressed;
	public Action<float> OnLeftStickVerticalAction;
	public Action<float> OnLeftStickHorizontalAction;
	public Action<float> OnRightStickVerticalAction;
	public Action<float> OnRightStickHorizontalAction;
	public Action<Vector2> OnLeftStickAction;
	public Action<Vector2> OnRightStickAction;
	public Action<float> OnShoulderBumperAction;
	/// <summary>
	/// Set in Start and used by Update; Unity runs Start before the first Update, so it is
	/// available by then.
	/// </summary>
	private InputManager inputManager;
	/// <summary>
	/// Becomes true once the input module has its submit and cancel actions, so the assignment in
	/// Update happens only once.
	/// </summary>
	private bool menuSetup;
	/// <summary>
	/// These properties read the current action values on each access, for callers that poll
	/// instead of subscribing.
	/// </summary>
	public float LeftStickVertical => actionSet.leftStickVertical.Value;
	public float LeftStickHorizontal => actionSet.leftStickHorizontal.Value;
	public float RightStickVertical => actionSet.rightStickVertical.Value;
	public float RightStickHorizontal => actionSet.rightStickHorizontal.Value;
	public Vector2 LeftStickValue => actionSet.leftStickAction.Value;
	public Vector2 RightStickValue => actionSet.rightStickAction.Value;

	public override void InstanceAwake()
	{
		actionSet = new GlobalActionsSet();
		actionSet.pauseNOT.AddDefaultBinding(Key.Escape);
		actionSet.pauseNOT.AddDefaultBinding(InputControlType.System);
		actionSet.pauseNOT.AddDefaultBinding(InputControlType.Share);
		actionSet.pauseNOT.AddDefaultBinding(InputControlType.Home);
		actionSet.pauseNOT.AddDefaultBinding(InputControlType.Power);
		actionSet.pauseNOT.AddDefaultBinding(InputControlType.Capture);
		actionSet.pauseNOT.AddDefaultBinding(InputControlType.View);
		actionSet.pauseNOT.AddDefaultBinding(InputControlType.Minus);
		actionSet.pauseNOT.AddDefaultBinding(InputControlType.Select);
		actionSet.pauseNOT.AddDefaultBinding(InputControlType.Back);
		actionSet.enlargeText.AddDefaultBinding(Key.F1);
		// View, Minus, Select and Back are also bound to pauseNOT, so one press of those buttons
		// updates both actions.
		actionSet.enlargeText.AddDefaultBinding(InputControlType.View);
		actionSet.enlargeText.AddDefaultBinding(InputControlType.Minus);
		actionSet.enlargeText.AddDefaultBinding(InputControlType.Select);
		actionSet.enlargeText.AddDefaultBinding(InputControlType.TouchPadButton);
		actionSet.enlargeText.AddDefaultBinding(InputControlType.Back);
		// Backspace is bound to both skipDialogue and skipAction, so it raises OnSkipDialogue and
		// OnSkipActionPressed in the same frame.
		actionSet.skipDialogue.AddDefaultBinding(Key.Backspace);
		actionSet.skipDialogue.AddDefaultBinding(Key.Tab);
		// Action4 is also the north face button, so that press raises both the skip-dialogue and
		// the north-button events.
		actionSet.skipDialogue.AddDefaultBinding(InputControlType.Action4);
		actionSet.skipAction.AddDefaultBinding(Key.Backspace);
		actionSet.skipAction.AddDefaultBinding(Key.Space);
		// skipAction takes the same gamepad button as gamepadEastButton below: Action2 normally
		// and Action1 when confirm and cancel are swapped.
		if (!pan.PlatformManager.IsButtonsConfirmAndCancelSwapped())
		{
			actionSet.skipAction.AddDefaultBinding(InputControlType.Action2);
		}
		else
		{
			actionSet.skipAction.AddDefaultBinding(InputControlType.Action1);
		}
		actionSet.dpadWestButton.AddDefaultBinding(InputControlType.DPadLeft);
		actionSet.dpadEastButton.AddDefaultBinding(InputControlType.DPadRight);
		actionSet.dpadSouthButton.AddDefaultBinding(InputControlType.DPadDown);
		actionSet.dpadNorthButton.AddDefaultBinding(InputControlType.DPadUp);
		actionSet.gamepadNorthButton.AddDefaultBinding(InputControlType.Action4);
		actionSet.gamepadWestButton.AddDefaultBinding(InputControlType.Action3);
		// South is the confirm button: WasConfirmPressed and the input module's SubmitAction both
		// read it. Swapping exchanges Action1 and Action2 between south and east.
		if (!pan.PlatformManager.IsButtonsConfirmAndCancelSwapped())
		{
			actionSet.gamepadEastButton.AddDefaultBinding(InputControlType.Action2);
			actionSet.gamepadSouthButton.AddDefaultBinding(InputControlType.Action1);
		}
		else
		{
			actionSet.gamepadEastButton.AddDefaultBinding(InputControlType.Action1);
			actionSet.gamepadSouthButton.AddDefaultBinding(InputControlType.Action2);
		}
		actionSet.leftBumper.AddDefaultBinding(InputControlType.LeftBumper);
		actionSet.rightBumper.AddDefaultBinding(InputControlType.RightBumper);
		actionSet.leftStickVertical.AddDefaultBinding(InputControlType.LeftStickY);
		actionSet.leftStickHorizontal.AddDefaultBinding(InputControlType.LeftStickX);
		actionSet.rightStickVertical.AddDefaultBinding(InputControlType.RightStickY);
		actionSet.rightStickHorizontal.AddDefaultBinding(InputControlType.RightStickX);
		actionSet.leftStickXLeft.AddDefaultBinding(InputControlType.LeftStickLeft);
		actionSet.leftStickXRight.AddDefaultBinding(InputControlType.LeftStickRight);
		actionSet.leftStickYUp.AddDefaultBinding(InputControlType.LeftStickUp);
		actionSet.leftStickYDown.AddDefaultBinding(InputControlType.LeftStickDown);
		actionSet.rightStickXLeft.AddDefaultBinding(InputControlType.RightStickLeft);
		actionSet.rightStickXRight.AddDefaultBinding(InputControlType.RightStickRight);
		actionSet.rightStickYUp.AddDefaultBinding(InputControlType.RightStickUp);
		actionSet.rightStickYDown.AddDefaultBinding(InputControlType.RightStickDown);
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	private void Start()
	{
		// A duplicate disables itself and never caches inputManager; its Update would also return
		// early because of the instance check.
		if (Singleton<GlobalActionsListener>.Instance != this)
		{
			enabled = false;
		}
		else
		{
			inputManager = InputManager.Instance;
		}
	}

	/// <summary>
	/// Static shortcut that reads the singleton's south button, which already accounts for the
	/// confirm/cancel swap.
	/// </summary>
	public static bool WasConfirmPressed()
	{
		return Singleton<GlobalActionsListener>.Instance.actionSet.gamepadSouthButton.WasPressed;
	}

	/// <summary>
	/// Reads from the singleton instance, not from this object, so it gives the same answer on
	/// whichever instance it is called.
	/// </summary>
	internal bool ChangeUserPressed()
	{
		return Singleton<GlobalActionsListener>.Instance.actionSet.gamepadNorthButton.WasPressed;
	}

	private void Update()
	{
		// Without an active InControl device there is nothing to read, so the whole frame is
		// skipped.
		if (Singleton<GlobalActionsListener>.Instance != this || InControl.InputManager.ActiveDevice == null)
		{
			return;
		}
		// The input module may not exist on early frames, so this is retried every frame until it
		// is found and the flag is set.
		if (!menuSetup && inputManager.GetIncontrolInputModule() != null)
		{
			inputManager.GetIncontrolInputModule().SubmitAction = Singleton<GlobalActionsListener>.Instance.actionSet.gamepadSouthButton;
			inputManager.GetIncontrolInputModule().CancelAction = Singleton<GlobalActionsListener>.Instance.actionSet.gamepadEastButton;
			menuSetup = true;
		}
		// pauseNOT raises OnPause only when the current input mode is not gamepad.
		if (!InputManager.IsGamepad && actionSet.pauseNOT.WasPressed)
		{
			OnPause?.Invoke();
		}
		// The device Menu or Command button raises OnPause in any mode, but not on a frame where
		// pauseNOT also registered; in keyboard mode this keeps one press from pausing twice.
		if (InControl.InputManager.ActiveDevice.MenuWasPressed || InControl.InputManager.ActiveDevice.CommandWasPressed)
		{
			if (!actionSet.pauseNOT.WasPressed)
			{
				OnPause?.Invoke();
			}
		}
		if (actionSet.skipDialogue.WasPressed)
		{
			OnSkipDialogue?.Invoke();
		}
		if (actionSet.enlargeText.WasPressed)
		{
			OnEnlargeText?.Invoke();
		}
		if (actionSet.skipAction.WasPressed)
		{
			OnSkipActionPressed?.Invoke();
		}
		if (actionSet.skipAction.WasReleased)
		{
			OnSkipActionReleased?.Invoke();
		}
		if (actionSet.gamepadWestButton.WasPressed)
		{
			OnGamepadWestButtonPressed?.Invoke();
		}
		if (actionSet.gamepadEastButton.WasPressed)
		{
			OnGamepadEastButtonPressed?.Invoke();
		}
		if (actionSet.gamepadEastButton.WasReleased)
		{
			OnGamepadEastButtonReleased?.Invoke();
		}
		if (actionSet.gamepadNorthButton.WasPressed)
		{
			OnGamepadNorthButtonPressed?.Invoke();
		}
		if (actionSet.gamepadSouthButton.WasPressed)
		{
			OnGamepadSouthButtonPressed?.Invoke();
		}
		if (actionSet.gamepadSouthButton.WasReleased)
		{
			OnGamepadSouthButtonReleased?.Invoke();
		}
		if (actionSet.dpadWestButton.WasPressed)
		{
			OnDPadWestButtonPressed?.Invoke();
		}
		if (actionSet.dpadEastButton.WasPressed)
		{
			OnDPadEastButtonPressed?.Invoke();
		}
		if (actionSet.dpadNorthButton.WasPressed)
		{
			OnDPadNorthButtonPressed?.Invoke();
		}
		if (actionSet.dpadSouthButton.WasPressed)
		{
			OnDPadSouthButtonPressed?.Invoke();
		}
		// Fires on the initial press and again on each InControl auto-repeat while a bumper is
		// held. The value is negative for the left bumper and positive for the right.
		if (actionSet.bumperAction.WasPressed || actionSet.bumperAction.WasRepeated)
		{
			OnShoulderBumperAction?.Invoke(actionSet.bumperAction.Value);
		}
		// The stick callbacks fire every frame, including zero values, so subscribers also see the
		// stick return to rest.
		OnLeftStickVerticalAction?.Invoke(actionSet.leftStickVertical.Value);
		OnLeftStickHorizontalAction?.Invoke(actionSet.leftStickHorizontal.Value);
		OnRightStickVerticalAction?.Invoke(actionSet.rightStickVertical.Value);
		OnRightStickHorizontalAction?.Invoke(actionSet.rightStickHorizontal.Value);
		OnLeftStickAction?.Invoke(actionSet.leftStickAction.Value);
		OnRightStickAction?.Invoke(actionSet.rightStickAction.Value);
	}

	private void OnDestroy()
	{
		// actionSet is assigned only in InstanceAwake, so it may be null if this object is
		// destroyed before that has run.
		if (actionSet != null)
		{
			actionSet.Destroy();
		}
	}
}
