/// <summary>
/// Two values; Setup is zero and so the default value.
/// </summary>
public enum BattleStates
{
	Setup,
	Battle
}
