/*
 * Tile effect that damages the unit stepping on it, pushes units on neighbouring tiles and applies
 * its configured status effects, then returns the base OnStepped for the shared particle, clearing
 * and broadcast. Its description replaces [VALUE] with the damage and [SDn] with the duration of
 * statusEffects[n].
 */
using System.Collections;

using UnityEngine;

public class HazardTile : TileEffect
{
    public int damage;
    public StatusEffect[] statusEffects;
    public ForcedMovement forcedMovement;

    public override string LocalizedDescription
    {
        get
        {
            string desc = base.LocalizedDescription;
            desc = desc.Replace("[VALUE]", DCString.Colorize(damage, DCColors.mightColorTag));
            for (int i = 0; i < statusEffects.Length; i++)
            {
                // Index i fills placeholder [SD0], [SD1] and so on, so the description text must
                // number its placeholders in the same order as statusEffects.
                desc = desc.Replace(string.Format("[SD{0}]", i), DCString.Colorize(statusEffects[i].duration, DCColors.whiteTag));
            }
            return desc;
        }
    }

    public override IEnumerator OnStepped(Unit steppingUnit)
    {
        Objective o;
        // A player unit stepping on any hazard reports the tile-damage objective with false, even
        // when damage is 0.
        if (steppingUnit.team == Team.Player && Objectives.TryGetObjective(ObjectiveType.DontTakeDamageFromATileEffect, out o))
        {
            Objectives.TryToCompleteObjective(o, false);
        }
        if (damage > 0)
        {
            DamageManager.SimpleDamageUnit(damage, steppingUnit, true);
        }
        if (forcedMovement.type != MovementType.None)
        {
            // Units on neighbouring tiles are pushed by forcedMovement.value along the direction
            // from ownerTile to their own tile; empty tiles are skipped.
            foreach (Tile surroundingTile in RangeFinder.GetTilesAroundTarget(ownerTile, 1, 1, true, true))
            {
                if (!surroundingTile.IsEmpty)
                {
                    DamageManager.TryToPushUnit(surroundingTile.unit, forcedMovement.value, ownerTile.GetDirection(surroundingTile));
                }
            }
        }
        if (statusEffects.Length > 0)
        {
            foreach (StatusEffect effect in statusEffects)
            {
                DamageManager.TryToAddStatusEffect(steppingUnit, effect.type, effect.duration);
            }
        }
        return base.OnStepped(steppingUnit);
    }
}
