/*
 * Event asset that starts the chaos tutorial.
 */
using UnityEngine;

[Name("Tutorial/Start Chaos Tutorial")]
public class StartChaosTutorial : GameEvent
{
	public override void Execute()
	{
		ChaosTutorial.Instance.StartTutorial();
	}
}
