/*
 * Freezes and hides the caster, then pans the camera to each non-neutral unit on the affected
 * tiles in turn. Each unit is damaged separately and gets an impact effect with a random rotation.
 * Enemy hits and kills from a Damage skill are counted toward a multi-kill achievement and
 * objectives. Afterwards the camera returns, the caster reappears and its animation resumes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Skills/ImpactSkill/Multiple Strikes")]
public class MultipleStrikes : ImpactSkill
{
	public AudioClip endClip;

	public override IEnumerator Cast(Unit caster, Tile targetTile, List<Tile> affectedTiles)
	{
		CameraController mainCamera = CameraController.Instance;

		yield return caster.Actions.PlayAndYieldUntilSync(triggerName);

		// A speed of 0 holds the animation on its sync frame until the speed is restored below.
		caster.Anim.speed = 0;

		caster.SpriteRenderer.enabled = false;

		yield return YieldReturns.halfSecond;

		var units = affectedTiles.GetUnits();
		int unitsDamaged = 0;
		int unitsKilled = 0;

		for (int i = 0; i < units.Count; i++)
		{
			Unit unit = units[i];

			if (unit.team == Team.Neutral)
				continue;

			mainCamera.WorldLookAt(unit.UnitCenter);

			yield return YieldReturns.halfSecond;

			SkillResult result = DamageManager.ExecuteSkillOnUnit(targetTile, caster, unit, this);

			// Only enemies that took a positive value are counted; a kill with zero value counts
			// toward neither total.
			if (skillType == SkillType.Damage && result.value > 0 && unit.team == Team.Enemy)
			{
				if (result.fatalBlow)
				{
					unitsKilled++;
				}

				unitsDamaged++;
			}


			GameObject newImpact = Instantiate(impactPrefab, unit.UnitCenter, impactPrefab.transform.rotation);
			newImpact.transform.Rotate(0, 0, Random.Range(0, 360), Space.World);
		}

		// Four or more kills in one cast unlock the achievement, regardless of any objective
		// amount.
		if (unitsKilled >= 4)
		{
			AbstractMessenger<AchievementMessages>.Broadcast(AchievementMessages.CompleteAchievement, AchievementsEnum.ACH_MULTIKILL);
		}

		if (Objectives.TryGetObjective(ObjectiveType.DefeatMultipleEnemiesWithASingleAttack, out Objective objective) && unitsKilled >= objective.amount)
		{
			Objectives.TryToCompleteObjective(objective, true);
		}

		if (Objectives.TryGetObjective(ObjectiveType.DamageMultipleEnemiesWithASingleAttack, out objective) && unitsDamaged >= objective.amount)
		{
			Objectives.TryToCompleteObjective(objective, true);
		}

		yield return YieldReturns.halfSecond;

		mainCamera.WorldLookAt(caster.UnitCenter);

		yield return new WaitForSeconds(1f);

		// Restores the animation speed: 2 in fast-forward mode, otherwise 1.
		caster.Anim.speed = BattleManager.Instance.Speeding ? 2 : 1;
		caster.SpriteRenderer.enabled = true;

		AudioManager.PlayClip(endClip, true, 1f);
		yield return caster.Anim.WaitForCurrentAnimToFinish();
	}
}
