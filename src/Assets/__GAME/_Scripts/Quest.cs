/*
 * Quest asset holding its tasks, rewards and saved state, plus runtime-only available and
 * successful flags that are not serialized. ResetObject returns the quest and each task's runtime
 * flags to a not-started state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu (fileName ="Quest", menuName ="Scriptable Objects/Quest")]
public class Quest : MarkableScriptableObject
{
    public int hash;
    
    [NonSerialized] public bool available;
    [NonSerialized] public bool successful;

    public string identifier = "Identifier";

    public QuestState state;

    [LocalizationKey] public string nameIdentifier = "Identifier";

    public string LocalizedName { get { return LocalizationManager.GetString(nameIdentifier); } }

    public List<Task> tasks = new List<Task>();

    public int cogni = 10;
    public int experience = 10;
    public ItemReward[] itemRewards = new ItemReward[0];

    public Task GetTask(int hash)
    {
        return tasks.Find(t => t.hash == hash);
    }

    public override bool Markable()
    {
        // Marked only when the quest is available and not yet started.
        return available && state == QuestState.NotStarted;
    }

    public void ResetObject()
    {
        available = false;
        successful = false;
        state = QuestState.NotStarted;

        tasks.ForEach(t =>
        {
            t.active = false;
            t.completed = false;
            t.successful = false;
        });
    }

    /// <summary>
    /// Assigns a GUID-based hash once, then writes it to each task as questHash so every task
    /// carries its quest's hash.
    /// </summary>
    private void OnValidate()
    {
        if(hash == 0)
        {
            hash = Animator.StringToHash(Guid.NewGuid().ToString());
        }
        tasks.ForEach(t => t.questHash = hash);
    }
}
