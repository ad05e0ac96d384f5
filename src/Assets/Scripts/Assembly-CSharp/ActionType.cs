/// <summary>
/// Seven values; None is zero, the default of an unset field.
/// </summary>
public enum ActionType
{
	None,
	Move,
	UseSkill,
	UseItem,
	Guard,
	Facing,
	Setup
}
