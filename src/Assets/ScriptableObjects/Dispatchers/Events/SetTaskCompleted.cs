/*
 * Event asset that marks a task completed with a success flag and updates its quest-log entry.
 */
using UnityEngine;

[Name("Quests/Set Task Completed")]
	public class SetTaskCompleted : GameEvent
	{
		public Task task;
		public bool successful = true;

		public override void Execute()
		{
			task.active = false;
			task.completed = true;
			task.successful = successful;

			// The log entry is found by the task's hash, not by the task object.
			QuestLog.Instance.SetEntryCompleted(task.hash, successful);
		}

		/// <summary>
		/// Editor-time check that logs when no task is assigned.
		/// </summary>
		void OnValidate()
		{
			if (task == null)
			{
				Debug.Log("Set Task Completed has no Task assigned", this);
			}
		}
	}
