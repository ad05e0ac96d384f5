/*
 * Base item asset with pricing, flags, localization keys and an icon that falls back to a default.
 * Editor validation derives the identifier and type from the asset name and subclass. Comparison
 * orders items by type, then by buy price, and extension methods sort item lists by sortingOrder.
 */
using System;
using System.Linq;
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "Scriptable Objects/Items/Trinket")]
public class Item : ScriptableObject, IComparable
{
    public int hash = 0;
    public ItemType type;
    public int sortingOrder;

    /// <summary>
    /// Runtime-only counts and flags; OnValidate resets them to 0 and false.
    /// </summary>
    [NonSerialized] public int amountOwned;

    public bool sellable;
    public bool canUseInMenu;
    public bool canBeStoryDoubled;
    public bool hideInBattle;

    [NonSerialized] public bool seen = false;

    [LocalizationKey] public string nameIdentifier = string.Empty;
    [LocalizationKey] public string descriptionIdentifier = string.Empty;

    public int buyPrice = 100;
    public int sellValue = 50;

    [SerializeField] protected Sprite icon = null;

    public string LocalizedName => LocalizationManager.GetString(nameIdentifier);
    public virtual string LocalizedDescription => LocalizationManager.GetString(descriptionIdentifier);

    public Sprite Icon
    {
        get
        {
            // The fallback sprite is stored in the field, so later calls return it without
            // checking again.
            if (icon == null)
            {
                icon = ResourcesLibrary.DuckSprite;
            }

            return icon;
        }
    }

    public string identifier = "ItemIdentifier";

    protected virtual void OnValidate()
    {
        if (string.IsNullOrEmpty(descriptionIdentifier))
        {
            // When the description key is empty it is derived from the name key, for example
            // "ITEM/NAME/POTION" becomes "ITEM/DESC/POTION".
            descriptionIdentifier = nameIdentifier.Replace("NAME", "DESC");
        }

        // Drops the first five characters, so "Item_Potion" becomes "Potion". The asset name must
        // be at least five characters long, or Remove throws.
        identifier = name.Remove(0, "Item_".Length);

        amountOwned = 0;
        seen = false;

        // The type is always overwritten from the runtime class, so the serialized value cannot
        // disagree with the subclass.
        if (this is Equipment)
        {
            type = ItemType.Equipment;
        }
        else if (this is Consumable)
        {
            type = ItemType.Consumable;
        }
        else
        {
            type = ItemType.Trinket;
        }
    }
    public int CompareTo(object other)
    {
        var item = other as Item;

        // Orders by the ItemType enum first, then by buyPrice ascending. For example, two items of
        // the same type priced 50 and 100 sort 50 first.
        int result = type.CompareTo(item.type);

        return result == 0 ? buyPrice.CompareTo(item.buyPrice) : result;
    }
}

public static class ItemExtensionMethods
{
    /// <summary>
    /// Sorts the given list in place by sortingOrder and returns that same list.
    /// </summary>
    public static System.Collections.Generic.List<Item> OrderItems(this System.Collections.Generic.List<Item> itemList)
    {
        itemList.Sort((a, b) =>
        {
            return a.sortingOrder.CompareTo(b.sortingOrder);
        });
        return itemList;
    }

    public static System.Collections.Generic.List<Item> OrderItemsForMenu(this System.Collections.Generic.List<Item> itemList)
    {
        // Returns a new list. Because false sorts before true, items usable from the menu come
        // last, and each half is ordered by sortingOrder.
        var result = itemList.OrderBy(a => a.canUseInMenu).ThenBy(a => a.sortingOrder);

        return result.ToList();
    }
}
