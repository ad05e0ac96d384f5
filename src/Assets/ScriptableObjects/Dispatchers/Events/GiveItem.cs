/*
 * Event asset that shows an item-reward popup. If the game is in the Dialogue state, dialogue
 * continues when the popup closes.
 */
using UnityEngine;

[Name("Inventory/Give Item")]
public class GiveItem : GameEvent
{
	public ItemReward[] items;

	public override void Execute()
	{
		// Outside dialogue, no callback is passed, so closing the popup triggers nothing further.
		if (GameManager.States.Contains(GameState.Dialogue))
		{
			ItemRewardsPopup.Instance.ShowItemRewards(items, () => 
			{ 
				AbstractMessenger<DialogueMessages>.Broadcast(DialogueMessages.ContinueDialogue);
			});
		}
		else
		{
			ItemRewardsPopup.Instance.ShowItemRewards(items, null);
		}
	}

	/// <summary>
	/// Editor-time check. It logs null entries and raises a zero amount to 1. Negative amounts are
	/// left unchanged.
	/// </summary>
	void OnValidate()
	{
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i] == null)
			{
				Debug.Log("Give Item null. Object is: " + name);
				// Skips the amount check for a null entry.
				continue;
			}
			else if (items[i].amount == 0)
			{
				items[i].amount = 1;
			}
		}
	}
}
