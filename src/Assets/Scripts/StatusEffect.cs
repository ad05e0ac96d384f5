/*
 * Describes one effect on a unit: its type, remaining duration, whether it is permanent, and
 * optionally the unit that caused it. The name, description and icon are looked up by type every
 * time they are read, so nothing is cached. Extension methods check whether a list of effects
 * contains one type or any of several types.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class StatusEffect
{
    public StatusEffectType type;
    public int duration;
    public bool permanent;
    public Unit sourceUnit;

    public string LocalizedName
    {
        get { return LocalizationManager.GetStatusEffectName(type); }
    }

    public string LocalizedDescription
    {
        get { return LocalizationManager.GetStatusEffectDescription(type); }
    }

    public Sprite Icon
    {
        get { return ResourcesLibrary.Instance.GetStatusEffectIcon(type); }
    }

    /// <summary>
    /// Only the type and duration are copied from the modifier; permanent stays false and
    /// sourceUnit stays null.
    /// </summary>
    public StatusEffect(StatusModifier statusModifier)
    {
        this.type = statusModifier.effectType;
        this.duration = statusModifier.duration;
    }
    public StatusEffect(StatusEffectType type, int duration = 0, bool permanent = false)
    {
        this.type = type;
        this.duration = duration;
        this.permanent = permanent;
    }

    /// <summary>
    /// Leaves permanent false and records the unit that caused the effect.
    /// </summary>
    public StatusEffect(StatusEffectType type, int duration, Unit sourceUnit)
    {
        this.type = type;
        this.duration = duration;
        this.sourceUnit = sourceUnit;
    }

    public StatusEffect(StatusEffectType type, int duration, bool permanent, Unit sourceUnit)
    {
        this.type = type;
        this.duration = duration;
        this.permanent = permanent;
        this.sourceUnit = sourceUnit;
    }

    public void Refresh(int newDuration)
    {
        // Keeps the longer of the two durations. A duration of 2 refreshed with 3 becomes 3, but
        // refreshed with 1 it stays 2.
        this.duration = Mathf.Max(this.duration, newDuration);
    }
}


public static class  StatusEffectExtensionMethods
{
    public static bool ContainsAnyOf(this List<StatusEffect> statusEffects, List<StatusEffectType> effectTypes)
    {
        // True if any effect's type appears in effectTypes. If either list is empty, the result is
        // false.
        return statusEffects.Find(effect => { return effectTypes.Contains(effect.type);} ) != null;
    }

    public static bool Contains(this List<StatusEffect> statusEffects, StatusEffectType effectType)
    {
        // Find returns null when no effect has the given type, and the method then returns false.
        return statusEffects.Find(effect => { return effect.type == effectType;} ) != null;
    }
}
