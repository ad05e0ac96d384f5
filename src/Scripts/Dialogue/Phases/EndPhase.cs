/*
 * Ends a dialogue by closing the dialogue screen with ContinueExecution as the callback. That
 * callback then broadcasts the end message, runs the event collection and, if autoSave is set,
 * requests an autosave, in that order.
 */
using UnityEngine;

public class EndPhase : DialoguePhase
{
    public bool autoSave;
    public EventCollection eventCollection;

    public override void Execute()
    {
        DialogueScreen.Instance.Close(ContinueExecution);
    }
    private void ContinueExecution()
    {
        AbstractMessenger<DialogueMessages>.Broadcast(DialogueMessages.EndDialogue);
        eventCollection.Execute();
        if (autoSave)
        {
            AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AutoSave);
        }
    }
    private void OnDestroy()
    {
        DestroyImmediate(eventCollection, true);
    }
}
