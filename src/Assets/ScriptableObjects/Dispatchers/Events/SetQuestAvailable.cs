/*
 * Event asset that sets a quest's available flag, which defaults to true.
 */
using UnityEngine;

[Name("Quests/Set Available")]
public class SetQuestAvailable : GameEvent
{
	public Quest quest;
	public bool available = true;

	public override void Execute()
	{
		quest.available = available;
	}
}
