/*
 * Holds an ordered list of speaker names and converts between a name and its position in that
 * list.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "Scriptable Objects/Dialogue Speakers")]
public class DialogueSpeakers : ScriptableObject
{
    public List<string> speakerNames = new List<string>()
    {
        "None",
        "Aurora",
        "Brigandine",
        "Hellaron",
        "Fren",
        "Doglin",
        "Halyeras",
        "Garlos",
        "Maniacal Cook",
        "Bharatt",
        "Shrouded Figure",
        "?????"
    };

    public string GetName(int index)
    {
        // An index outside the list throws.
        return speakerNames[index];
    }

    public int GetIndex(string speakerName)
    {
        // Returns -1 when the name is absent; the match is exact and case-sensitive, and
        // duplicates resolve to the first occurrence.
        return speakerNames.IndexOf(speakerName);
    }
}
