	/*
	 * Event asset that sets the static lockpick flag on GameManager.
	 */
	using UnityEngine;

	[Name("System/Enable Lockpick")]
	public class EnableLockpick : GameEvent
	{
		public override void Execute()
		{
			GameManager.HasLockpick = true;
		}
	}
