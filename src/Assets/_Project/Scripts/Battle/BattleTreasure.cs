/*
 * Returns a random treasure item from the scene's treasure table, falling back to the "Potion"
 * item from ItemCollection if there is no instance, no table, an empty list or an empty slot.
 */
using UnityEngine;

public class BattleTreasure : MonoBehaviour
{
    public static BattleTreasure Instance;
    public BattleTreasureTable treasureTable;

    /// <summary>
    /// Whichever instance awoke last becomes the static Instance.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }

    public static Item GetItem()
    {
        if (Instance == null || Instance.treasureTable == null || Instance.treasureTable.items.Count == 0)
        {
            return ItemCollection.GetItem("Potion");
        }

        // The integer Random.Range excludes the upper bound, so three items give indices 0 to 2.
        int itemIndex = Random.Range(0, Instance.treasureTable.items.Count);

        if (Instance.treasureTable.items[itemIndex] == null)
        {
            return ItemCollection.GetItem("Potion");
        }

        return Instance.treasureTable.items[itemIndex];
    }
}
