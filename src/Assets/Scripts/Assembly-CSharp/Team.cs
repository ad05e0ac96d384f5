/// <summary>
/// Three teams numbered 0 to 2, with Player as the default.
/// </summary>
public enum Team
{
	Player,
	Enemy,
	Neutral
}
