/// <summary>
/// Fourteen named values, numbered zero to thirteen in declaration order.
/// </summary>
public enum AnimTriggersEnum
{
	Attack,
	AttackAlt,
	Item,
	Unique,
	PlayUnique,
	Hit,
	HitToFreeze,
	Block,
	Death,
	Victory,
	IdleBreak,
	StartWalking,
	StopWalking,
	SkipToWalkCycle
}
