/*
 * Equipment item with immunities, status effects and attribute modifiers. In the editor it is
 * never story-doubled, and it derives localization keys from the asset name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/Items/Equipment")]
public class Equipment : Item
{
    public List<StatusEffectType> immunities = new List<StatusEffectType>();
    public List<StatusEffectType> statusEffects = new List<StatusEffectType>();
    public List<AttributeModifier> attributeModifiers = new List<AttributeModifier>();
    
    /// <summary>
    /// Runtime-only state; these flags are not saved with the asset.
    /// </summary>
    [NonSerialized] public bool equipped;
    [NonSerialized] public bool purchased;

    protected override void OnValidate()
    {
        base.OnValidate();

        // Forced off on every validation, so editing it in the inspector has no lasting effect.
        canBeStoryDoubled = false;

        if (nameIdentifier == string.Empty)
        {
            // Uses the name after the first underscore, upper-cased. For example,
            // "Equip_Iron_Sword" gives "ITEM/NAME/IRON_SWORD" and "ITEM/DESC/IRON_SWORD". A name
            // with no underscore is used whole. Replace changes every "NAME" in the key.
            nameIdentifier = "ITEM/NAME/" + name.Substring(name.IndexOf("_") + 1).ToUpper();
            descriptionIdentifier = nameIdentifier.Replace("NAME", "DESC");
        }
    }
}

/// <summary>
/// One attribute change from a piece of equipment; value is an integer amount applied to that
/// attribute type.
/// </summary>
[System.Serializable]
public class AttributeModifier
{
    public AttributeType type;
    public int value;
}
