/*
 * Event asset that poisons the party in hard mode and otherwise just lets dialogue continue.
 */
using UnityEngine;

[Name("Party/Poison Party")]
public class PoisonParty : GameEvent
	{
		public override void Execute()
		{
			if (GameManager.IsHardMode)
			{
				// The popup only defers the dialogue continuation. The damage below is applied
				// straight away, not when the popup closes.
				MessagePopup.Instance.ShowMessage(LocalizationManager.GetString("UI/PARTYPOISONED"), 
				() => 
				{ 
					AbstractMessenger<DialogueMessages>.Broadcast(DialogueMessages.ContinueDialogue);
				}, PopUpMessageType.Error);
				// Loops over the active-units count but fetches each unit by index through
				// GetUnit.
				for (int i = 0; i < PartyManager.Instance.activeUnits.Count; i++)
				{
					Unit currentUnit = PartyManager.Instance.GetUnit(i);
					// The int overload of Random.Range excludes its max, so each unit loses 5 to 9
					// health and never drops below 1. For example, 7 health and a roll of 9 gives
					// max(-2, 1) = 1.
					currentUnit.Health = Mathf.Max(currentUnit.Health - Random.Range(5, 10), 1);
				}
			}
			else
			{
				// Outside hard mode, no damage is dealt and dialogue continues at once.
				AbstractMessenger<DialogueMessages>.Broadcast(DialogueMessages.ContinueDialogue);
			}
		}
	}
