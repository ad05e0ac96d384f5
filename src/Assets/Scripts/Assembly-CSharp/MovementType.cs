/// <summary>
/// Forced movement kinds; None is 0, so the default means no movement.
/// </summary>
public enum MovementType
{
	None,
	Push,
	Pull,
	Swap,
	Teleport,
	Vortex
}
