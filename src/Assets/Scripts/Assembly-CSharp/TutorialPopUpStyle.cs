/// <summary>
/// Three pop-up styles; DownArrow, not Default, holds the zero value.
/// </summary>
public enum TutorialPopUpStyle
{
	DownArrow,
	Default,
	UpArrow
}
