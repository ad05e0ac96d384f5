/// <summary>
/// Nine named values, numbered zero to eight in declaration order.
/// </summary>
public enum AttributeType
{
	Health,
	Mana,
	Might,
	Finesse,
	Armor,
	StatusRes,
	GlanceChance,
	Movement,
	Value
}
