/*
 * Serializable pairing of an item with an integer drop chance.
 */
using System;

[Serializable]
public class ItemDrop
{
    public Item item;
    public int dropChance;
}
