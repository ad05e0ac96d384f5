/*
 * Runs its event collection first. With stopOnPhase set, it then broadcasts DisableContinue
 * instead of continuing, so the dialogue does not advance from here on its own.
 */
using UnityEngine;

public class EventPhase : DialoguePhase
{
    public bool stopOnPhase;
    public EventCollection eventCollection;

    public override void Execute()
    {
        eventCollection.Execute();
        if(stopOnPhase)
        {
            AbstractMessenger<DialogueMessages>.Broadcast(DialogueMessages.DisableContinue);
            return;
        }
        AbstractMessenger<DialogueMessages>.Broadcast(DialogueMessages.ContinueDialogue);
    }
    private void OnDestroy()
    {
        DestroyImmediate(eventCollection, true);
    }
}
