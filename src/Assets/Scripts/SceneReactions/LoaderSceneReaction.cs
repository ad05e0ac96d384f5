/*
 * Runs once when its scene starts: the first reaction whose conditions pass, or the default events
 * when none pass. Both referenced objects are destroyed along with this component.
 */
using UnityEngine;

public class LoaderSceneReaction : MonoBehaviour
{
	[HidePublic]
	public EventCollection defaultReaction;
	[HidePublic]
	public ReactionCollection reactionCollection;

	private void Start()
	{
		if (!reactionCollection.React())
		{
			defaultReaction.Execute();
		}
	}

	private void OnDestroy()
	{
		DestroyImmediate(defaultReaction);
		DestroyImmediate(reactionCollection);
	}

	private void OnValidate()
	{
		// Keeps the GameObject's name fixed to the class name, "LoaderSceneReaction".
		name = typeof(LoaderSceneReaction).ToString();
	}
}
