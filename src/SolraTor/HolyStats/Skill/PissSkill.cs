/*
 * Draws a stream from the caster to the target tile, then puts a pool on the tile at the next sync
 * point. A line of poofs then runs along the stream, after which the pool bursts, is removed, and
 * the skill is applied. The stream starts from an offset in the caster's local space, chosen by
 * whether the caster faces up. FireTrailRoutine computes that start point the same way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PissSkill : ImpactSkill
{
	public Vector3 pissTrailUpOffset;
	public Vector3 pissTrailDownOffset;
	public GameObject pissTrailPrefab;
	public GameObject pissPoolPrefab;
	public GameObject trailPoofPrefab;
	public GameObject poolBurstPrefab;

	public override IEnumerator Cast(Unit caster, Tile targetTile, List<Tile> affectedTiles)
	{
		yield return caster.Actions.PlayAndYieldUntilSync(triggerName);
		SpawnPissTrail(caster, targetTile);

		yield return caster.Actions.WaitForAnimSync();

		GameObject pissPoolObject = SpawnPissPool(targetTile.transform.position);

		yield return caster.Actions.WaitForAnimSync();

		yield return FireTrailRoutine(caster, targetTile);

		SpawnPoolBurst(targetTile.transform.position);

		Destroy(pissPoolObject);
		DamageManager.ExecuteSkill(caster, targetTile, affectedTiles, this);

		yield return caster.Anim.WaitForCurrentAnimToFinish();
	}

	public void SpawnPissTrail(Unit caster, Tile targetTile)
	{
		Vector3 trailStartPoint = caster.transform.TransformPoint(caster.FacingUp ? pissTrailUpOffset : pissTrailDownOffset);
		Vector3 diff = targetTile.transform.position - trailStartPoint;

		GameObject pissTrailObject = Instantiate(pissTrailPrefab, trailStartPoint, Quaternion.identity);
		// Points the trail's local X axis at the tile, then tilts it 90 degrees about world X.
		pissTrailObject.transform.right = diff;
		pissTrailObject.transform.Rotate(new Vector3(90, 0, 0), Space.World);
		// The uniform scale is a third of the distance, so a tile 6 units away gives a scale of 2.
		pissTrailObject.transform.localScale = Vector3.one * Vector3.Distance(trailStartPoint, targetTile.transform.position) / 3;
	}

	protected GameObject SpawnPissPool(Vector3 spawnPosition)
	{
		return Instantiate(pissPoolPrefab, spawnPosition, pissPoolPrefab.transform.rotation);
	}

	protected IEnumerator FireTrailRoutine(Unit caster, Tile targetTile)
	{
		float t = 0;
		Vector3 trailStartPoint = caster.transform.TransformPoint(caster.FacingUp ? pissTrailUpOffset : pissTrailDownOffset);

		// t grows in steps of 0.2, so about five poofs spawn, the first a fifth of the way along
		// and the last at the tile.
		while (t < 1)
		{
			t += 0.2f;
			Instantiate(trailPoofPrefab, Vector3.Lerp(trailStartPoint, targetTile.transform.position, t), caster.LookingRight ? DCVariables.RightRotation : DCVariables.LeftRotation);

			yield return YieldReturns.dotSecond;
		}
	}

	protected virtual void SpawnPoolBurst(Vector3 position)
	{
		Instantiate(poolBurstPrefab, position, DCVariables.RightRotation);
	}
}
