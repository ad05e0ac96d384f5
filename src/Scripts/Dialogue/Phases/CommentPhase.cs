using UnityEngine;

public class CommentPhase : DialoguePhase
{
    /// <summary>
    /// Just a comment for the scriptable phase, has no use in media res
    /// </summary>
    public string text = "";

    /// <summary>
    /// Has no effect at runtime and moves straight on.
    /// </summary>
    public override void Execute()
    {
        AbstractMessenger<DialogueMessages>.Broadcast(DialogueMessages.ContinueDialogue);
    }
}
