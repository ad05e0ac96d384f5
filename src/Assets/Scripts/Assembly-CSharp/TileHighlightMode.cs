/// <summary>
/// Six tile highlight modes numbered 0 to 5; Normal is zero.
/// </summary>
public enum TileHighlightMode
{
	Normal,
	Movement,
	Attack,
	TileEffect,
	AreaOfEffect,
	Sprint
}
