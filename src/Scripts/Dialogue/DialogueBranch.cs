using UnityEngine;

/// <summary>
/// One conditional exit of a BranchPhase. It owns its condition collection.
/// </summary>
public class DialogueBranch : ScriptableObject
{
    public DialoguePhase nextPhase;
    public ConditionCollection conditionCollection;

    /// <summary>
    /// Check if the conditions are met in this branch and executes the next phase.
    /// </summary>
    /// <returns>Returns false if conditions are not met.</returns>
    public bool CheckAndExecute()
    {
        if(conditionCollection.Check())
        {
            // Hands the next phase to the dialogue runner through the messenger instead of
            // executing it here.
            AbstractMessenger<DialogueMessages>.Broadcast(DialogueMessages.ExecutePhase, nextPhase);
            return true;
        }
        return false;
    }

    void OnDestroy()
    {
        Debug.Log("Destroying Branch!");
        DestroyImmediate(conditionCollection, true);
        Debug.Log("Branch Destroyed!");
    }
}
