/// <summary>
/// Five win conditions; None is 0, the default value.
/// </summary>
public enum WinCondition
{
	None,
	KillAllEnemies,
	KillUnit,
	KillAllEnemiesOfType,
	UnitMustSurvive
}
