/*
 * Impact skill that plays its trigger, applies effects and damage to the affected tiles, then
 * slides the caster to the tile GetFirstEmptyTile picks and places it there. Reverse works in
 * place, so the caller's list is left reversed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChargeSkill : ImpactSkill
{
    [SerializeField] private float chargeSpeed = 60;

	public override IEnumerator Cast(Unit caster, Tile targetTile, List<Tile> affectedTiles)
    {
        yield return caster.Actions.PlayAndYieldUntilSync(triggerName);

        // reverse the order so it plays the impact effects back to front
        affectedTiles.Reverse();

        SpawnImpactEffects(impactPrefab, caster, targetTile, affectedTiles);
        DamageManager.ExecuteSkill(caster, targetTile, affectedTiles, this);

        Tile firstEmpty = affectedTiles.GetFirstEmptyTile();

        if(firstEmpty)
        {
            // MoveTowards lands exactly on the target, so the equality test ends the loop;
            // chargeSpeed is in units per second.
            while(caster.transform.position != firstEmpty.transform.position)
            {
                caster.transform.position = Vector3.MoveTowards(caster.transform.position, firstEmpty.transform.position, chargeSpeed * Time.deltaTime);
                yield return null;
            }
            caster.SetOnTile(firstEmpty);
        }

        yield return caster.Anim.WaitForCurrentAnimToFinish();
        yield return YieldReturns.halfSecond;
    }
}
