/*
 * Activates or deactivates its own object in Awake, based on a single check of the assigned
 * condition collection.
 */
using UnityEngine;

public class SetActiveOnCondition : MonoBehaviour
{
    public ConditionCollection conditionCollection;

    void Awake()
    {
        if (conditionCollection.Check())
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
