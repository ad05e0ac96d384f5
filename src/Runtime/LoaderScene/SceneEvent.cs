/*
 * Runs an event collection when a scene event fires. Awake adds the collection's Execute to the
 * dispatcher reference and OnDestroy removes it again. Execute runs the same events directly.
 */
using UnityEngine;

public class SceneEvent : MonoBehaviour
{
    public EventCollection eventCollection;
	public EventDispatcherReference sceneEventReference;

	private void Awake()
	{
		if(sceneEventReference)
		{
			sceneEventReference.AddEvent(eventCollection.Execute);
		}
		else
		{
			Debug.Log("Scene Event Reference not set.", this);
		}
	}

	private void OnDestroy()
	{
		if (sceneEventReference)
		{
			// A new method-group delegate with the same target and method compares equal, so
			// removal works as long as eventCollection has not been reassigned in between.
			sceneEventReference.RemoveEvent(eventCollection.Execute);
		}
	}

	public void Execute()
	{
		eventCollection.Execute();
	}
}
