/*
 * Holds the project's Quest assets in one asset that is loaded lazily from Resources. It offers
 * static lookup by hash or identifier, a reset of every quest, and restoring quest and task
 * progress from a SavedQuestCollection. Every static member goes through Instance, which loads the
 * asset on first use and caches it in the static field. LoadFromSave matches saved entries to
 * quests by hash, so the quest list must already be populated.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu (fileName = "QuestCollection", menuName = "Scriptable Objects/Collections/Quests")]
public class QuestCollection : ResettableScriptableObject
{
    public static QuestCollection Instance
    {
        get
        {
            // Loads only while the cached reference is null. The asset must sit at
            // Resources/Collections/QuestCollection.
            if (instance == null)
            {
                instance = Resources.Load<QuestCollection>("Collections/QuestCollection");
            }

            if (instance == null)
            {
                Debug.LogError("No QuestCollection instance found! Create one in Resources/Collections titled QuestCollection!");
            }

            return instance;
        }
    }

    public static List<Quest> Quests
    {
        get
        {
            return Instance.quests;
        }
        set
        {
            Instance.quests = value;
        }
    }

    private static QuestCollection instance = null;

    public List<Quest> quests = new List<Quest>();

    public static Quest GetQuest(int hash)
    {
        // Find returns the first match, so with duplicate hashes the earlier list entry wins. It
        // returns null when nothing matches.
        return Quests.Find(q => q.hash == hash);
    }

    public static Quest GetQuest(string identifier)
    {
        return Quests.Find(q => q.identifier == identifier);
    }

    public override void ResetObject()
    {
        Quests.ForEach(q => q.ResetObject());
    }

    public void LoadFromSave(SavedQuestCollection savedQuestCollection)
    {
        for (int i = 0; i < savedQuestCollection.savedQuests.Length; i++)
        {
            SavedQuestCollection.SavedQuest savedQuest = savedQuestCollection.savedQuests[i];
            Quest quest = GetQuest(savedQuest.hash);
            // Saved quests whose hash matches no current quest are skipped, so leftover save
            // entries are ignored.
            if (quest == null)
            {
                continue;
            }
            quest.state = savedQuest.state;
            quest.available = savedQuest.available;
            quest.successful = savedQuest.successful;
            for (int j = 0; j < savedQuest.savedTasks.Length; j++)
            {
                SavedQuestCollection.SavedQuest.SavedTask savedTask = savedQuest.savedTasks[j];
                Task task = quest.GetTask(savedTask.hash);
                // Saved tasks whose hash is not found in the quest are skipped.
                if (task)
                {
                    task.LoadFromSave(savedTask);
                }
            }
        }
    }
}
