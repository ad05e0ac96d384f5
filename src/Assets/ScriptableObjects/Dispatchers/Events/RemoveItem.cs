/*
 * Event asset that removes each listed item from the inventory by its configured amount.
 */
using UnityEngine;

[Name("Inventory/Remove Item")]
public class RemoveItem : GameEvent
{
	public ItemReward[] items;

	public override void Execute()
	{
		for (int i = 0; i < items.Length; i++)
		{
			Inventory.Instance.RemoveItem(items[i].item, items[i].amount);
		}
	}
}
