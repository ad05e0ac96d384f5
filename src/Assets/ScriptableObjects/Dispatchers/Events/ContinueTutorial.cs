/*
 * Event asset that tells the tutorial manager's active tutorial to continue.
 */
using UnityEngine;
using LastPrincess.Tutorial;

[Name("Tutorial/Continue Tutorial")]
	public class ContinueTutorial : GameEvent
	{
		public override void Execute()
		{
			TutorialManager.Instance.ActiveTutorial.Continue();
		}
	}
