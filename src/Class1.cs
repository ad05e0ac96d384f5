/*
 * Holds serializable settings that skills use for tile-effect spawns, status effects, damage
 * multipliers, forced movement and skill modifiers, plus two Skill subclasses. When the smoke bomb
 * is cast, it plays the caster's trigger animation and spawns the impact prefab at the caster.
 * After the animation syncs, it spawns the prefab again at the target and damages one tile. Its
 * delayed form spawns the prefab and tile effects and then damages every affected tile. The summon
 * skill creates a unit on the target tile and registers it with the battle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TileEffectSpawn
{
	public TileEffect tileEffect;

	/// <summary>
	/// Hidden from the inspector, so a value other than 1 comes only from the constructor or from
	/// code.
	/// </summary>
	[HideInInspector]
	public int duration = 1;

	public TileEffectSpawn (TileEffect tileEffect, int duration)
	{
		this.tileEffect = tileEffect;
		this.duration = duration;
	}

	/// <summary>
	/// Only the effect reference is checked; a duration of zero or less still counts as valid.
	/// </summary>
	public bool IsValid ()
	{
		return tileEffect != null;
	}
}

[System.Serializable]
public class StatusModifier
{
	public StatusEffectType effectType;

	public int duration = 1;
}

[System.Serializable]
public class DamageModifier
{
	public StatusEffectType statusEffectEnum;

	public float multiplier = 1f;
}

[System.Serializable]
public class ForcedMovement
{
	public MovementType type;

	public int value;

	public ForcedMovement (MovementType type, int value)
	{
		this.type = type;
		this.value = value;
	}
}

[System.Serializable]
public class SkillModifier
{
	public SkillModifierType type;

	public int value;
}

[CreateAssetMenu(menuName = "Skills/Smoke Bomb")]
public class SmokeBombSkill : Skill
{
	public GameObject impactPrefab;

	public override IEnumerator Cast (Unit caster, Tile targetTile, List<Tile> affectedTiles)
	{
		yield return caster.Actions.PlayAndYieldUntilSync(triggerName);
		if (impactPrefab)
		{
			Instantiate(impactPrefab, caster.transform.position, impactPrefab.transform.rotation);
		}
		CameraController.Instance.WorldLookAt(targetTile.LookPosition);
		yield return caster.Actions.WaitForAnimSync();
		if (impactPrefab)
		{
			Instantiate(impactPrefab, targetTile.transform.position, impactPrefab.transform.rotation);
		}
		List<Tile> affectedTilesResolved = new List<Tile> ();
		// Only the first occupied tile is passed to the damage step, so a multi-tile area hits at
		// most one tile when cast directly.
		affectedTilesResolved.Add(affectedTiles.GetFirstOccupied());
		DamageManager.ExecuteSkill(caster, targetTile, affectedTilesResolved, this);
		yield return caster.Anim.WaitForCurrentAnimToFinish(0);
		yield return YieldReturns.halfSecond;
	}

	public override IEnumerator DelayedExecute (Unit caster, Tile targetTile, List<Tile> affectedTiles)
	{
		if (impactPrefab)
		{
			Instantiate(impactPrefab, targetTile.transform.position, impactPrefab.transform.rotation);
		}
		if (HasTileEffectSpawn)
		{
			foreach (Tile affectedTile in affectedTiles)
			{
				// Tiles that already have an effect are skipped, so an existing effect is neither
				// replaced nor stacked.
				if (!affectedTile.effect)
				{
					// Each tile gets its own instantiated copy, so setting duration and team below
					// changes neither the asset nor other tiles' effects.
					TileEffect tileEffect = Instantiate(tileEffectSpawn.tileEffect);
					affectedTile.SetEffect(tileEffect);
					tileEffect.duration = tileEffectSpawn.duration;
					tileEffect.team = caster.team;
					BattleManager.Instance.tileEffects.Add(tileEffect);
				}
			}
		}
		DamageManager.ExecuteSkill(caster, targetTile, affectedTiles, this);
		yield break;
	}

	/// <summary>
	/// With OneForEachUnit, one prefab is spawned per unit on the affected tiles; otherwise a
	/// single prefab is placed for the target tile.
	/// </summary>
	private void SpawnImpactEffects (Unit caster, Tile targetTile, List<Tile> affectedTiles)
	{
		if (effectPositionFlags.HasFlag(EffectPositionFlags.OneForEachUnit))
		{
			foreach (Unit unit in affectedTiles.GetUnits())
			{
				Vector3 position;
				Quaternion rotation;
				GetPositionAndRotationOfParticle(caster, unit.CurrentTile, out position, out rotation);
				Instantiate(impactPrefab, position, rotation);
			}
		}
		else
		{
			Vector3 position2;
			Quaternion rotation2;
			GetPositionAndRotationOfParticle(caster, targetTile, out position2, out rotation2);
			Instantiate(impactPrefab, position2, rotation2);
		}
	}

	/// <summary>
	/// The position is the unit's center when the UnitCenter flag is set and a unit stands there,
	/// else the tile position. For rotation, the first flag matched in this order wins, with the
	/// prefab's own rotation as the default. For example, CasterRotation together with
	/// DirectionAligned gives the caster's rotation.
	/// </summary>
	protected void GetPositionAndRotationOfParticle(Unit caster, Tile targetTile, out Vector3 position, out Quaternion rotation)
	{
		Unit unit = targetTile.unit;
		rotation = impactPrefab.transform.rotation;
		if (unit)
		{
			position = (effectPositionFlags.HasFlag(EffectPositionFlags.UnitCenter) ? unit.UnitCenter : unit.CurrentTile.transform.position);
		}
		else
		{
			position = targetTile.transform.position;
		}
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

public class SummonSkill : Skill
{
	public Unit unitToSummon;

	public override IEnumerator Cast (Unit caster, Tile targetTile, List<Tile> affectedTiles)
	{
		yield return caster.Actions.PlayAndYieldUntilSync(triggerName);
		// The unit is placed, turned and given the caster's team before it is added to the battle.
		Unit unit = UnitFactory.CreateUnit(unitToSummon);
		unit.SetOnTile(targetTile);
		unit.LookInDirection(caster.LookDirection);
		unit.team = caster.team;
		BattleManager.Instance.AddUnit(unit);
		yield return caster.Anim.WaitForCurrentAnimToFinish(0);
	}

	public override IEnumerator DelayedExecute (Unit caster, Tile targetTile, List<Tile> affectedTiles)
	{
		// The delayed form only logs an error and summons nothing; summoning happens only through
		// Cast.
		Debug.LogError("Should not be using a Summon Delayed Skill.");
		yield break;
	}
}
