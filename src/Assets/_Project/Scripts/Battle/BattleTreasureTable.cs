using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Used to determine the rewards from battle treasure boxes.
/// </summary>
[CreateAssetMenu(menuName = "Scriptable Objects/Battle Treasure Table")]
public class BattleTreasureTable : ScriptableObject
{
    /// <summary>
    /// Entries are picked uniformly at random, and a null entry yields a Potion.
    /// </summary>
    public List<Item> items = new List<Item>();
}
