using UnityEngine;

public abstract class ResettableScriptableObject : ScriptableObject
{
    private void Awake()
    {
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillLoadGame, ResetObject);
    }

    public abstract void ResetObject();
}
