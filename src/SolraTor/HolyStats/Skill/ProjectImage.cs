/*
 * Creates a unit of the caster's team on the target tile after a spawn effect and a second sync
 * point. It is registered with the battle manager before it is placed, then fades in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Skills/Summon/Project Image")]
public class ProjectImage : Skill
{
    public Unit unitToSpawn;

    public GameObject vfx;

    public override IEnumerator Cast(Unit caster, Tile targetTile, List<Tile> affectedTiles)
    {
        yield return caster.Actions.PlayAndYieldUntilSync(triggerName);
        Instantiate(vfx, targetTile.transform.position, vfx.transform.rotation);
        yield return caster.Actions.WaitForAnimSync();

        Unit newUnit = UnitFactory.CreateUnit(unitToSpawn);
        newUnit.SetAlpha(0);
        newUnit.team = caster.team;
        newUnit.LookInDirection(caster.LookDirection);

        BattleManager.Instance.AddUnitToAll(newUnit);

        newUnit.LookInDirection(caster.LookDirection);
        newUnit.SpriteRenderer.color = DCColors.invisible;
        // Two fades run at once and neither is awaited: the sprite color fades over 0.15 s and the
        // unit color over 1 s.
        newUnit.StartCoroutine(newUnit.SpriteRenderer.FadeColor(Color.white, 0.15f));
        newUnit.StartCoroutine(newUnit.FadeToColor(Color.white, 1));
        newUnit.SetOnTile(targetTile);

        yield return caster.Anim.WaitForCurrentAnimToFinish();
    }
}
