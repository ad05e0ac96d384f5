using UnityEngine;

[Name("Quests/Set Task Active")]
public class SetTaskActive : GameEvent
{
	public Task task;
	public Quest quest;

	public override void Execute()
	{
		task.active = true;
		QuestLog.Instance.AddTask(task);
	}
}
