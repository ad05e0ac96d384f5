/*
 * Event asset that adds a unit to the party or removes one, by identifier, and can announce the
 * change. Each branch builds a localized message by putting the unit's localized name into the
 * [NAME] placeholder. It shows the message in a popup whose close continues dialogue. Without a
 * message, no ContinueDialogue is broadcast.
 */
using UnityEngine;

[Name("Party/Modify Party")]
public class ModifyParty : GameEvent
{
	/// <summary>
	/// True calls AddUnit; false calls RemoveUnit.
	/// </summary>
	public bool addUnit;
	public bool showMessage;
	[SerializeField]
	string identifier;

	public override void Execute()
	{
		if (addUnit)
		{
			var unit = PartyManager.Instance.AddUnit(identifier);

			// The popup only appears if the party manager returned a unit. A null result skips the
			// message.
			if (showMessage && unit)
			{
				var message = LocalizationManager.GetString("UI/JOINEDPARTYSUFFIX");
				// For example, a text such as "[NAME] joined" becomes the same text with the
				// unit's localized name in place of the placeholder.
				message = message.Replace("[NAME]", unit.LocalizedName);

				MessagePopup.Instance.ShowMessage(message, () => 
				{ 
					AbstractMessenger<DialogueMessages>.Broadcast(DialogueMessages.ContinueDialogue);
				}, PopUpMessageType.UnitJoinedParty);
			}
		}
		else
		{
			// Mirrors the add branch, using the left-party string key and popup type.
			var unit = PartyManager.Instance.RemoveUnit(identifier);

			if (showMessage && unit)
			{
				var message = LocalizationManager.GetString("UI/LEFTPARTYSUFFIX");
				message = message.Replace("[NAME]", unit.LocalizedName);

				MessagePopup.Instance.ShowMessage(message, () => 
				{ 
					AbstractMessenger<DialogueMessages>.Broadcast(DialogueMessages.ContinueDialogue);
				}, PopUpMessageType.UnitLeftParty);
			}
		}
	}
}
