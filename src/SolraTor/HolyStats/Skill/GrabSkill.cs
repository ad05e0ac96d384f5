/*
 * Swaps the caster with the unit on the target tile by sliding both sprites past each other, then
 * commits the new tile positions. If the target tile is empty, or its unit cannot be moved or has
 * Stability, the cast waits out the animation and ends with no swap. The last two cases also show
 * immunity or resist feedback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GrabSkill : Skill
{
	public override IEnumerator Cast(Unit caster, Tile targetTile, List<Tile> affectedTiles)
	{
		yield return caster.Actions.PlayAndYieldUntilSync(triggerName);

		Unit receiver = targetTile.unit; // This unit will be swapped/grabbed by the caster

		if (receiver == null)
		{
			yield return caster.Anim.WaitForCurrentAnimToFinish();
			yield break;
		}

		if (!DamageManager.CanUnitBeMoved(receiver))
		{
			BattleScreen.Instance.ShowImmunityOnUnit(receiver);
			yield return caster.Anim.WaitForCurrentAnimToFinish();
			yield break;
		}

		if (receiver.HasStatusEffect(StatusEffectType.Stability))
		{
			BattleScreen.Instance.ShowResistOnUnit(receiver);
			yield return caster.Anim.WaitForCurrentAnimToFinish();
			yield break;
		}

		Vector3 casterPos = caster.transform.position;
		Vector3 targetPos = targetTile.transform.position;
		float lerpTime = 0.1f;
		float elapsed = 0;

		while (elapsed < 1)
		{
			// With lerpTime 0.1 the slide lasts about a tenth of a second, roughly six frames at
			// 60 fps; Vector3.Lerp clamps the final overshoot past 1.
			elapsed += Time.deltaTime / lerpTime;
			caster.transform.position = Vector3.Lerp(casterPos, targetPos, elapsed);
			receiver.transform.position = Vector3.Lerp(targetPos, casterPos, elapsed);

			yield return null;
		}

		yield return caster.Anim.WaitForCurrentAnimToFinish();

		// The receiver is placed first, while caster.CurrentTile still refers to the caster's old
		// tile.
		receiver.SetOnTile(caster.CurrentTile);
		caster.SetOnTile(targetTile);
		caster.LookAtTile(receiver.CurrentTile);
	}
}
