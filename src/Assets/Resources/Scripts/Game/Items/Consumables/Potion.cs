/*
 * Consumable that heals by restoreValue, either from the menu or to each unit on the affected
 * tiles. In battle each unit gets a sound, a particle and a green light flash, the heal lands one
 * second later, and a further quarter second passes before the next tile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Potion : Consumable
{
    public int restoreValue;

    public override string LocalizedDescription
    {
        get
        {
            return base.LocalizedDescription.Replace("[VALUE]", DCString.Colorize(restoreValue.ToString(), DCColors.healthColorTag));
        }
    }

    public override void MenuUse(Unit unit)
    {
        unit.Heal(restoreValue);
    }

    public override void FillPreviewTooltip(BattleTooltip tooltip, Unit receiver)
    {
        tooltip.SetActionRow(0, DCString.HealKey, DCString.Colorize(restoreValue, DCColors.healthColorTag));
    }

    public override IEnumerator Use(Unit caster, Tile targetTile, List<Tile> tiles)
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            Unit unit = tiles[i].unit;
            if (unit != null)
            {
                AudioManager.PlayClip(audioClip);
                // The particle spawns at the tile's position, not at the unit's center.
                Instantiate(effectParticle, tiles[i].transform.position, effectParticle.transform.rotation);
                AuraLights.Instance.FlashColor(Color.green);
                yield return YieldReturns.oneSecond;
                unit.Heal(restoreValue);
                yield return YieldReturns.quarterSecond;
            }
        }
    }

    public override bool CanBeMenuUsed(Unit unit)
    {
        // Menu use is offered only while health is below its maximum.
        return unit.Health != unit.MaxHealth;
    }
}
