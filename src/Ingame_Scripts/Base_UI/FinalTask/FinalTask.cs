/*
 * Drives a closing quest step from two event dispatchers. The setup event forces sets of flag
 * objects to fixed values, fails and deactivates the listed tasks, and closes out unfinished
 * quests as failed. The check event completes the talk-to-friends task successfully once every
 * flag in checkBooleans is false again. Setup raises those flags, so other code must lower them
 * before Check has any effect.
 */
using UnityEngine;

public class FinalTask : MonoBehaviour
{
    public Task talkToFriendsTask;

    public Boolean rescuedElvesBoolean;

    public Boolean talkToElf;

    public EventDispatcherReference setupEventDispatcher;

    public EventDispatcherReference checkEventDispatched;

    public Task[] resetTasks;

    public Quest[] failQuests;

    public Boolean[] setBooleans;

    public Boolean[] resetBooleans;

    public Boolean[] checkBooleans;

    /// <summary>
    /// Subscriptions made here are undone in OnDestroy, and a dispatcher left unassigned is skipped
    /// in both places.
    /// </summary>
    private void Awake()
    {
        if (checkEventDispatched)
        {
            checkEventDispatched.AddEvent(Check);
        }
        if (setupEventDispatcher)
        {
            setupEventDispatcher.AddEvent(Setup);
        }
    }

    private void OnDestroy()
    {
        if (checkEventDispatched)
        {
            checkEventDispatched.RemoveEvent(Check);
        }
        if (setupEventDispatcher)
        {
            setupEventDispatcher.RemoveEvent(Setup);
        }
    }

    /// <summary>
    /// The assignments run in a fixed order. A Boolean listed in both setBooleans and resetBooleans
    /// ends up false, and talkToElf copies rescuedElvesBoolean only after the resets, so it picks
    /// up any value they just wrote.
    /// </summary>
    private void Setup()
    {
        QuestLog instance = QuestLog.Instance;
        Boolean[] array = checkBooleans;
        foreach (Boolean obj in array)
        {
            obj.isTrue = true;
        }
        array = setBooleans;
        foreach (Boolean obj2 in array)
        {
            obj2.isTrue = true;
        }
        array = resetBooleans;
        foreach (Boolean obj3 in array)
        {
            obj3.isTrue = false;
        }
        talkToElf.isTrue = rescuedElvesBoolean.isTrue;
        Task[] array2 = resetTasks;
        foreach (Task task in array2)
        {
            task.active = false;
            instance.SetEntryCompleted(task.hash, successful: false);
        }
        Quest[] array3 = failQuests;
        foreach (Quest quest in array3)
        {
            // Completed quests are left alone. Started quests are failed along with their
            // still-active tasks, and quests that were only available become unavailable without a
            // quest log entry.
            if (quest.state == QuestState.Completed)
            {
                continue;
            }
            if (quest.state == QuestState.Started)
            {
                quest.available = false;
                quest.successful = false;
                quest.state = QuestState.Completed;
                Task[] tasks = quest.tasks.ToArray();
                foreach (Task task2 in tasks)
                {
                    if (task2.active)
                    {
                        instance.SetEntryCompleted(task2.hash, successful: false);
                    }
                }
                instance.SetEntryCompleted(quest.hash, successful: false);
            }
            else if (quest.available)
            {
                quest.available = false;
            }
        }
    }

    /// <summary>
    /// With an empty checkBooleans array nothing blocks, so the task completes on the first check.
    /// </summary>
    private void Check()
    {
        Boolean[] array = checkBooleans;
        foreach (Boolean boolean in array)
        {
            if (boolean.isTrue)
            {
                return;
            }
        }
        talkToFriendsTask.active = false;
        talkToFriendsTask.completed = true;
        talkToFriendsTask.successful = true;
        QuestLog.Instance.SetEntryCompleted(talkToFriendsTask.hash, successful: true);
    }
}
