/*
 * Gathers localization keys and string helpers. Most properties return a raw key path such as
 * UI/DAMAGE, which callers turn into display text through Localized, a
 * LocalizationManager.GetString lookup; properties whose names end in String do that lookup
 * themselves on every get, so they return text rather than a key. Colorize puts a value into a
 * DCColors tag, and the Get methods map game enums to localized names or to keys.
 */
using UnityEngine;

public static class DCString  
{
    // This one is a little special because we need to register different Strings based on 
    // where the chaos status sits on the spectrum.
    public const string ChaosNeutralStringKey = "UI/CHAOSSTATUS/NEUTRAL";

    // 'Colorizes' a string.
    // Basically replaces the % symbol in a string with passed in text. Used for adding data values in with the combat log.
    public static string Colorize(this int value, string colorTag)
    {
        // Replace swaps every % in the tag, so a tag with two % shows the number twice.
        return colorTag.Replace("%", Mathf.RoundToInt(value).ToString());
    }

    public static string Colorize (this float value, string colorTag)
    {
        // Rounds before inserting; Mathf.RoundToInt sends halves to the even number, so 12.5f
        // shows as 12 and 13.5f as 14.
        return colorTag.Replace("%", Mathf.RoundToInt(value).ToString());
    }

    public static string Colorize (this string text, string colorTag)
    { 
        // Inserts the text unchanged, so any rich-text markup inside it stays active within the
        // colored span.
        return colorTag.Replace("%", text);
    }

    // Looks the key up in the LocalizationManager.
    public static string Localized(this string key)
    {
        // Extension on string, so a key reads as DamageKey.Localized(); nothing is cached here,
        // each call asks LocalizationManager again.
        return LocalizationManager.GetString(key);
    }

    // Verbs
    //-------------------------------------------

    public static string ApplyChangesKey
    {
        get
        {
            return "UI/APPLYCHANGES";
        }
    }

    /// <summary>
    /// Also used by GetSkillTypeString for Damage and by GetAttributeName for the Value attribute.
    /// </summary>
    public static string DamageKey
    {
        get
        {
            return "UI/DAMAGE";
        }
    }

    /// <summary>
    /// GetSkillTypeString localizes this for Heal.
    /// </summary>
    public static string HealKey
    {
        get
        {
            return "UI/HEAL";
        }
    }

    /// <summary>
    /// GetSkillTypeString localizes this for Summon.
    /// </summary>
    public static string SummonKey
    {
        get
        {
            return "UI/SUMMON";
        }
    }

    public static string AttackKey
    {
        get
        {
            return "UI/ATTACK";
        }
    }

    public static string CleanseKey
    {
        get
        {
            return "UI/CLEANSE";
        }
    }

    public static string ContinueKey
    {
        get
        {
            return "UI/CONTINUE";
        }
    }

    public static string ConfirmKey
    {
        get
        {
            return "UI/CONFIRM";
        }
    }

    public static string YesKey
    {
        get
        {
            return "UI/YES";
        }
    }

    public static string NoKey
    {
        get
        {
            return "UI/NO";
        }
    }

    public static string CancelKey
    {
        get
        {
            return "UI/CANCEL";
        }
    }

    // Targets
    //-------------------------------------------
    public static string AllKey
    {
        get
        {
            return "UI/ALL";
        }
    }

    /// <summary>
    /// Returned localized for TargetFilter.Empty.
    /// </summary>
    public static string EmptyKey
    {
        get
        {
            return "UI/EMPTY";
        }
    }

    public static string OthersKey
    {
        get
        {
            return "UI/OTHERS";
        }
    }

    public static string EnemiesKey
    {
        get
        {
            return "UI/ENEMIES";
        }
    }

    public static string AlliesKey
    {
        get
        {
            return "UI/ALLIES";
        }
    }

    /// <summary>
    /// AllEnemiesKey and AllAlliesKey are separate keys, not built from AllKey plus EnemiesKey or
    /// AlliesKey.
    /// </summary>
    public static string AllEnemiesKey
    {
        get
        {
            return "UI/ALLENEMIES";
        }
    }

    public static string AllAlliesKey
    {
        get
        {
            return "UI/ALLALLIES";
        }
    }

    // AttributeModifier
    //-------------------------------------------
    public static string HealthKey
    {
        get
        {
            return "UI/HEALTH";
        }
    }

