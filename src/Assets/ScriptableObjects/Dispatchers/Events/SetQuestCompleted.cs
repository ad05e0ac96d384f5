/*
 * Event asset that completes a quest through QuestManager, but only while the quest is started.
 */
using UnityEngine;

[Name("Quests/Set Quest Completed")]
public class SetQuestCompleted : GameEvent
{
	public Quest quest;
	public bool successful = true;

	public override void Execute()
	{
		// Quests in any state other than Started are ignored, including ones not yet started.
		if (quest.state != QuestState.Started)
		{
			return;
		}

		QuestManager.Instance.CompleteQuest(quest, successful);
	}
}
