/*
 * Consumable that goes through every affected tile holding a unit. For each one it plays a sound
 * and an optional particle, waits one second, then removes all dispellable effects from that unit
 * before moving on. It reports that it cannot be used from the menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Dispeller : Consumable
{
    public override void FillPreviewTooltip(BattleTooltip tooltip, Unit receiver)
    {
        tooltip.SetActionRow(0, "UI/DISPELL");
    }

    public override IEnumerator Use(Unit caster, Tile targetTile, List<Tile> tiles)
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            Unit unit = tiles[i].unit;
            if (unit == null)
            {
                continue;
            }
            AudioManager.PlayClip(audioClip);
            if (effectParticle)
            {
                Instantiate(effectParticle, unit.UnitCenter, effectParticle.transform.rotation);
            }
            yield return YieldReturns.oneSecond;
            DamageManager.RemoveAllDispellableEffects(unit);
        }
    }

    public override bool CanBeMenuUsed(Unit unit)
    {
        return false;
    }
}
