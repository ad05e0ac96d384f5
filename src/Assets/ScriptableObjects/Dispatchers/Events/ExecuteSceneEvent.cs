/*
 * Event asset that dispatches a referenced scene event dispatcher if one is assigned.
 */
using UnityEngine;

[Name("Scene/Execute Scene Event")]
public class ExecuteSceneEvent : GameEvent
{
	public EventDispatcherReference eventDispatcherReference;

	public override void Execute()
	{
		// Unity's bool conversion is false for both null and destroyed references, so an
		// unassigned field does nothing.
		if (eventDispatcherReference)
		{
			eventDispatcherReference.Dispatch();
		}
	}
}
