/*
 * Holds one line of dialogue with its text, speaker, reaction, portraits, bark audio and answer
 * choices. It does not draw anything itself; Execute broadcasts the phase to whatever handles
 * ShowTextPhase. ResetPhase clears each answer's chosen flag, so answers that disable once chosen
 * become available again. Destroying the phase destroys its answers.
 */
using UnityEngine;

public class TextPhase : DialoguePhase
{
    public enum ChaosDisplay
    {
        None = 0,
        Chaos = 1,
        Order = 2
    }
    public enum ReactionType
    {
        None,
        Angry,
        Happy,
        Distressed,
        Surprised,
        Question
    }

    public int hash;
    public string text = string.Empty;
    public string speakerName = string.Empty;
    public int speakerNameIndex;

    [HideInInspector]
    public bool speakerIsLeft = true;

    public TextPhase.ChaosDisplay chaosDisplay;
    public TextPhase.ReactionType reactionType;

    public Sprite leftSprite, rightSprite;
    public AudioClip barkClip;
    public DialogueSpeaker leftSpeaker, rightSpeaker;

    public DialogueAnswer[] answers = new DialogueAnswer[0];

    [HideInInspector]
    public bool stopOnPhase = false;

    /// <summary>
    /// Passes itself as the message payload, so the receiver reads all fields above directly from
    /// this object.
    /// </summary>
    public override void Execute()
    {
        AbstractMessenger<DialogueMessages>.Broadcast(DialogueMessages.ShowTextPhase, this);
    }
    public override void ResetPhase()
    {
        // Throws on a null entry in answers.
        foreach (DialogueAnswer answer in answers)
        {
            answer.ResetChosen();
        }
    }

    private void OnDestroy()
    {
        Debug.Log("Destroying Text Phase!");
        for (int i = 0; i < answers.Length; i++)
        {
            DestroyImmediate(answers[i], true);
        }
        Debug.Log("Text Phase Destroyed!");
    }
}
