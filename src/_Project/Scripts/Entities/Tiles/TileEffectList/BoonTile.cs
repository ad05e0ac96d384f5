/*
 * Tile effect that grants the unit stepping on it health, mana or focus, sized by percentage. Its
 * description replaces the [VALUE] placeholder with that percentage, coloured for the boon type.
 * OnStepped has no yield of its own, so the boon applies as soon as it is called. It then returns
 * the base enumerator, so the shared particle, clearing and broadcast steps still run.
 */
using System.Collections;
using UnityEngine;

public class BoonTile : TileEffect
{
    [Range(0, 100)]
    [Tooltip("0 to 100")]
    public float percentage = 25;
    public BoonType boonType;

    public enum BoonType
    {
        Health,
        Mana,
        Focus
    };

    public override string LocalizedDescription
    {
        get
        {
            string desc = base.LocalizedDescription;
            switch (boonType)
            {
                case BoonType.Health:
                    desc = desc.Replace("[VALUE]", DCString.Colorize(string.Format("{0}%", percentage), DCColors.healthColorTag));
                    break;
                case BoonType.Mana:
                    desc = desc.Replace("[VALUE]", DCString.Colorize(string.Format("{0}%", percentage), DCColors.manaColorTag));
                    break;
                case BoonType.Focus:
                    desc = desc.Replace("[VALUE]", DCString.Colorize(string.Format("{0}%", percentage), DCColors.focusTag));
                    break;
            }
            return desc;
        }
    }

    public override IEnumerator OnStepped(Unit unit)
    {
        switch (boonType)
        {
            case BoonType.Health:
                // Health and mana are a share of the unit's maximum, rounded up: MaxHealth 37 at
                // 25 percent gives 9.25, healed as 10.
                unit.Heal(Mathf.CeilToInt(unit.MaxHealth * (percentage / 100f)));
                break;
            case BoonType.Mana:
                unit.RestoreMana(Mathf.CeilToInt(unit.MaxMana * (percentage / 100f)));
                break;
            case BoonType.Focus:
                // Focus is not scaled by any maximum; percentage is used as a flat amount, so 25
                // adds 25 focus.
                unit.AddFocus(Mathf.CeilToInt(percentage), false);
                break;
        }
        return base.OnStepped(unit);
    }
}
