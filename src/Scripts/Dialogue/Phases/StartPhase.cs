/*
 * Entry phase that continues the dialogue at once; OnValidate clears its hide flags so the asset
 * is not hidden in the editor.
 */
using UnityEngine;

public class StartPhase : DialoguePhase
{
    public string identifier = "Start";

    public override void Execute()
    {
        AbstractMessenger<DialogueMessages>.Broadcast(DialogueMessages.ContinueDialogue);
    }

    void OnValidate()
    {
        hideFlags = HideFlags.None;
    }
}
