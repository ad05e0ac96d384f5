/*
 * Consumable that applies every status effect type in its list, all with the same duration, to
 * each unit on the affected tiles, one unit per quarter second. The preview lists one row per
 * effect with that duration and a value of 100, and the description fills [DURATION]. Menu use is
 * turned off and MenuUse does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EffectsConsumable : Consumable
{
    public List<StatusEffectType> effects;

    public override string LocalizedDescription
    {
        get
        {
            return base.LocalizedDescription.Replace("[DURATION]", DCString.Colorize(duration, DCColors.whiteTag));
        }
    }

    public int duration = 3;

    public override void FillPreviewTooltip(BattleTooltip tooltip, Unit receiver)
    {
        for (int i = 0; i < effects.Count; i++)
        {
            // The row index equals the list index, so rows start at 0 and an empty list shows no
            // rows.
            tooltip.SetActionRow(i, LocalizationManager.GetStatusEffectNameKey(effects[i]), duration.ToString(), 100);
        }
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
            for (int i = 0; i < effects.Count; i++)
            {
                DamageManager.TryToAddStatusEffect(unit, effects[i], duration);
            }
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
