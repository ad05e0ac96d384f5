/*
 * A single asset that lists every dialogue. It is loaded lazily from Resources the first time
 * Instance is read, then cached in a static field. Lookups go either by list index, which returns
 * a new instantiated copy, or by identifier, which returns the stored asset itself.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "DialogueCollection", menuName = "Scriptable Objects/Collections/Dialogues")]
public class DialogueCollection : ScriptableObject
{
    public List<Dialogue> dialogues = new List<Dialogue>();

    static private DialogueCollection instance;
    static public DialogueCollection Instance
    {
        get
        {
            if(instance == null)
            {
                // The path is relative to a Resources folder; if nothing loads, instance stays
                // null and the next read tries again.
                instance = Resources.Load<DialogueCollection>("Collections/DialogueCollection");
            }
            if (instance == null)
            {
                Debug.LogError("No DialogueCollection instance found! Create one in Resources/Collections titled DialogueCollection!");
            }
            return instance;
        }
        set
        {
            instance = value;
        }
    }

    static public List<Dialogue> Dialogues
    {
        get
        {
            return Instance.dialogues;
        }
        set
        {
            Instance.dialogues = value;
        }
    }

    ///<summary>
    /// Creates a personal copy of the dialogue.
    ///</summary>
    static public Dialogue GetDialogue(int id)
    {
        // Returns a new instance made with Instantiate instead of the stored list entry; an
        // out-of-range id throws.
        return Instantiate(Instance.dialogues[id]);
    }

    ///<summary>
    /// Finds the dialogue with the given identifier.
    ///</summary>
    static public Dialogue GetDialogue(string identifier)
    {
        // Returns the first dialogue whose identifier matches exactly, or null after logging an
        // error; unlike the index overload, it makes no copy.
        Dialogue dialogue = Instance.dialogues.Find(d => d.identifier == identifier);
        if(dialogue == null)
        {
            Debug.LogError(identifier + " dialogue not found! Does it exist?");
        }
        return dialogue;
    }
}
