/*
 * Shows or hides a UI Graphic depending on whether the current input device type is among the
 * flags in visibleOnDevices. It listens for device-change messages between Awake and OnDestroy,
 * and applies the current type in Start and on each enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGraphicDeviceVisibility : MonoBehaviour
{
	public InputDeviceType visibleOnDevices;
	public Graphic graphic;

	private void Awake()
	{
		AbstractMessenger<SystemMessages>.AddHandler<InputDeviceType>(SystemMessages.InputDeviceTypeChanged, OnInputDeviceTypeChanged);
	}

	private void Start()
	{
		OnInputDeviceTypeChanged(InputManager.Instance.deviceType);
	}

	private void OnEnable()
	{
		// OnEnable can run before InputManager exists, so it is guarded here; Start reads the
		// instance without a guard.
		if (InputManager.Instance)
		{
			OnInputDeviceTypeChanged(InputManager.Instance.deviceType);
		}
	}

	private void OnDestroy()
	{
		AbstractMessenger<SystemMessages>.RemoveHandler<InputDeviceType>(SystemMessages.InputDeviceTypeChanged, OnInputDeviceTypeChanged);
	}

	private void OnInputDeviceTypeChanged(InputDeviceType inputDeviceType)
	{
		if (graphic)
		{
			// HasFlag is true only when every bit of the incoming type is also set in
			// visibleOnDevices.
			graphic.enabled = visibleOnDevices.HasFlag(inputDeviceType);
		}
	}
}
