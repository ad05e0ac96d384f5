/*
 * Event asset that shows the battle grid and then plays the setup intro animation.
 */
using UnityEngine;

[Name("Battle/Start Setup Phase")]
public class StartSetupPhase : GameEvent
{

	public override void Execute()
	{
		Grid.Show();
		BattleIntro.Instance.PlaySetupAnim();
	}
}
