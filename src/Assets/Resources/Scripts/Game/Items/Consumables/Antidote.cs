/*
 * Consumable that works through each unit on the affected tiles in turn. For each one it plays a
 * sound and a particle, then removes one status effect whose type is listed in
 * DamageManager.resistRemovedEffects. It waits a quarter second before the next unit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Antidote : Consumable
{
    public override void FillPreviewTooltip(BattleTooltip tooltip, Unit receiver)
    {
        tooltip.SetActionRow(0, "UI/REMOVESTATUS");
    }

    public override IEnumerator Use(Unit caster, Tile targetTile, List<Tile> tiles)
    {
        List<Unit> units = tiles.GetUnits();
        foreach (var unit in units)
        {
            AudioManager.PlayClip(audioClip);
            Instantiate(effectParticle, unit.UnitCenter, effectParticle.transform.rotation);
            // Only the first matching effect's type is passed to RemoveEffect, so effects of other
            // listed types stay on the unit.
            StatusEffect statusEffect = unit.statusEffects.Find(effect => DamageManager.resistRemovedEffects.Contains(effect.type));
            if (statusEffect != null)
            {
                DamageManager.RemoveEffect(unit, statusEffect.type);
            }
            yield return YieldReturns.quarterSecond;
        }
    }
}
