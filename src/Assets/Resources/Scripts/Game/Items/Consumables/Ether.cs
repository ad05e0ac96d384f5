/*
 * Consumable that restores a fixed amount of mana, set in restoreValue, either to a unit from the
 * menu or to each unit on the affected tiles in battle. In battle each unit gets a sound, a
 * particle and a cyan light flash, then the mana one second later. A quarter-second pause follows
 * before the next tile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Ether : Consumable
{
    public int restoreValue;

    public override string LocalizedDescription
    {
        get
        {
            return base.LocalizedDescription.Replace("[VALUE]", DCString.Colorize(restoreValue.ToString(), DCColors.finesseColorTag));
        }
    }

    public override void MenuUse(Unit unit)
    {
        unit.RestoreMana(restoreValue);
    }

    public override void FillPreviewTooltip(BattleTooltip tooltip, Unit receiver)
    {
        tooltip.SetActionRow(0, DCString.ManaKey, DCString.Colorize(restoreValue, DCColors.manaColorTag));
    }

    public override IEnumerator Use(Unit caster, Tile targetTile, List<Tile> tiles)
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            if (tiles[i].unit)
            {
                AudioManager.PlayClip(audioClip);
                // The particle spawns at the tile's position, not at the unit's center.
                Instantiate(effectParticle, tiles[i].transform.position, effectParticle.transform.rotation);
                AuraLights.Instance.FlashColor(Color.cyan);
                yield return YieldReturns.oneSecond;
                tiles[i].unit.RestoreMana(restoreValue);
                yield return YieldReturns.quarterSecond;
            }
        }

    }

    public override bool CanBeMenuUsed(Unit unit)
    {
        // Menu use is offered only when mana is below its maximum.
        return unit.Mana != unit.MaxMana;
    }
}
