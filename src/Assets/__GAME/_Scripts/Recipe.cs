/*
 * Crafting recipe asset: required items paired by index with needed amounts, an output item, and
 * reveal flags; CanBeMade checks owned amounts.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "Recipe", menuName = "Scriptable Objects/Recipe")]
public class Recipe : ScriptableObject
{
    public string identifier;
    public int hash;

    [NonSerialized] public bool seen;
    public bool revealed;
    public bool startRevealed;

    [HideInInspector] public Item[] requiredItems = new Item[0];
    [HideInInspector] public int[] amountNeeded = new int[0];

    public bool CanBeMade()
    {
        // Fails on the first item owned below its amount, e.g. 2 owned against 3 needed; with no
        // required items it returns true.
        for (int i = 0; i < requiredItems.Length; i++)
            if (requiredItems[i].amountOwned < amountNeeded[i])
                return false;

        return true;
    }

    public Item outputItem;

    private void OnValidate()
    {
        identifier = name.Replace("Recipe_", string.Empty);

        if (hash == 0)
        {
            hash = Animator.StringToHash(Guid.NewGuid().ToString());
        }

        seen = false;
        revealed = startRevealed;
    }
}
