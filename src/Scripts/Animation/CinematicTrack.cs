/*
 * Ordered list of actions that CinematicManager.PlayTrack performs one after another. In the
 * editor it hides itself from the hierarchy, drops null entries and points each action back at
 * this track. Destroying it destroys its actions.
 */
using System.Collections.Generic;
using UnityEngine;

public class CinematicTrack : ScriptableObject
{
    public List<CinematicAction> actions = new List<CinematicAction>();

    private void OnValidate()
    {
        hideFlags = HideFlags.HideInHierarchy;

        // Nulls are removed before the loop so that setting the back-link never hits a missing
        // entry.
        actions.RemoveAll(a => a == null); //remove nulls

        foreach (var action in actions)
        {
            action.track = this;
        }
    }

    private void OnDestroy()
    {
        for (int i = 0; i < actions.Count; i++)
        {
            DestroyImmediate(actions[i], true);
        }
    }
}
