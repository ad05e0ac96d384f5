/// <summary>
/// Eight named values, numbered zero to seven in declaration order.
/// </summary>
public enum AchievementMessages
{
	CompleteAchievement,
	CheckForPerfectScore,
	CancelPerfectScore,
	LockOpened,
	TeamEnemyDefeated,
	CogniSpent,
	EnemiesDefeated,
	ObstaclesDestroyed
}
