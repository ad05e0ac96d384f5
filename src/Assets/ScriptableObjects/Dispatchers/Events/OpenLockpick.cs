/*
 * Event asset that opens a lockpick puzzle and routes success and failure to two event
 * collections.
 */
using UnityEngine;

[Name("Lockpick/Show Lockpick")]
	public class OpenLockpick : GameEvent
	{
		public LockpickPuzzle lockpickPuzzle;
		public EventCollection OnCompleteEventCollection;
		public EventCollection OnFailEventCollection;

		public override void Execute()
		{
			// Both collections must be assigned, because their Execute methods are bound as
			// delegates when this line runs.
			LockpickScreen.Instance.Show(lockpickPuzzle, OnCompleteEventCollection.Execute, OnFailEventCollection.Execute);
		}
	}
