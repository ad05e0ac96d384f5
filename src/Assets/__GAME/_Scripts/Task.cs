/*
 * Quest task asset with serialized ids and a localized name key, plus runtime-only active,
 * completed and successful flags that LoadFromSave restores. It is marked while active and not
 * completed.
 */
using UnityEngine;
using System;

[Serializable]
public class Task : MarkableScriptableObject
{
    public int hash;
    public int questHash;

    // task name
    public string identifier = "Title";

    [LocalizationKey] public string nameIdentifier = string.Empty;

    public string LocalizedText { get { return LocalizationManager.GetString(nameIdentifier); } }

    [NonSerialized] public bool active;
    [NonSerialized] public bool completed;
    [NonSerialized] public bool successful;

    public void LoadFromSave(SavedQuestCollection.SavedQuest.SavedTask savedTask)
    {
        active = savedTask.active;
        completed = savedTask.completed;
        successful = savedTask.successful;
    }

    public override bool Markable()
    {
        return active && !completed;
    }
}
