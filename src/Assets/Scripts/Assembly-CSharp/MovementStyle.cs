/// <summary>
/// Three movement styles numbered 0 to 2; Normal is the default.
/// </summary>
public enum MovementStyle
{
	Normal,
	Casual,
	Run
}
