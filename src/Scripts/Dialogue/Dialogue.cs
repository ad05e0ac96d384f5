/*
 * A dialogue asset holding a list of phases and an optional start phase. Playback begins at
 * defaultStartPhase when it is set, and otherwise at the first listed phase. ResetObject asks
 * every phase to clear its playthrough state, and destroying the dialogue immediately destroys
 * each phase in the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

[CreateAssetMenu(menuName = "Scriptable Objects/Dialogue")]
public class Dialogue : ScriptableObject
{
    public int hash;
    public string identifier = "DialogueName";
    public List<DialoguePhase> phases = new List<DialoguePhase>();

    [HideInInspector]
    public DialoguePhase defaultStartPhase;

    public DialoguePhase GetPhase(int id)
    {
        // id is a list index, so a value outside the phase count throws.
        return phases[id];
    }
    public DialoguePhase GetStartingPhase()
    {
        if(!defaultStartPhase)
        {
            // Falls back to index 0, which throws if the list is empty.
            return phases[0];
        }
        return defaultStartPhase;
    }
    public void ResetObject()
    {
        for (int i = 0; i < phases.Count; i++)
        {
            phases[i].ResetPhase();
        }
    }
    void OnDestroy()
    {
        Debug.Log("Destroying Dialogue!");
        for (int i = 0; i < phases.Count; i++)
        {
            DestroyImmediate(phases[i]);
        }
        Debug.Log("Dialogue has been destroyed");
    }
}
