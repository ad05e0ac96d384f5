/*
 * Event asset that starts the extra-objective tutorial.
 */
using UnityEngine;

[Name("Tutorial/Start Objectives Tutorial")]
public class StartObjectivesTutorial : GameEvent
	{
		public override void Execute()
		{
			ExtraObjectiveTutorial.Instance.StartTutorial();
		}
	}
