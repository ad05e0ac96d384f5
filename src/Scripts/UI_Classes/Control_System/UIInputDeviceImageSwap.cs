/*
 * Keeps a UI Image showing the glyph for one gamepad button. It subscribes to device-type and
 * sprite-map messages in Awake, and Start reads the glyph from the active map. The mouse clears
 * the override so the base sprite shows, other devices show the stored glyph, and a new map
 * replaces that glyph.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Automatically sets the sprite used based on the user's current input device.
/// </summary>
public class UIInputDeviceImageSwap : MonoBehaviour
{
    [SerializeField] Image targetImage;
    [SerializeField] Sprite overrideSprite;
    [SerializeField] GamepadButton gamepadButton;

    InputManager inputManager;

    void Awake()
    {
        AbstractMessenger<SystemMessages>.AddHandler<InputDeviceType>(
            SystemMessages.InputDeviceTypeChanged, OnInputDeviceTypeChanged);
        AbstractMessenger<SystemMessages>.AddHandler<GamepadSpriteMap>(
            SystemMessages.GamepadSpriteMapChanged, OnGamepadSpriteMapChanged);
    }

    void Start()
    {
        inputManager = InputManager.Instance;
        UpdateAssignedSprite();
        OnInputDeviceTypeChanged(inputManager.deviceType);
    }

    void OnInputDeviceTypeChanged(InputDeviceType inputDeviceType)
    {
        if (targetImage == null)
        {
            return;
        }
        if (inputDeviceType == InputDeviceType.Mouse)
        {
            // A null overrideSprite makes the Image fall back to its base sprite.
            targetImage.overrideSprite = null;
        }
        else
        {
            targetImage.overrideSprite = overrideSprite;
        }
    }

    void OnGamepadSpriteMapChanged(GamepadSpriteMap spriteMap)
    {
        if (spriteMap == null || targetImage == null)
        {
            return;
        }

        // A map change sets the override even when the mouse is the active device.
        overrideSprite = spriteMap.GetSprite(gamepadButton);
        targetImage.overrideSprite = overrideSprite;
    }

    // Sets the sprite and the override sprite from the active gamepad sprite map.
    [ContextMenu("Update Assigned Sprite")]
    void UpdateAssignedSprite()
    {
        if (gamepadButton == GamepadButton.None || targetImage == null)
        {
            Debug.Log("Could not update assigned sprite.");
            return;
        }

        inputManager = InputManager.Instance;
        if (inputManager == null)
        {
            Debug.Log("Could not find InputManager.");
            return;
        }

        // The base sprite and the stored override both get the same glyph.
        targetImage.sprite = overrideSprite = inputManager.ActiveGamepadSpriteMap.GetSprite(gamepadButton);
    }
}
