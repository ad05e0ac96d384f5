/*
 * Cinematic step that dispatches the referenced scene event, if one is set, and then waits
 * lingerTime seconds before it ends.
 */
using UnityEngine;
using System.Collections;

[Name("Execute Unity Event")]
public class CinematicExecuteSceneEvent : CinematicAction
{
	public EventDispatcherReference eventDispatcherReference;
	public float lingerTime = 1;

	void OnValidate()
	{
		// With no dispatcher, the action is shown in the Hierarchy again and a log entry points at
		// it.
		if (eventDispatcherReference == null)
		{
			hideFlags = HideFlags.None;
			Debug.Log("No Event Dispatcher referenced.", this);
		}
		else
		{
			hideFlags = HideFlags.HideInHierarchy;
		}
	}

	public override IEnumerator Perform(MonoBehaviour behaviour)
	{
		if (eventDispatcherReference != null)
		{
			eventDispatcherReference.Dispatch();
		}
		yield return new WaitForSeconds(lingerTime);
	}
}