    public static string ManaKey
    {
        get
        {
            return "UI/MANA";
        }
    }

    public static string FocusKey
    {
        get
        {
            return "UI/FOCUS";
        }
    }

    /// <summary>
    /// FocusGainKey, ManaDrainKey and LifeStealKey are not used by the mapping methods below.
    /// </summary>
    public static string FocusGainKey
    {
        get
        {
            return "UI/FOCUSGAIN";
        }
    }

    public static string ManaDrainKey
    {
        get
        {
            return "UI/MANADRAIN";
        }
    }

    public static string LifeStealKey
    {
        get
        {
            return "UI/LIFESTEAL";
        }
    }

    public static string MightKey
    {
        get
        {
            return "UI/MIGHT";
        }
    }

    public static string FinesseKey
    {
        get
        {
            return "UI/FINESSE";
        }
    }

    public static string ArmorKey
    {
        get
        {
            return "UI/ARMOR";
        }
    }

    public static string MovementKey
    {
        get
        {
            return "UI/MOVEMENT";
        }
    }

    public static string IgnoreArmorKey
    {
        get
        {
            return "UI/IGNOREARMOR";
        }
    }

    // EffectData
    //-------------------------------------------

    public static string RangeKey
    {
        get
        {
            return "UI/RANGE";
        }
    }

    public static string AreaKey
    {
        get
        {
            return "UI/AREA";
        }
    }

    /// <summary>
    /// Push, Pull, Swap, Teleport and Vortex keys are what GetForcedMovementKey hands back, still
    /// unlocalized.
    /// </summary>
    public static string PushKey
    {
        get
        {
            return "UI/PUSH";
        }
    }

    public static string PullKey
    {
        get
        {
            return "UI/PULL";
        }
    }

    public static string SwapKey
    {
        get
        {
            return "UI/SWAP";
        }
    }

    public static string TeleportKey
    {
        get
        {
            return "UI/TELEPORT";
        }
    }

    public static string VortexKey
    {
        get
        {
            return "UI/VORTEX";
        }
    }

    // TomeButton
    //-------------------------------------------

    public static string DeciperKey
    {
        get
        {
            return "UI/DECIPHER";
        }
    }

    public static string DeciperAmountKey
    {
        get
        {
            return "UI/DECIPHERAMOUNT";
        } 
    }

    public static string DisenchantKey
    {
        get
        {
            return "UI/DISENCHANT";
        }
    }

    public static string DisenchantAmountKey
    {
        get
        {
            return "UI/DISENCHANTAMOUNT";
        } 
    }

    // TotalCogni
    //--------------------------------------

    public static string TotalCogniKey
    {
        get
        {
            return "UI/TOTALCOGNI";
        }
    }

    // ItemTome
    //-------------------------------------------

    public static string CostKey
    {
        get
        {
            return "UI/COST";
        }
    }

    public static string ManaCostKey
    {
        get
        {
            return "UI/MANACOST";
        }
    }

    public static string HealthCostKey
    {
        get
        {
            return "UI/HEALTHCOST";
        }
    }

    public static string FocusCostKey
    {
        get
        {
            return "UI/FOCUSCOST";
        }
    }

    // SkillSlot
    //-------------------------------------------
    public static string ValueKey
    {
        // UI/VALUE is not the label GetAttributeName gives AttributeType.Value, which comes from
        // DamageKey.
        get
        {
            return "UI/VALUE";
        }
    }

    // SkillTome
    //-------------------------------------------
    public static string OwnedKey
    {
        get
        {
            return "UI/OWNED";
        }
    }

    public static string EquippedKey
    {
        get
        {
            return "UI/EQUIPPED";
        }
    }

    // SkillTomeCost
    //-------------------------------------------
    public static string CogniCostKey
    {
        get
        {
            return "UI/COGNICOST";
        }
    }

    public static string RemainingCogniKey
    {
        get
        {
            return "UI/REMAININGCOGNI";
        }
    }

    /// <summary>
    /// Singular and plural forms are separate keys, such as TomeDecipheredKey and
    /// TomesDecipheredKey; nothing here picks one by count.
    /// </summary>
    public static string TomeDecipheredKey
    {
        get
        {
            return "UI/TOMEDECIPHERED";
        }
    }

    public static string TomesDecipheredKey
    {
        get
        {
            return "UI/TOMESDECIPHERED";
        }
    }

