/// <summary>
/// Marks a quest log entry as a Quest (0) or a Task (1).
/// </summary>
public enum QuestLogEntryType
{
	Quest,
	Task
}
