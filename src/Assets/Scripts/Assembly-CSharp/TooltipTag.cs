/// <summary>
/// Ten tooltip tag kinds; None is 0 and the default.
/// </summary>
public enum TooltipTag
{
	None,
	Value,
	MaxRange,
	MaxAreaOfEffect,
	StatusEffect,
	TargetFilter,
	ForcedMovement,
	Custom,
	TeamSkill,
	SkillModifier
}
