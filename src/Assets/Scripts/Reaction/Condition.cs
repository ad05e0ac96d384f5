using UnityEngine;

// One requirement of a ConditionCollection: a story Boolean must have the given value.
public class Condition : ScriptableObject
{
    public Boolean boolean;
    public bool satisfied = true;

    public bool Check()
    {
        return boolean.isTrue == satisfied;
    }
}
