/*
 * Fades the caster and the target unit toward fadedColor and spawns the mirrored effect on each.
 * The skill is applied at the animation sync point, after which both units fade back and are set
 * to full opacity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MysticFog : Skill
{
	[SerializeField]
	private GameObject mirrorred;

	[SerializeField]
	private Color fadedColor;
	
	public override IEnumerator Cast(Unit caster, Tile targetTile, List<Tile> affectedTiles)
	{
		Unit targetUnit = targetTile.unit;

		caster.StartCoroutine(caster.FadeToColor(fadedColor, 1));
		Instantiate(mirrorred, caster.UnitCenter, mirrorred.transform.rotation);

		if (targetUnit)
		{
			// This coroutine is started on the caster, so the target's fade is tied to the
			// caster's coroutines rather than the target's.
			caster.StartCoroutine(targetUnit.FadeToColor(fadedColor, 1));
			Instantiate(mirrorred, targetUnit.UnitCenter, mirrorred.transform.rotation);
		}

		yield return caster.Actions.PlayAndYieldUntilSync(triggerName);

		DamageManager.ExecuteSkill(caster, targetTile, affectedTiles, this);

		caster.StartCoroutine(caster.FadeToColor(Color.white, 0.25f));
		if (targetUnit)
			caster.StartCoroutine(targetUnit.FadeToColor(targetUnit.CanMoveOrAttack ? Color.white : Color.gray, 0.25f));

		yield return caster.Anim.WaitForCurrentAnimToFinish();

		yield return YieldReturns.quarterSecond;

		caster.SetAlpha(1);
		if (targetUnit)
			targetUnit.SetAlpha(1);
	}
}
