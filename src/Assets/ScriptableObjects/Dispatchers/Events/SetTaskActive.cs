/*
 * Event asset that activates a quest task and registers it in the quest log, starting the quest
 * first if needed.
 */
using UnityEngine;

[Name("Quests/Set Task Active")]
public class SetTaskActive : GameEvent
{
	public Task task;
	public Quest quest;

	public override void Execute()
	{
		// A quest is registered with QuestManager only on its first transition out of NotStarted.
		// Already started quests just gain the task.
		if (quest.state == QuestState.NotStarted)
		{
			quest.state = QuestState.Started;
			QuestManager.Instance.AddQuest(quest);
		}

		task.active = true;
		QuestLog.Instance.AddTask(task);
	}
}
