/// <summary>
/// Three skill kinds: Damage 0, Heal 1, Summon 2.
/// </summary>
public enum SkillType
{
	Damage,
	Heal,
	Summon
}
