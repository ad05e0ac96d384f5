	/*
	 * Event asset that sets the static Cogni flag on GameManager.
	 */
	using UnityEngine;

	[Name("System/Enable Cogni")]
	public class EnableCogni : GameEvent
	{
		public override void Execute()
		{
			GameManager.CogniEnabled = true;
		}
	}
