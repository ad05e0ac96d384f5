/*
 * Base asset that registers ResetObject for the load-game and new-game messages in Awake, so
 * subclasses reset then.
 */
using UnityEngine;

public abstract class ResettableScriptableObject : ScriptableObject
{
    private void Awake()
    {
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillLoadGame, ResetObject);
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.NewGameStarted, ResetObject);
    }

    public abstract void ResetObject();
}
