/*
 * Shop asset listing items; in the editor it logs any empty entry and sorts the list by ascending
 * buy price, cheapest first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable, CreateAssetMenu(fileName = "Store", menuName = "Scriptable Objects/Store")]
public class Store : ScriptableObject
{
    public List<Item> items = new List<Item>();
    public bool isAchievement;

    private void OnValidate()
    {
        for (int i = 0; i < items.Count; i++)
        {
            if(items[i] == null)
            {
                Debug.Log("There's an empty Item defined in a Store!", this);
            }
        }

        items.Sort((a, b) => a.buyPrice.CompareTo(b.buyPrice));
    }
}
