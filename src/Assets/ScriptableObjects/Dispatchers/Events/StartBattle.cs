/*
 * Event asset that plays the battle start animation, optionally making the enemy team act first.
 */
using UnityEngine;

[Name("Battle/Start Battle")]
public class StartBattle : GameEvent
{
	public bool forceAmbush;

	public override void Execute()
	{
		// forceAmbush sets the playing team before the intro plays. Otherwise playingTeam is left
		// as it was.
		if (forceAmbush)
		{
			BattleManager.Instance.playingTeam = Team.Enemy;
		}
		BattleIntro.Instance.PlayBattleStartAnim();
	}
}
