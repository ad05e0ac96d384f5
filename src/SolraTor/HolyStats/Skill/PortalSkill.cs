/*
 * Decides up front whether both units can move, then uses four animation sync points. In order,
 * the first unit leaves, the second unit leaves, the first arrives on the second tile, and the
 * second arrives on the first tile. If either check fails, each unit present shows immunity and
 * nothing moves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Works like a "swapping" skill: the units on the first two
/// affected tiles are swapped through portals.
/// </summary>
public class PortalSkill : Skill
{
	[SerializeField]
	private GameObject bluePortal;

	[SerializeField]
	private GameObject greenPortal;

	public override IEnumerator Cast(Unit caster, Tile targetTile, List<Tile> affectedTiles)
	{
		// affectedTiles must have at least two entries; indexing throws otherwise.
		Unit fromTileUnit = affectedTiles[0].unit;
		Unit toTileUnit = affectedTiles[1].unit;

		// Player units always pass; other units must be swappable. An empty tile fails the whole
		// swap.
		bool canMoveFrom = fromTileUnit && (fromTileUnit.team == Team.Player || DamageManager.CanUnitBeSwapped(fromTileUnit));
		bool canMoveTo = toTileUnit && (toTileUnit.team == Team.Player || DamageManager.CanUnitBeSwapped(toTileUnit));

		yield return caster.Actions.PlayAndYieldUntilSync(triggerName);

		if (canMoveFrom && canMoveTo)
		{
			fromTileUnit.ClearTile();
			Instantiate(bluePortal, fromTileUnit.UnitCenter, bluePortal.transform.rotation);
			yield return fromTileUnit.FadeOut();
		}
		else if (fromTileUnit)
		{
			BattleScreen.Instance.ShowImmunityOnUnit(fromTileUnit);
		}

		yield return caster.Actions.WaitForAnimSync();

		if (canMoveFrom && canMoveTo)
		{
			// Both units are off their tiles before either is placed, so each destination tile has
			// already been cleared.
			toTileUnit.ClearTile();
			Instantiate(greenPortal, toTileUnit.UnitCenter, bluePortal.transform.rotation);
			yield return toTileUnit.FadeOut();
		}
		else if (toTileUnit)
		{
			BattleScreen.Instance.ShowImmunityOnUnit(toTileUnit);
		}

		yield return caster.Actions.WaitForAnimSync();

		if (canMoveFrom && canMoveTo)
		{
			fromTileUnit.SetOnTile(affectedTiles[1]);
			yield return fromTileUnit.FadeIn();
		}

		yield return caster.Actions.WaitForAnimSync();

		if (canMoveFrom && canMoveTo)
		{
			toTileUnit.SetOnTile(affectedTiles[0]);
			yield return toTileUnit.FadeIn();
		}

		yield return caster.Anim.WaitForCurrentAnimToFinish();
	}
}
