/*
 * Summons unitToSummon on the target tile with a spawn effect, facing the same way as the caster.
 * The summoned unit is always put on the enemy team and fades in from transparent over fadeTime
 * seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PriestSummonSkill : SummonSkill
{
	[SerializeField]
	private GameObject spawnVFX;

	[SerializeField]
	private float fadeTime = 0.85f;

	public override IEnumerator Cast(Unit caster, Tile targetTile, List<Tile> affectedTiles)
	{
		yield return caster.Actions.PlayAndYieldUntilSync(triggerName);
		Instantiate(spawnVFX, targetTile.transform.position, spawnVFX.transform.rotation);

		Unit newUnit = UnitFactory.CreateUnit(unitToSummon);
		newUnit.SetAlpha(0);
		newUnit.gameObject.SetActive(true);
		newUnit.SetOnTile(targetTile);
		newUnit.LookInDirection(caster.LookDirection);
		newUnit.team = Team.Enemy;

		yield return newUnit.FadeToColor(Color.white, fadeTime);
		// The unit is registered with the battle manager only after the fade finishes.
		BattleManager.Instance.AddUnit(newUnit);
	}
}
