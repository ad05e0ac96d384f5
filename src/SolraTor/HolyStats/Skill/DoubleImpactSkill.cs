/*
 * Plays the caster's skill animation and spawns two rounds of impact effects on the affected
 * tiles, one at each of two animation sync points. Damage is applied only after the second round.
 * DelayedExecute resolves the same skill without waiting on any animation, using only the first
 * prefab, and places tile effects before damage is applied.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[CreateAssetMenu(menuName = "Skills/Double Impact")]
public class DoubleImpactSkill : Skill
{
	public GameObject firstImpactPrefab;
	public GameObject secondImpactPrefab;

	public override IEnumerator Cast(Unit caster, Tile targetTile, List<Tile> affectedTiles)
	{
		yield return caster.Actions.PlayAndYieldUntilSync(triggerName);

		if (firstImpactPrefab)
		{
			SpawnImpactEffects(firstImpactPrefab, caster, targetTile, affectedTiles);
		}

		// This is the second sync point of the same animation. The second impact and the damage
		// land here, so either prefab can be left empty without changing the timing.
		yield return caster.Actions.WaitForAnimSync();

		if (secondImpactPrefab)
		{
			SpawnImpactEffects(secondImpactPrefab, caster, targetTile, affectedTiles);
		}

		DamageManager.ExecuteSkill(caster, targetTile, affectedTiles, this);
		yield return caster.Anim.WaitForCurrentAnimToFinish();
		yield return YieldReturns.halfSecond;
	}

	public override IEnumerator DelayedExecute(Unit caster, Tile targetTile, List<Tile> affectedTiles)
	{
		SpawnImpactEffects(firstImpactPrefab, caster, targetTile, affectedTiles);

		if (HasTileEffectSpawn)
		{
			foreach (Tile tile in affectedTiles)
			{
				if (!tile.effect)
				{
					TileEffect newTileEffect = Instantiate(tileEffectSpawn.tileEffect);

					tile.SetEffect(newTileEffect);
					newTileEffect.duration = tileEffectSpawn.duration;
					newTileEffect.team = caster.team;
					BattleManager.Instance.tileEffects.Add(newTileEffect);
				}
			}
		}

		DamageManager.ExecuteSkill(caster, targetTile, affectedTiles, this);
		yield break;
	}
}
