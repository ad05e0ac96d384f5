/*
 * Turns the camera action set into per-frame callbacks for camera code. Awake creates the set and
 * binds the right stick, the right stick button and F3, the mouse axes, the middle button and the
 * scroll wheel. While the component is enabled, Update reads the combined controls and passes
 * their values to whichever delegates are subscribed. EnableAllActions and DisableAllActions
 * switch every action together with the component's own enabled flag. ActionSet and
 * IsDragButtonHeld depend on the set that exists between Awake and OnDestroy.
 */
using System;
using InControl;
using UnityEngine;

public class CameraActionsListener : MonoBehaviour
{
	public Action OnGamepadZoom;
	public Action<float> OnMouseZoom;
	public Action<Vector2> OnMouseMove;
	public Action<Vector2> OnGamepadMove;
	private CameraActionSet actionSet;
	public CameraActionSet ActionSet => actionSet;
	/// <summary>
	/// Polled rather than raised as an event: callers check it while handling mouse movement to
	/// know whether the middle button is held.
	/// </summary>
	public bool IsDragButtonHeld => actionSet.dragButtonHeld.IsPressed;

	private void Awake()
	{
		actionSet = new CameraActionSet();
		actionSet.rightStickLeft.AddDefaultBinding(InputControlType.RightStickLeft);
		actionSet.rightStickRight.AddDefaultBinding(InputControlType.RightStickRight);
		actionSet.rightStickUp.AddDefaultBinding(InputControlType.RightStickUp);
		actionSet.rightStickDown.AddDefaultBinding(InputControlType.RightStickDown);
		// Zoom on the gamepad is a discrete press rather than an axis, so Update raises it only on
		// the frame WasPressed is true.
		actionSet.gamepadZoom.AddDefaultBinding(InputControlType.RightStickButton);
		actionSet.gamepadZoom.AddDefaultBinding(Key.F3);
		actionSet.mouseLeft.AddDefaultBinding(Mouse.NegativeX);
		actionSet.mouseRight.AddDefaultBinding(Mouse.PositiveX);
		actionSet.mouseUp.AddDefaultBinding(Mouse.PositiveY);
		actionSet.mouseDown.AddDefaultBinding(Mouse.NegativeY);
		actionSet.dragButtonHeld.AddDefaultBinding(Mouse.MiddleButton);
		actionSet.zoomIn.AddDefaultBinding(Mouse.PositiveScrollWheel);
		actionSet.zoomOut.AddDefaultBinding(Mouse.NegativeScrollWheel);
	}

	private void Update()
	{
		if (actionSet.gamepadZoom.WasPressed)
		{
			OnGamepadZoom?.Invoke();
		}
		// The move callback fires on every frame this check passes, including frames where the
		// stick is idle and the value is (0,0).
		if (actionSet.gamepadMove.Left.Enabled)
		{
			OnGamepadMove?.Invoke(actionSet.gamepadMove.Value);
		}
		// Zoom is positive when scrolling in, negative when scrolling out and zero otherwise, and
		// it is sent every frame the check passes.
		if (actionSet.zoom.Enabled)
		{
			OnMouseZoom?.Invoke(actionSet.zoom.Value);
		}
		if (actionSet.mouseMove.Left.Enabled)
		{
			OnMouseMove?.Invoke(actionSet.mouseMove.Value);
		}
	}

	public void EnableComponent()
	{
		enabled = true;
	}

	public void DisableComponent()
	{
		enabled = false;
	}

	/// <summary>
	/// Setting the component's enabled flag is what lets Update run again, so the actions and the
	/// callbacks resume together.
	/// </summary>
	public void EnableAllActions()
	{
		actionSet.rightStickLeft.Enabled = true;
		actionSet.rightStickRight.Enabled = true;
		actionSet.rightStickUp.Enabled = true;
		actionSet.rightStickDown.Enabled = true;
		actionSet.gamepadZoom.Enabled = true;
		actionSet.mouseLeft.Enabled = true;
		actionSet.mouseRight.Enabled = true;
		actionSet.mouseUp.Enabled = true;
		actionSet.mouseDown.Enabled = true;
		actionSet.zoomIn.Enabled = true;
		actionSet.zoomOut.Enabled = true;
		actionSet.dragButtonHeld.Enabled = true;
		EnableComponent();
	}

	/// <summary>
	/// Disabling the component also stops Update, so no callbacks fire until EnableAllActions or
	/// EnableComponent is called.
	/// </summary>
	public void DisableAllActions()
	{
		actionSet.rightStickLeft.Enabled = false;
		actionSet.rightStickRight.Enabled = false;
		actionSet.rightStickUp.Enabled = false;
		actionSet.rightStickDown.Enabled = false;
		actionSet.gamepadZoom.Enabled = false;
		actionSet.mouseLeft.Enabled = false;
		actionSet.mouseRight.Enabled = false;
		actionSet.mouseUp.Enabled = false;
		actionSet.mouseDown.Enabled = false;
		actionSet.zoomIn.Enabled = false;
		actionSet.zoomOut.Enabled = false;
		actionSet.dragButtonHeld.Enabled = false;
		DisableComponent();
	}

	private void OnDestroy()
	{
		// Detaches the set from InControl; once the field is cleared, ActionSet returns null.
		actionSet.Destroy();
		actionSet = null;
	}
}
