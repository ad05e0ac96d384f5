/// <summary>
/// Five resource kinds numbered 0 to 4; Mana is the default.
/// </summary>
public enum ResourceType
{
	Mana,
	Health,
	Focus,
	ActionPoints,
	AllMana
}
