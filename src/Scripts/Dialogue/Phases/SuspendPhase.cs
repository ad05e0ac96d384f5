/*
 * Closes the dialogue screen and runs its event collection through the close callback. Unlike
 * EndPhase, it broadcasts no end message and requests no save.
 */
using UnityEngine;

public class SuspendPhase : DialoguePhase
{
    public bool showChaosIfDirty = true;
    public EventCollection eventCollection;

    public override void Execute()
    {
        DialogueScreen.Instance.Close(ContinueExecution);
    }

    private void ContinueExecution()
    {
        eventCollection.Execute();
    }

    private void OnDestroy()
    {
        Debug.Log("Destroying Suspend Phase!");
        DestroyImmediate(eventCollection, true);
        Debug.Log("Suspend Phase Destroyed!");
    }
}
