/*
 * Event asset that fully heals the party and can show a confirmation before dialogue continues.
 */
using UnityEngine;

[Name("Party/Full Heal")]
public class FullyHealParty : GameEvent
	{
		public bool displayMessage = true;

		/// <summary>
		/// The heal always happens. The message settings only affect what follows it.
		/// </summary>
		public override void Execute()
		{
			PartyManager.Instance.HealParty();
			// When displayMessage is false, no ContinueDialogue is broadcast.
			if (displayMessage)
			{
				// Only hard mode shows the popup. Dialogue then continues when the popup calls
				// back.
				if (GameManager.IsHardMode)
				{
					var message = LocalizationManager.GetString("UI/PARTYHEALED");
					MessagePopup.Instance.ShowMessage(message, ContinueDialogue, PopUpMessageType.PartyHealed);
				}
				else
				{
					// Outside hard mode, dialogue continues at once with no popup.
					ContinueDialogue();
				}
			}
		}

		void ContinueDialogue()
		{
			AbstractMessenger<DialogueMessages>.Broadcast(DialogueMessages.ContinueDialogue);
		}
	}
