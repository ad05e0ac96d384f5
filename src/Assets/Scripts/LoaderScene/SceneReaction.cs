/*
 * Runs a reaction collection when a scene event fires. React is added to the dispatcher reference
 * in Awake and removed in OnDestroy, so destroyed components are not called. WillReact lets
 * callers ask first whether any reaction would fire.
 */
using UnityEngine;

public class SceneReaction : MonoBehaviour
{
	public ReactionCollection reactionCollection;
	public EventDispatcherReference sceneEventReference;

	private void Awake()
	{
		if (sceneEventReference)
		{
			sceneEventReference.AddEvent(React);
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
			sceneEventReference.RemoveEvent(React);
		}
	}

	public bool WillReact()
    {
        // Returns false when no collection is assigned, instead of throwing.
        return reactionCollection && reactionCollection.WillReact();
    }
	
    public void React()
    {
        reactionCollection.React();
    }
}
