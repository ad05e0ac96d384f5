/*
 * Consumable that fully restores health and mana. From the menu it applies directly; in battle,
 * each unit on the affected tiles gets its own coroutine. The description and preview show the
 * localized health and mana names in their colors rather than numbers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Elixir : Consumable
{
    public override string LocalizedDescription
    {
        get
        {
            return base.LocalizedDescription.Replace("[HEALTH]", DCString.Colorize(DCString.HealthKey.Localized(), DCColors.healthColorTag)).Replace("[MANA]", DCString.Colorize(DCString.ManaKey.Localized(), DCColors.manaColorTag));
        }
    }
    public override void FillPreviewTooltip(BattleTooltip tooltip, Unit receiver)
    {
        string value = DCString.Colorize(DCString.HealthKey.Localized(), DCColors.healthColorTag) + "/" + DCString.Colorize(DCString.ManaKey.Localized(), DCColors.manaColorTag);
        tooltip.SetActionRow(0, LocalizationManager.GetString("UI/FULLHEAL"), value);
    }

    public override void MenuUse(Unit unit)
    {
        unit.Heal(unit.MaxHealth);
        unit.RestoreMana(unit.MaxMana);
    }

    public override IEnumerator Use(Unit caster, Tile targetTile, List<Tile> tiles)
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            Unit unit = tiles[i].unit;
            if (unit != null)
            {
                // Each effect runs as a coroutine on its unit, so all units are restored side by
                // side and Use ends at once without waiting for them.
                unit.StartCoroutine(DoEffect(unit));
            }
        }
        yield break;
    }

    private IEnumerator DoEffect(Unit unit)
    {
        AudioManager.PlayClip(audioClip);
        Instantiate(effectParticle, unit.transform.position, effectParticle.transform.rotation);
        yield return YieldReturns.halfSecond;
        // Health is restored half a second after the particle, and mana half a second after
        // health.
        unit.Heal(unit.MaxHealth);
        yield return YieldReturns.halfSecond;
        unit.RestoreMana(unit.MaxMana);
    }

    public override bool CanBeMenuUsed(Unit unit)
    {
        // Menu use is allowed when either health or mana is below its maximum.
        return unit.Health != unit.MaxHealth || unit.Mana != unit.MaxMana;
    }
}
