/*
 * Holds shared Color values and rich-text color tags, plus lookups that map a SkillType, a Skill
 * or an AttributeType to one of them. Tag strings carry a % placeholder that DCString.Colorize
 * fills with a value, so a tag from here is normally passed to Colorize. Every lookup falls back
 * to white or whiteTag for input it does not list.
 */
using UnityEngine;

// A place to reference all our colors together. Also a few auxillary functions for getting combat text colors.
public static class DCColors 
{
    /// <summary>
    /// Each tag wraps % in a rich-text color element; Colorize with the value 12 and mightColorTag
    /// returns &lt;color=#FF0000&gt;12&lt;/color&gt;.
    /// </summary>
    public static readonly string mightColorTag = "<color=#FF0000>%</color>";
    public static readonly string finesseColorTag = "<color=#008AFF>%</color>";
    public static readonly string armorColorTag = "<color=#FFE600>%</color>";
    public static readonly string healthColorTag = "<color=#60F18CFF>%</color>";
    public static readonly string manaColorTag = "<color=#29AFB2FF>%</color>";
    public static readonly string purpleTag = "<color=#F160E7FF>%</color>";
    public static readonly string expTag = "<color=#EC8412FF>%</color>";
    public static readonly string whiteTag = "<color=#FFFFFFFF>%</color>";
    public static readonly string chaosTag = "<color=#BD4B22FF>%</color>";
    /// <summary>
    /// Uses the same hex value as manaColorTag.
    /// </summary>
    public static readonly string orderTag = "<color=#29AFB2FF>%</color>";
    public static readonly string focusTag = "<color=#E65C2E>%</color>";
    public static readonly string lightBrownTag = "<color=#DDC19AFF>%</color>";

    public static readonly Color normalTextColor = new Color(0.91f, 0.76f, 0.62f);
    public static readonly Color burntTextColor = new Color(0.84f, 0.6f, 0.3f);

    // Unit Colors
    public static readonly Color unitShadowColor = new Color(0.0f, 0.0f, 0.0f, 0.25f);
    public static readonly Color unitClear = new Color(1f, 1f, 1f, 0f);
    public static readonly Color unitWhite = new Color(1f, 1f, 1f, 0.5f);
    /// <summary>
    /// Unit colors all use 0.5 alpha; channels written as n/255 convert byte values, so 60f / 255f
    /// is about 0.235.
    /// </summary>
    public static readonly Color unitOrange = new Color(1, 60f / 255f, 0f, 0.5f);
    public static readonly Color unitRed = new Color(1, 25f / 255f, 0f, 0.5f);
    public static readonly Color unitBlue = new Color(0, 200f / 255f, 1f, 0.5f);
    public static readonly Color unitPurple = new Color(1, 0, 200f / 255f, 0.5f);
    public static readonly Color unitGreen = new Color(0, 1, 45f / 255f, 0.5f);
    public static readonly Color unitYellow = new Color(1, 220f / 255f, 0, 0.5f);

    // Combat Text Colors
    public static readonly Color healthColor = new Color(0.38f, 0.95f, 0.55f);
    public static readonly Color manaColor = new Color(0.17f, 0.68f, 0.69f);
    public static readonly Color focusColor = new Color(1f, 0.3581151f, 0.1790576f);
    public static readonly Color mightColor = new Color(1f, 0f, 0f);
    public static readonly Color finesseColor = new Color(0f, 0.54f, 1f);
    public static readonly Color armorColor = new Color(1f, 0.9f, 0f);

    // Generic Colors
    public static readonly Color darkGray = new Color(0.1f, 0.1f, 0.1f);
    public static readonly Color lightGray = new Color(0.8f, 0.8f, 0.8f, 1f);
    public static readonly Color lightBrown = new Color(0.71f, 0.49f, 0.33f);

    // Bar Colors
    public static readonly Color healthBarGreen = new Color(0x34, 0x82, 0x4C, 0xFF) / 255f;
    /// <summary>
    /// Red channel is 0.9 / 1.53, about 0.588; alpha defaults to 1.
    /// </summary>
    public static readonly Color healthBarCritical = new Color(0.9f / 1.53f, 0, 0);
    public static readonly Color focusBarOrange = new Color(0.75f, 0.3f, 0.15f);
    public static readonly Color focusBarFilled = new Color(1f, 0.55f, 0f);

