/*
 * Hits the affected tiles like an impact skill, then puts a new obstacle unit on each affected
 * tile that is empty and has no tile effect. Each obstacle is flipped the same way as the caster.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GroundCrack : ImpactSkill
{
	public Unit obstacle;

	public override IEnumerator Cast(Unit caster, Tile targetTile, List<Tile> affectedTiles)
	{
		yield return caster.Actions.PlayAndYieldUntilSync(triggerName);

		SpawnImpactEffects(impactPrefab, caster, targetTile, affectedTiles);

		DamageManager.ExecuteSkill(caster, targetTile, affectedTiles, this);

		// Damage runs before this loop, so the new obstacles are never hit by the same cast.
		foreach (Tile tile in affectedTiles)
		{
			if (tile.IsEmpty && tile.effect == null) // Unity overrides the null operator
			{
				Unit newObstacle = UnitFactory.CreateUnit(obstacle);

				newObstacle.SetOnTile(tile);
				newObstacle.SpriteRenderer.flipX = caster.SpriteRenderer.flipX;
			}
		}

		yield return caster.Anim.WaitForCurrentAnimToFinish();
		yield return YieldReturns.halfSecond;
	}
}