    public static string TomeDisenchantedKey
    {
        get
        {
            return "UI/TOMEDISENCHANTED";
        }
    }

    public static string ItemCraftedKey
    {
        get
        {
            return "UI/ITEMCRAFTED";
        }
    }

    public static string ItemsCraftedKey
    {
        get
        {
            return "UI/ITEMSCRAFTED";
        }
    }

    public static string GreaterSkillKey
    {
        get
        {
            return "UI/GREATERSKILL";
        }
    }

    // SpecialCostButton
    //-------------------------------------------
    public static string ChaosKey
    {
        get
        {
            return "UI/CHAOS";
        }
    }

    public static string OrderKey
    {
        get
        {
            return "UI/ORDER";
        }
    }

    // SKillPanel
    //-------------------------------------------
    public static string DurationKey
    {
        get
        {
            return "UI/DURATION";
        }
    }

    // CraftPanel
    //-------------------------------------------
    public static string ItemKey
    {
        get
        {
            return "UI/ITEM";
        }
    }

    public static string ItemsKey
    {
        get
        {
            return "UI/ITEMS";
        }
    }

    public static string ScribeKey
    {
        get
        {
            return "UI/SCRIBE";
        }
    }

    public static string CrafterKey
    {
        get
        {
            return "UI/CRAFTER";
        }
    }

    /// <summary>
    /// Unlike the Key properties, this calls LocalizationManager on every get and returns display
    /// text, so each read reflects what LocalizationManager returns at that moment.
    /// </summary>
    public static string ItemsDescriptionString
    {
        get
        {
            return LocalizationManager.GetString("UI/ITEMSDESC");
        }
    }

    // GuardButton

    public static string GuardKey
    {
        get
        {
            return "UI/GUARD";
        }
    }

    /// <summary>
    /// Returns a key, while the move, end-phase, speed and options entries below return already
    /// localized text.
    /// </summary>
    public static string GuardDescriptionKey
    {
        get
        {
            return "UI/GUARDDESC";
        }
    }

    public static string GreaterGuardKey
    {
        get
        {
            return "UI/GREATERGUARD";
        }
    }

    public static string GreaterGuardDescriptionKey
    {
        get
        {
            return "UI/GREATERGUARDDESC";
        }
    }

    /// <summary>
    /// Localized on each get; calling Localized on the result would treat the text itself as a key.
    /// </summary>
    public static string MoveString
    {
        get
        {
            return LocalizationManager.GetString("UI/MOVE");
        }
    }

    public static string MoveDescriptionString
    {
        get
        {
            return LocalizationManager.GetString("UI/MOVEDESC");
        }
    }

    public static string EndPhaseString
    {
        get
        {
            return LocalizationManager.GetString("UI/ENDPHASE");
        }
    }

    public static string EndPhaseDescriptionString
    {
        get
        {
            return LocalizationManager.GetString("UI/ENDPHASEDESC");
        }
    }

    public static string SpeedToggleString
    {
        get
        {
            return LocalizationManager.GetString("UI/SPEEDTOGGLE");
        }
    }

    public static string SpeedToggleDescriptionString
    {
        get
        {
            return LocalizationManager.GetString("UI/SPEEDTOGGLEDESC");
        }
    }

    public static string OptionsString
    {
        get
        {
            return LocalizationManager.GetString("UI/OPTIONS");
        }
    }

    public static string OptionsDescriptionString
    {
        get
        {
            return LocalizationManager.GetString("UI/OPTIONSDESC");
        }
    }

    /// <summary>
    /// A localized string, while the neighbouring ImmuneKey and ResistanceKey return keys.
    /// </summary>
    public static string ResistedString
    {
        get
        {
            return LocalizationManager.GetString("UI/RESISTED");
        }
    }

    /// <summary>
    /// Distinct from ImmunityKey below; the two point at different key paths.
    /// </summary>
    public static string ImmuneKey
    {
        get
        {
            return "UI/IMMUNE";
        }
    }

    public static string ResistanceKey
    {
        get
        {
            return "UI/RESISTANCE";
        }
    }

    // StatusEffectPanel
    //-------------------------------------------
    public static string StatusResKey
    {
        get
        {
            return "UI/STATUSRES";
        }
    }

    public static string ImmunityKey
    {
        get
        {
            return "UI/IMMUNITY";
        }
    }

