/*
 * Tries its branches in array order and hands control to the first one whose conditions pass. If
 * none pass, the dialogue simply continues. Destroying the phase also destroys every branch object
 * it holds.
 */
using UnityEngine;

public class BranchPhase : DialoguePhase
{
    public DialogueBranch[] branches = new DialogueBranch[0];

    public override void Execute()
    {
        for (int i = 0; i < branches.Length; i++)
        {
            // CheckAndExecute broadcasts the branch's next phase itself, so returning here skips
            // the fallback continue message.
            if(branches[i].CheckAndExecute())
            {
                return;
            }
        }
        AbstractMessenger<DialogueMessages>.Broadcast(DialogueMessages.ContinueDialogue);
    }
    void OnDestroy()
    {
        Debug.Log("Destroying Branch Phase!");
        for (int i = 0; i < branches.Length; i++)
        {
            DestroyImmediate(branches[i], true);
        }
        Debug.Log("Branch Phase Destroyed!");
    }
}
