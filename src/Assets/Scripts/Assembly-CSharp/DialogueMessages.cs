/// <summary>
/// Six dialogue message kinds, numbered 0 to 5 in declaration order.
/// </summary>
public enum DialogueMessages
{
	ContinueDialogue,
	ShowTextPhase,
	ExecutePhase,
	DisableContinue,
	EnableContinue,
	EndDialogue
}
