/*
 * Spawns one impact effect over the affected tiles and applies the skill's damage at the animation
 * sync point, then waits for the animation to finish plus half a second. DelayedExecute does the
 * same work with no animation waits. It also places a fresh tile effect on each affected tile that
 * lacks one, before damage is applied.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "Skills/Impact")]
public class ImpactSkill : Skill
{
    public GameObject impactPrefab;

    public override IEnumerator Cast(Unit caster, Tile targetTile, List<Tile> affectedTiles)
    {
        yield return caster.Actions.PlayAndYieldUntilSync(triggerName);
        SpawnImpactEffects(impactPrefab, caster, targetTile, affectedTiles);
        DamageManager.ExecuteSkill(caster, targetTile, affectedTiles, this);

        yield return caster.Anim.WaitForCurrentAnimToFinish();
        yield return YieldReturns.halfSecond;
    }

    public override IEnumerator DelayedExecute(Unit caster, Tile targetTile, List<Tile> affectedTiles)
    {
        SpawnImpactEffects(impactPrefab, caster, targetTile, affectedTiles);

        if (HasTileEffectSpawn)
        {
            foreach (Tile tile in affectedTiles)
            {
                // A tile that already has an effect keeps it. Each new effect is a separate
                // instance that takes the caster's team and is added to the battle manager's list.
                if (!tile.effect)
                {
                    TileEffect newTileEffect = Instantiate(tileEffectSpawn.tileEffect);

                    tile.SetEffect(newTileEffect);
                    newTileEffect.duration = tileEffectSpawn.duration;
                    newTileEffect.team = caster.team;
                    BattleManager.Instance.tileEffects.Add(newTileEffect);
                }
            }
        }

        DamageManager.ExecuteSkill(caster, targetTile, affectedTiles, this);
        yield break;
    }
}
