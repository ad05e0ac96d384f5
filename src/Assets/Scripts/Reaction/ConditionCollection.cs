using UnityEngine;

public class ConditionCollection : ScriptableObject
{
    public Condition[] requiredConditions = new Condition[0];

    // True when every condition holds (and when there is none).
    public bool Check()
    {
        for (int i = 0; i < requiredConditions.Length; i++)
        {
            if (!requiredConditions[i].Check())
            {
                return false;
            }
        }

        return true;
    }
}