    // Tile Colors
    public static readonly Color tileWhite = new Color(0, 0, 0, 38f/255);
    /// <summary>
    /// The remaining tile colors share 150/255 (about 0.588) alpha; tileTeamAttack and poison are
    /// opaque.
    /// </summary>
    public static readonly Color tileYellow = new Color(230f/255, 226f/255, 72f/255, 150f/255);
    public static readonly Color tileBlue = new Color(77f/255, 102f/255, 230f/255, 150f/255);
    public static readonly Color tileRed = new Color(204f/255, 77f/255, 77f/255, 150f/255);
    public static readonly Color tileGreen = new Color(77f/255, 230f/255, 102f/255, 150f/255);
    public static readonly Color tileTeamAttack= new Color(0.75f, 0.05f, 0);
    public static readonly Color poison = new Color(0.54f, 0.16f, 0.88f);

    // Arrow Colors
    public static readonly Color facingGreen = new Color(0.3f, 0.9f, 0.4f, 1);
    public static readonly Color facingBlue = new Color(0.3f, 0.4f, 0.9f, 1);

    // Portrait colors
    public static readonly Color portraitHighlight = Color.yellow;
    public static readonly Color portraitBlue = new Color(0.12f, 0.7f, 1);
    public static readonly Color portraitRed = new Color(0.9f, 0.1f, 0.1f);

    // Miscellaneous Colors
    public static readonly Color invisible = new Color(1, 1f, 1f, 0);
    /// <summary>
    /// Same values as unitWhite: white at half alpha.
    /// </summary>
    public static readonly Color transparent = new Color(1, 1, 1, 0.5f);
    public static readonly Color chaosColor = new Color(0.75f, 0.29f, 0.13f);
    public static readonly Color orderColor = new Color(0.16f, 0.68f, 0.68f);

    /// <summary>
    /// Picks a color by skill type: Damage gets mightColor, Heal gets healthColor, and Summon or
    /// any unlisted type gets white.
    /// </summary>
    public static Color GetSkillValueColor (SkillType skillType)
    {
        switch (skillType)
        {
            case SkillType.Damage:
            {
                return mightColor;
            }
            case SkillType.Heal:
            {
                return healthColor;
            }
            case SkillType.Summon:
            {
                return Color.white;
            }
        }
        return Color.white;
    }

    /// <summary>
    /// Picks by the attribute of the skill's valueModifier, ignoring skill type, so a Damage skill
    /// whose modifier attribute is Finesse gets finesseColor.
    /// </summary>
    public static Color GetSkillValueColor(Skill skill)
    {
        switch (skill.valueModifier.attribute)
        {
            case AttributeType.Might:
            {
                return mightColor;
            }
            case AttributeType.Finesse:
            {
                return finesseColor;
            }
            case AttributeType.Armor:
            {
                return armorColor;
            }
            case AttributeType.Health:
            {
                return healthColor;
            }
            case AttributeType.Mana:
            {
                return manaColor;
            }
            // Attributes without a case, such as StatusRes or Movement, get white.
            default:
            {
                return Color.white;
            }
            
        }
    }

    /// <summary>
    /// Extension method, so it can be called as skill.GetSkillValueColorTag(); same attribute
    /// mapping as the Color overload, but returning tags.
    /// </summary>
    public static string GetSkillValueColorTag (this Skill skill)
    {
        switch (skill.valueModifier.attribute)
        {
            case AttributeType.Might:
                {
                    return mightColorTag;
                }
            case AttributeType.Finesse:
                {
                    return finesseColorTag;
                }
            case AttributeType.Armor:
                {
                    return armorColorTag;
                }
            case AttributeType.Health:
                {
                    return healthColorTag;
                }
            case AttributeType.Mana:
                {
                    return manaColorTag;
                }
            default:
                {
                    // Breaking out lands on the whiteTag return below.
                    break;
                }
        }
        return whiteTag;
    }

    /// <summary>
    /// Tag counterpart of the SkillType color lookup: Damage, Heal, then whiteTag for Summon and
    /// anything else.
    /// </summary>
    public static string GetSkillValueColorTag(SkillType skillType)
    {
        switch (skillType)
        {
            case SkillType.Damage:
            {
                return mightColorTag;
            }
            case SkillType.Heal:
            {
                return healthColorTag;
            }
            case SkillType.Summon:
            {
                return whiteTag;
            }
        }
        return whiteTag;
    }

    /// <summary>
    /// Same tag mapping as the Skill extension, taken straight from an AttributeType; unlisted
    /// attributes get whiteTag.
    /// </summary>
    public static string GetAttributeColorTag (AttributeType type)
    {
        switch (type)
        {
            case AttributeType.Might:
                {
                    return DCColors.mightColorTag;
                }
            case AttributeType.Finesse:
                {
                    return DCColors.finesseColorTag;
                }
            case AttributeType.Armor:
                {
                    return DCColors.armorColorTag;
                }
            case AttributeType.Health:
                {
                    return DCColors.healthColorTag;
                }
            case AttributeType.Mana:
                {
                    return DCColors.manaColorTag;
                }

        }
        return whiteTag;
    }
}
