/*
 * Summons one neutral ice block on each affected tile, with health taken from the caster's skill
 * value. Each block's sprite depends on whether the caster faces up, and each fades in from
 * invisible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Skills/Summon/Ice Wall")]
public class IceWall : Skill
{
	public Unit iceBlockPrefab;
	public Sprite upSprite;
	public Sprite downSprite;

	public override IEnumerator Cast(Unit caster, Tile targetTile, List<Tile> affectedTiles)
	{
		yield return caster.Actions.PlayAndYieldUntilSync(triggerName);

		for (int i = 0; i < affectedTiles.Count; i++)
		{
			Unit newUnit = UnitFactory.CreateUnit(iceBlockPrefab);

			// Apparently the ice wall on an enemy would count towards the enemy directive if they were summoned by the enemy
			newUnit.team = Team.Neutral;

			// Health and max health both take the rounded-up skill value; for example, 7.2 gives
			// 8.
			newUnit.Health = newUnit.MaxHealth = Mathf.CeilToInt(CalculateSkillValue(caster));
			newUnit.SetOnTile(affectedTiles[i]);
			newUnit.LookInDirection(caster.LookDirection);
			newUnit.SpriteRenderer.sprite = caster.FacingUp ? upSprite : downSprite;
			newUnit.SpriteRenderer.color = DCColors.invisible;
			// The fade runs as the new block's own coroutine and is not awaited.
			newUnit.StartCoroutine(newUnit.SpriteRenderer.FadeColor(Color.white, 0.15f));
		}

		yield return caster.Anim.WaitForCurrentAnimToFinish();
	}
}