    // Extra
    public static string TargetsKey
    {
        get
        {
            return "UI/TARGETS";
        }
    }

    public static string SelfKey
    {
        get
        {
            return "UI/SELF";
        }
    }

    // AttackCombatText
    //-------------------------------------------
    public static string BackstabString
    {
        // Combat text strings here are looked up on each get and come back localized.
        get
        {
            return LocalizationManager.GetString("UI/BACKSTAB");
        }
    }

    public static string TeamAttackString
    {
        get
        {
            return LocalizationManager.GetString("UI/TEAMATTACK");
        }
    }

    public static string PackAttackString
    {
        get
        {
            return LocalizationManager.GetString("UI/PACKATTACK");
        }
    }

    public static string GlancedString
    {
        get
        {
            return LocalizationManager.GetString("UI/GLANCED");
        }
    }

    public static string CriticalString
    {
        get
        {
            return LocalizationManager.GetString("UI/CRITICAL");
        }
    }

    /// <summary>
    /// Localizes the name of the three listed skill types.
    /// </summary>
    public static string GetSkillTypeString (SkillType skillType)
    {
        switch (skillType)
        {
            case SkillType.Damage:
            {
                // DamageKey.Localized() is the same call as
                // LocalizationManager.GetString(DamageKey), the form GetAttributeName uses.
                return DamageKey.Localized();
            }
            case SkillType.Heal:
            {
                return HealKey.Localized();
            }
            case SkillType.Summon:
            {
                return SummonKey.Localized();
            }
        }
        // Unlisted types return the enum name with a leading asterisk, not localized; a value
        // named X becomes *X.
        return "*" + skillType.ToString();
    }

    /// <summary>
    /// Resolves a display name for an attribute through LocalizationManager.
    /// </summary>
    public static string GetAttributeName (AttributeType type)
    {
        switch (type)
        {
            case AttributeType.Health:
            {
                return LocalizationManager.GetString(DCString.HealthKey);
            }
            case AttributeType.Mana:
            {
                return LocalizationManager.GetString(DCString.ManaKey);
            }
            case AttributeType.Might:
            {
                return LocalizationManager.GetString(DCString.MightKey);
            }
            case AttributeType.Finesse:
            {
                return LocalizationManager.GetString(DCString.FinesseKey);
            }
            case AttributeType.Armor:
            {
                return LocalizationManager.GetString(DCString.ArmorKey);
            }
            case AttributeType.StatusRes:
                return LocalizationManager.GetString(DCString.StatusResKey);
            case AttributeType.GlanceChance:
                // The only key in this method written inline; no property here holds it.
                return LocalizationManager.GetString("UI/MISSCHANCE");
            case AttributeType.Movement:
            {
                return LocalizationManager.GetString(DCString.MovementKey);
            }
            case AttributeType.Value:
            {
                // The Value attribute is labelled with the Damage text.
                return LocalizationManager.GetString(DCString.DamageKey);
            }
        }
        // Unlisted attributes return this English literal instead of a localized name.
        return "NOT FOUND";
    }

    /// <summary>
    /// Localizes the name of an effect's target filter.
    /// </summary>
    public static string GetTargetFilterString (TargetFilter effectTargetFilter)
    {
        switch (effectTargetFilter)
        {
            case TargetFilter.All:
            {
                return DCString.AllKey.Localized();
            }
            case TargetFilter.Allies:
            {
                return DCString.AlliesKey.Localized();
            }
            case TargetFilter.Enemies:
            {
                return DCString.EnemiesKey.Localized();
            }
            case TargetFilter.Empty:
            {
                return DCString.EmptyKey.Localized();
            }
            case TargetFilter.Others:
            {
                return DCString.OthersKey.Localized();
            }
            default:
                // Any other filter value shows the All text, the same as TargetFilter.All.
                return AllKey.Localized();
        }
    }

    /// <summary>
    /// Returns a key, not text; callers must localize the result.
    /// </summary>
    public static string GetForcedMovementKey(MovementType type)
    {
        switch (type)
        {
            case MovementType.Push:
                return PushKey;
            case MovementType.Pull:
                return PullKey;
            case MovementType.Swap:
                return SwapKey;
            case MovementType.Teleport:
                return TeleportKey;
            case MovementType.Vortex:
                return VortexKey;
        }
        // Unmatched types get this literal, which is not one of the UI/ keys defined here.
        return "NoKeySelected";
    }
}
