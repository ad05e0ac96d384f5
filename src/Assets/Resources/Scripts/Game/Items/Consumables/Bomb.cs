/*
 * Thrown consumable with separate effects for the unit on the target tile and for units on the
 * other affected tiles. These cover damage, status effects, forced movement and tile effects. It
 * also provides a tooltip preview and a description with values filled into placeholders. Use
 * expects affectedTiles[0] to be the target tile, since every side loop starts at index 1. The
 * inspector fields drive the description, the preview and Use alike.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/Items/Bomb")]
public class Bomb : Consumable
{
    public override string LocalizedDescription
    {
        get
        {
            // Each placeholder token is replaced with a colorized value, and tokens absent from
            // the localized text are left as they are. The duration tokens come from the first
            // entry of each status effect array, and only when that array is non-empty.
            string description = base.LocalizedDescription.Replace("[DMG]", DCString.Colorize(mainDamage, DCColors.mightColorTag));
            description = description.Replace("[SIDEDMG]", DCString.Colorize(sideDamage, DCColors.mightColorTag));
            description = description.Replace("[MAXRANGE]", DCString.Colorize(maxThrowRange, DCColors.whiteTag));
            description = description.Replace("[MAXAOE]", DCString.Colorize(areaOfEffect, DCColors.whiteTag));
            if (mainStatusEffects.Length >= 1)
            {
                description = description.Replace("[DURATION]", DCString.Colorize(mainStatusEffects[0].duration, DCColors.whiteTag));
            }
            if (sideStatusEffects.Length >= 1)
            {
                description = description.Replace("[SIDEDURATION]", DCString.Colorize(sideStatusEffects[0].duration, DCColors.whiteTag));
            }
            description = description.Replace("[FV]", DCString.Colorize(forcedMovement.value, DCColors.whiteTag));
            return description;
        }
    }

    [Header("Main Target Effects")]
    public int mainDamage;
    public StatusEffect[] mainStatusEffects = new StatusEffect[0];
    public TileEffectSpawn mainTileEffectSpawn;

    [Header("Side Target Effects")]
    public int sideDamage;
    public StatusEffect[] sideStatusEffects = new StatusEffect[0];
    public TileEffectSpawn sideTileEffectSpawn;
    public ForcedMovement forcedMovement;

    /// <summary>
    /// True for Push or Pull. Use repeats the same test inline.
    /// </summary>
    public bool HasForcedMovement => forcedMovement.type == MovementType.Push || forcedMovement.type == MovementType.Pull;

    /// <summary>
    /// Preview rows cover only the main-target damage and status effects.
    /// </summary>
    public override void FillPreviewTooltip(BattleTooltip tooltip, Unit receiver)
    {
        // The index advances once per row. With mainDamage 5 and two status effects, rows 0, 1 and
        // 2 are filled. With mainDamage 0, the effects start at row 0.
        int index = 0;

        if (mainDamage > 0)
        {
            tooltip.SetActionRow(index++, DCString.DamageKey, DCString.Colorize(mainDamage, DCColors.mightColorTag));
        }

        for (int i = 0; i < mainStatusEffects.Length; i++)
        {
            StatusEffect statusEffect = mainStatusEffects[i];
            // The shown value starts as the receiver's resistance. Immunity is checked before
            // resistance, and either one forces the value to 100 and adds a key telling which
            // applied.
            int value = DamageManager.GetResistanceTo(receiver, statusEffect.type);
            string padKey = null;
            if (DamageManager.IsImmune(receiver, statusEffect.type))
            {
                value = 100;
                padKey = DCString.ImmuneKey;
            }
            else if (DamageManager.IsResistant(receiver, statusEffect.type))
            {
                value = 100;
                padKey = DCString.ResistanceKey;
            }

            tooltip.SetActionRow(index++, LocalizationManager.GetStatusEffectNameKey(statusEffect.type), DCString.Colorize(statusEffect.duration, DCColors.whiteTag), value, padKey);
        }
    }

    /// <summary>
    /// Nothing is waited on, so all effects apply in the same step the coroutine is first advanced.
    /// </summary>
    public override IEnumerator Use(Unit caster, Tile targetTile, List<Tile> affectedTiles)
    {
        // Without a target tile, only the error is logged and the coroutine ends.
        if (!targetTile)
        {
            Debug.LogError("There's no target tile attached to this item use.");
            yield break;
        }

        // Main effects hit only the unit standing on the target tile. An empty target tile still
        // lets side effects and tile spawns happen.
        Unit unit = targetTile.unit;

        if (unit)
        {
            if (mainDamage > 0)
            {
                DamageManager.SimpleDamageUnit(mainDamage, unit);
            }
            for (int i = 0; i < mainStatusEffects.Length; i++)
            {
                DamageManager.TryToAddStatusEffect(unit, mainStatusEffects[i].type, mainStatusEffects[i].duration);
            }
        }

        if (sideDamage > 0)
        {
            // Starting at 1 skips affectedTiles[0], so the list must hold the target tile first
            // for the main unit to avoid side damage.
            for (int i = 1; i < affectedTiles.Count; i++)
            {
                Unit sideUnit = affectedTiles[i].unit;
                if (sideUnit == null)
                {
                    continue;
                }
                DamageManager.SimpleDamageUnit(sideDamage, sideUnit);
            }
        }

        if (sideStatusEffects.Length != 0)
        {
            for (int i = 1; i < affectedTiles.Count; i++)
            {
                Unit sideUnit = affectedTiles[i].unit;
                if (sideUnit == null)
                {
                    continue;
                }
                for (int j = 0; j < sideStatusEffects.Length; j++)
                {
                    DamageManager.TryToAddStatusEffect(sideUnit, sideStatusEffects[j].type, sideStatusEffects[j].duration);
                }
            }
        }

        if (forcedMovement.type == MovementType.Push || forcedMovement.type == MovementType.Pull)
        {
            for (int i = 1; i < affectedTiles.Count; i++)
            {
                Unit sideUnit = affectedTiles[i].unit;
                if (sideUnit == null)
                {
                    continue;
                }
                // Each side unit's forced movement is given the caster, the target tile as its
                // reference point, and mainDamage.
                DamageManager.TryToExecuteForcedMovement(caster, sideUnit, mainDamage, targetTile, forcedMovement);
            }
        }

        // Tile effects spawn only on tiles that are empty and carry no effect yet, so an existing
        // effect is never replaced.
        if (mainTileEffectSpawn.IsValid() && targetTile.IsEmpty && targetTile.effect == null)
        {
            DamageManager.SpawnTileEffect(targetTile, mainTileEffectSpawn, caster.team);
        }

        if (sideTileEffectSpawn.IsValid())
        {
            for (int i = 1; i < affectedTiles.Count; i++)
            {
                Tile sideTile = affectedTiles[i];
                if (sideTile && sideTile.IsEmpty && sideTile.effect == null)
                {
                    DamageManager.SpawnTileEffect(sideTile, sideTileEffectSpawn, caster.team);
                }
            }
        }

        // The particle appears at the main unit's center when there is one, otherwise at the
        // target tile's look position.
        if (effectParticle)
        {
            if (unit)
            {
                Instantiate(effectParticle, unit.UnitCenter, effectParticle.transform.rotation);
            }
            else if (targetTile)
            {
                Instantiate(effectParticle, targetTile.LookPosition, effectParticle.transform.rotation);
            }
        }
    }
}
