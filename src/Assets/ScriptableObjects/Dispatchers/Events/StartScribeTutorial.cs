/*
 * Event asset that starts the scribe tutorial.
 */
using UnityEngine;

[Name("Tutorial/Start Scrible Tutorial")]
public class StartScribeTutorial : GameEvent
{
	public override void Execute()
	{
		ScribeTutorial.Instance.StartTutorial();
	}
}
