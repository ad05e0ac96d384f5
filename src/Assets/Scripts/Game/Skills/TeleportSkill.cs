/*
 * Plays the caster's animation up to its sync point, moves the caster onto the target tile, then
 * resolves the skill and waits for the animation to end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class TeleportSkill : Skill
{
	public override IEnumerator Cast(Unit caster, Tile targetTile, List<Tile> affectedTiles)
	{
		yield return caster.Actions.PlayAndYieldUntilSync(triggerName);
		// The caster is placed before ExecuteSkill runs, so the skill resolves with the caster
		// already on the new tile.
		caster.SetOnTile(targetTile);
		var affectedUnits = affectedTiles.GetUnits();
		DamageManager.ExecuteSkill(caster, targetTile, affectedTiles, this);
		yield return caster.Anim.WaitForCurrentAnimToFinish();
	}

	/// <summary>
	/// Teleport has no delayed form; calling this only logs an error and ends.
	/// </summary>
	public override IEnumerator DelayedExecute(Unit caster, Tile targetTile, List<Tile> affectedTiles)
	{
		Debug.LogError("Should not be using a Teleport Delayed Skill.");
		yield break;
	}
}
