/// <summary>
/// Twelve pop-up message kinds numbered 0 to 11; Default is zero.
/// </summary>
public enum PopUpMessageType
{
	Default,
	Error,
	Warning,
	PartyHealed,
	SaveSuccessful,
	ChaosMessage,
	UnitJoinedParty,
	UnitLeftParty,
	SkillLearned,
	ItemCrafted,
	ScrollDeciphered,
	Chaos
}
