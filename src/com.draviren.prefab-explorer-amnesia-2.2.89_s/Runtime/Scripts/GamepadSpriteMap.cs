/*
 * Asset that maps logical gamepad buttons to the sprites assigned in the Inspector, in both
 * directions. GetSprite picks a sprite for a button, exchanging the east and south sprites on
 * platforms whose confirm and cancel buttons are swapped. GetButton finds which field holds a
 * given sprite by comparing references in field order.
 */
using pan;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/Gamepad Sprite Map")]
public class GamepadSpriteMap : ScriptableObject
{
	public Sprite leftArrow;
	public Sprite rightArrow;
	public Sprite upArrow;
	public Sprite downArrow;
	public Sprite northButton;
	public Sprite eastButton;
	public Sprite westButton;
	public Sprite southButton;
	public Sprite leftShoulder;
	public Sprite rightShoulder;
	public Sprite leftTrigger;
	public Sprite rightTrigger;
	public Sprite leftStickButton;
	public Sprite rightStickButton;
	public Sprite startButton;
	public Sprite selectButton;

	public Sprite GetSprite(GamepadButton button)
	{
		switch (button)
		{
		case GamepadButton.LeftArrow:
			return leftArrow;
		case GamepadButton.RightArrow:
			return rightArrow;
		case GamepadButton.UpArrow:
			return upArrow;
		case GamepadButton.DownArrow:
			return downArrow;
		case GamepadButton.NorthButton:
			return northButton;
		case GamepadButton.EastButton:
			// On a swapped platform, asking for EastButton returns the south sprite, and
			// SouthButton returns the east sprite.
			if (!PlatformManager.IsButtonsConfirmAndCancelSwapped())
			{
				return eastButton;
			}
			return southButton;
		case GamepadButton.WestButton:
			return westButton;
		case GamepadButton.SouthButton:
			if (!PlatformManager.IsButtonsConfirmAndCancelSwapped())
			{
				return southButton;
			}
			return eastButton;
		case GamepadButton.LeftShoulder:
			return leftShoulder;
		case GamepadButton.RightShoulder:
			return rightShoulder;
		case GamepadButton.LeftTrigger:
			return leftTrigger;
		case GamepadButton.RightTrigger:
			return rightTrigger;
		case GamepadButton.LeftStickButton:
			return leftStickButton;
		case GamepadButton.RightStickButton:
			return rightStickButton;
		case GamepadButton.StartButton:
			return startButton;
		case GamepadButton.SelectButton:
			return selectButton;
		// None and any value not listed here have no sprite and return null.
		default:
			return null;
		}
	}

	/// <summary>
	/// The confirm/cancel swap is not applied in this direction. On a swapped platform,
	/// GetSprite(EastButton) returns southButton, and passing that back here returns SouthButton,
	/// provided eastButton is a different sprite. If two fields hold the same sprite, the first
	/// match in this order wins.
	/// </summary>
	public GamepadButton GetButton(Sprite sprite)
	{
		// Checked first so that a null sprite cannot match a field that was left unassigned.
		if (sprite == null)
		{
			return GamepadButton.None;
		}
		if (sprite == leftArrow)
		{
			return GamepadButton.LeftArrow;
		}
		if (sprite == rightArrow)
		{
			return GamepadButton.RightArrow;
		}
		if (sprite == upArrow)
		{
			return GamepadButton.UpArrow;
		}
		if (sprite == downArrow)
		{
			return GamepadButton.DownArrow;
		}
		if (sprite == northButton)
		{
			return GamepadButton.NorthButton;
		}
		if (sprite == eastButton)
		{
			return GamepadButton.EastButton;
		}
		if (sprite == westButton)
		{
			return GamepadButton.WestButton;
		}
		if (sprite == southButton)
		{
			return GamepadButton.SouthButton;
		}
		if (sprite == leftShoulder)
		{
			return GamepadButton.LeftShoulder;
		}
		if (sprite == rightShoulder)
		{
			return GamepadButton.RightShoulder;
		}
		if (sprite == leftTrigger)
		{
			return GamepadButton.LeftTrigger;
		}
		if (sprite == rightTrigger)
		{
			return GamepadButton.RightTrigger;
		}
		if (sprite == leftStickButton)
		{
			return GamepadButton.LeftStickButton;
		}
		if (sprite == rightStickButton)
		{
			return GamepadButton.RightStickButton;
		}
		if (sprite == startButton)
		{
			return GamepadButton.StartButton;
		}
		if (sprite == selectButton)
		{
			return GamepadButton.SelectButton;
		}
		return GamepadButton.None;
	}
}
