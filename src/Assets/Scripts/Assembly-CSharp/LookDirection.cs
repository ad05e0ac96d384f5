/// <summary>
/// Four facing directions in clockwise order, Up 0 through Left 3.
/// </summary>
public enum LookDirection
{
	Up,
	Right,
	Down,
	Left
}
