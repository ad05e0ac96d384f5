/*
 * Collects cogni, experience and item rewards from battles and quests into one record. Repeated
 * items merge into a single entry. ApplyInventoryRewards then writes cogni and items into the
 * inventory, and Clear empties the record for reuse.
 */
using System.Collections.Generic;

/// <summary>
/// A list of rewards to distribute to the player at the end of the battle.
/// </summary>
[System.Serializable]
public class Rewards
{
    public int cogni;
    public int experience;
    public List<ItemReward> itemRewards = new List<ItemReward>();

    public void AddItem(Item item, int quantity)
    {
        // Finding an existing entry keeps each item to one ItemReward, so repeated adds raise its
        // amount instead of adding a new row.
        ItemReward itemReward = itemRewards.Find(ir => ir.item == item);

        if (itemReward != null)
        {
            // In story mode, items marked canBeStoryDoubled count twice: adding 3 potions gives 6.
            // The same rule holds for new entries, and both AddRewards overloads route through it.
            itemReward.amount += GameManager.IsStoryMode && item.canBeStoryDoubled ? quantity * 2 : quantity;
        }
        else
        {
            itemRewards.Add(new ItemReward()
            {
                item = item, amount = GameManager.IsStoryMode && item.canBeStoryDoubled ? quantity * 2 : quantity
            });
        }
    }

    public void AddRewards(Battle battle)
    {
        cogni += battle.cogni;
        experience += battle.experience;

        foreach (ItemReward reward in battle.itemRewards)
        {
            AddItem(reward.item, reward.amount);
        }
    }

    public void AddRewards(Quest quest)
    {
        cogni += quest.cogni;
        experience += quest.experience;

        for (int i = 0; i < quest.itemRewards.Length; i++)
        {
            ItemReward reward = quest.itemRewards[i];
            AddItem(reward.item, reward.amount);
        }
    }

    /// <summary>
    /// Experience is not applied here, and cogni reaches the inventory only when
    /// GameManager.CogniEnabled is set; the item loop runs either way.
    /// </summary>
    public void ApplyInventoryRewards()
    {
        if (GameManager.CogniEnabled)
        {
            Inventory.Instance.Cogni += cogni;
        }

        foreach (ItemReward reward in itemRewards)
        {
            Inventory.Instance.AddItem(reward.item, reward.amount);
        }
    }

    public void Clear()
    {
        cogni = 0;
        experience = 0;
        itemRewards.Clear();
    }
}
