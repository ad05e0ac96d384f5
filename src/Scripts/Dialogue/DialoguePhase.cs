/*
 * Base for dialogue steps: each subclass does its work in Execute, and ResetPhase is an empty hook
 * for phases that have state to clear.
 */
using UnityEngine;

public class DialoguePhase : ScriptableObject
{
    public DialoguePhase nextPhase;
    public Vector2 windowPos = Vector2.zero;

    public virtual void Execute()
    {
        Debug.LogError("You need to implement an execute method in this Dialogue Phase! " + this.GetType());
    }
    public virtual void ResetPhase()
    {
        
    }
}
