/*
 * Serializable item with a quantity, defaulting to one.
 */
using System;

[Serializable]
public class ItemReward
{
    public Item item;
    public int amount = 1;
}
