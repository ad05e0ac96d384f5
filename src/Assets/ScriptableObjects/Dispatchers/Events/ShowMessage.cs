/*
 * Event asset that shows a localized message popup whose close broadcasts ContinueDialogue.
 */
using UnityEngine;

[Name("System/Show Message")]
public class ShowMessage : GameEvent
{
	/// <summary>
	/// Holds a localization key, not display text; it is resolved through
	/// LocalizationManager.GetString at execution.
	/// </summary>
	[LocalizationKey]
	public string messageIdentifier;

	public override void Execute()
	{
		MessagePopup.Instance.ShowMessage(LocalizationManager.GetString(messageIdentifier), () => 
		{ 
			AbstractMessenger<DialogueMessages>.Broadcast(DialogueMessages.ContinueDialogue);
		}, PopUpMessageType.Default);
	}
}
