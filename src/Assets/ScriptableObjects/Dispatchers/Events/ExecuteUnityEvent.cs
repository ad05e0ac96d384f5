/*
 * Event asset that invokes a UnityEvent configured in the inspector.
 */
using UnityEngine;
using UnityEngine.Events;

[Name("Scene/Unity Event")]
public class ExecuteUnityEvent : GameEvent
{
	public UnityEvent unityEvent;

	public override void Execute()
	{
		unityEvent.Invoke();
	}
}
