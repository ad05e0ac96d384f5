/*
 * An ordered list of reactions in which only the first whose conditions pass is executed. Array
 * order therefore sets priority. A false result tells callers such as Interactable to run their
 * default events.
 */
using UnityEngine;

public class ReactionCollection : ScriptableObject
{
    public Reaction[] reactions = new Reaction[0];

    public bool React()
    {
        for (int i = 0; i < reactions.Length; i++)
        {
            if (reactions[i].CheckAndExecute())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Checks the same conditions in the same order as React but runs no events, so it predicts
    /// React's result.
    /// </summary>
    public bool WillReact()
    {
        for (int i = 0; i < reactions.Length; i++)
        {
            if (reactions[i].conditionCollection.Check())
            {
                return true;
            }
        }

        return false;
    }
}
