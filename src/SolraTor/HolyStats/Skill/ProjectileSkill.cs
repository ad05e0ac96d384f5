/*
 * Fires a projectile from an offset on the caster toward the target unit's center, or toward one
 * unit above an empty target tile. The projectile moves there at moveSpeed and is destroyed, then
 * the impact effect is placed and the skill is applied. GetPositionAndRotationOfParticle uses
 * effectPositionFlags to choose where the impact appears and how it is rotated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Skills/Projectile")]
public class ProjectileSkill : Skill
{
	public GameObject projectilePrefab;
	public GameObject impactPrefab;
	public Vector2 upSpawnOffset;
	public Vector2 downSpawnOffset;

	[Header("Projectile Properties")]
	public float moveSpeed = 35;
	public bool rotateProjectileToTargetDirection = true;

	public override IEnumerator Cast(Unit caster, Tile targetTile, List<Tile> affectedTiles)
	{
		yield return caster.Actions.PlayAndYieldUntilSync(triggerName);

		Vector3 spawnPosition = caster.transform.TransformPoint(caster.FacingUp ? upSpawnOffset : downSpawnOffset);
		Vector3 targetPosition = targetTile.unit ? targetTile.unit.UnitCenter : targetTile.transform.position + Vector3.up;
		GameObject newProjectile = Instantiate(projectilePrefab, spawnPosition, caster.transform.rotation);

		if (rotateProjectileToTargetDirection)
		{
			// Forward is the battle camera's forward and up points at the target, so the sprite's
			// up axis follows the direction of travel.
			newProjectile.transform.rotation = Quaternion.LookRotation(DCVariables.BattleCameraForward, targetPosition - spawnPosition);
		}

		yield return MoveProjectile(newProjectile.transform, targetPosition, impactPrefab);

		GetPositionAndRotationOfParticle(caster, targetTile, out Vector3 particlePosition, out Quaternion particleRotation);
		Instantiate(impactPrefab, particlePosition, particleRotation);
		DamageManager.ExecuteSkill(caster, targetTile, affectedTiles, this);

		yield return YieldReturns.oneSecond;
	}

	protected IEnumerator MoveProjectile(Transform projectileTransform, Vector3 targetPosition, GameObject impactPrefab)
	{
		// The exact equality check ends the loop because MoveTowards returns the target once it is
		// within one step. At 35 units per second and 60 fps, a step is about 0.58 units. A
		// moveSpeed of zero keeps the loop running.
		while (projectileTransform.position != targetPosition)
		{
			projectileTransform.position = Vector3.MoveTowards(projectileTransform.position, targetPosition, moveSpeed * Time.deltaTime);
			yield return null;
		}

		Destroy(projectileTransform.gameObject);
	}

	protected void GetPositionAndRotationOfParticle(Unit caster, Tile targetTile, out Vector3 position, out Quaternion rotation)
	{
		Unit targetUnit = targetTile.unit;
		rotation = impactPrefab.transform.rotation;

		if (targetUnit)
		{
			// With UnitCenter set, the effect sits at the unit's center; otherwise it sits at the
			// position of the unit's current tile.
			position = effectPositionFlags.HasFlag(EffectPositionFlags.UnitCenter) ? targetUnit.UnitCenter : targetUnit.CurrentTile.transform.position;
		}
		else
		{
			position = targetTile.transform.position;
		}

		// Rotation flags are checked in priority order and the first match wins. With none set,
		// the prefab's own rotation is kept.
		if (effectPositionFlags.HasFlag(EffectPositionFlags.CameraRotation))
		{
			rotation = DCVariables.RightRotation;
		}
		else if (effectPositionFlags.HasFlag(EffectPositionFlags.CasterRotation))
		{
			rotation = caster.transform.rotation;
		}
		else if (effectPositionFlags.HasFlag(EffectPositionFlags.CasterDirection))
		{
			rotation = Quaternion.LookRotation(caster.LookDirection.AsWorldDirection());
		}
		else if (effectPositionFlags.HasFlag(EffectPositionFlags.DirectionAligned))
		{
			rotation = Quaternion.LookRotation(position - caster.UnitCenter);
		}
	}
}
