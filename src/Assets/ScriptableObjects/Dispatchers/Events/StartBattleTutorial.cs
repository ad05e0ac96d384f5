/*
 * Event asset that starts the battle tutorial.
 */
using UnityEngine;

[Name("Tutorial/Start Battle Tutorial")]
public class StartBattleTutorial : GameEvent
{
	public override void Execute()
	{
		BattleTutorial.Instance.StartTutorial();
	}
}
