/*
 * One conditional reaction asset: an event collection that runs only when its condition collection
 * passes. The boolean result lets a collection stop at the first reaction that ran.
 */
using UnityEngine;

public class Reaction : ScriptableObject
{
    public string identifier;
    public EventCollection eventCollection;
    public ConditionCollection conditionCollection;

    public bool CheckAndExecute()
    {
        if (conditionCollection.Check())
        {
            eventCollection.Execute();
            return true;
        }

        return false;
    }

	private void OnDestroy()
	{
        Debug.Log("Destroying Reaction.");
        // Passing true allows these referenced objects to be destroyed even if they are assets, so
        // they are removed together with this reaction.
        DestroyImmediate(eventCollection, true);
        DestroyImmediate(conditionCollection, true);
        Debug.Log("Reaction Destroyed");
	}
}
