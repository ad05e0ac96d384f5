/// <summary>
/// Five skill modifier kinds, numbered 0 to 4 in declaration order.
/// </summary>
public enum SkillModifierType
{
	LifeDrain,
	ManaDrain,
	IgnoreArmor,
	FocusGain,
	Cleanse
}
