/*
 * Shows or hides its own GameObject by checking whether the current input device is among
 * visibleOnDevices, on Start, on enable and on each device-change message.
 */
using UnityEngine;

public class UIInputDeviceVisibility : MonoBehaviour
{
    public InputDeviceType visibleOnDevices;

    void Awake()
    {
        // Subscribing in Awake keeps the handler alive while this object hides itself, until
        // OnDestroy removes it.
        AbstractMessenger<SystemMessages>.AddHandler<InputDeviceType>(
            SystemMessages.InputDeviceTypeChanged, OnInputDeviceTypeChanged);
    }

    void Start()
    {
        OnInputDeviceTypeChanged(InputManager.Instance.deviceType);
    }

    void OnEnable()
    {
        if (InputManager.Instance)
        {
            OnInputDeviceTypeChanged(InputManager.Instance.deviceType);
        }
    }

    void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler<InputDeviceType>(
            SystemMessages.InputDeviceTypeChanged, OnInputDeviceTypeChanged);
    }

    void OnInputDeviceTypeChanged(
        InputDeviceType inputDeviceType)
    {
        // HasFlag is true only when every bit of the current type is set in visibleOnDevices.
        gameObject.SetActive(visibleOnDevices.HasFlag(inputDeviceType));
    }
}
