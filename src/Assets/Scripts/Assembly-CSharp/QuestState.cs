/// <summary>
/// Quest progress states in order; NotStarted is the zero default.
/// </summary>
public enum QuestState
{
	NotStarted,
	Started,
	Completed
}
