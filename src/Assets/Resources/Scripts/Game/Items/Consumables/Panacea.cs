/*
 * Consumable that works through each unit on the affected tiles. For each one it plays a sound and
 * an optional particle, removes all cleansable status effects, and pauses a quarter second. Menu
 * use is disabled and MenuUse does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Panacea : Consumable
{
    public override void FillPreviewTooltip(BattleTooltip tooltip, Unit receiver)
    {
        tooltip.SetActionRow(0, "UI/CLEANSE");
    }

    public override IEnumerator Use(Unit caster, Tile targetTile, List<Tile> tiles)
    {
        List<Unit> units = tiles.GetUnits();
        foreach (var unit in units)
        {
            AudioManager.PlayClip(audioClip);
            if (effectParticle)
            {
                Instantiate(effectParticle, unit.UnitCenter, effectParticle.transform.rotation);
            }
            DamageManager.RemoveCleansableEffects(unit);
            yield return YieldReturns.quarterSecond;
        }
    }

    public override bool CanBeMenuUsed(Unit unit)
    {
        return false;
    }
    public override void MenuUse(Unit unit)
    {
    }
}
