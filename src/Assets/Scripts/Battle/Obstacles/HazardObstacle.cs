/*
 * Base class for obstacles that act on an area. Each subclass defines which tiles it affects,
 * recomputed every time the obstacle is placed, and the coroutine that applies its effect.
 * Hovering tints those tiles red, and ending the hover sets them back to white. Subclasses call
 * CheckForObjectiveCompletion for each unit they hit; it counts hits and kills and tries to
 * complete the matching battle objectives. Coroutines on this component are stopped when a game
 * load is announced, and that handler is removed when the obstacle is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class HazardObstacle : Obstacle
{
    /// <summary>
    /// The hover colouring reads this list, so it must be refreshed whenever the obstacle's tile
    /// changes. SetOnTile does that through UpdateHazardTiles.
    /// </summary>
    public List<Tile> hazardTiles = new List<Tile>();
    /// <summary>
    /// These counters last for the life of the obstacle unless a subclass resets them. SpikedPlant
    /// resets them at every firing; elsewhere, hits add up across executions.
    /// </summary>
    protected int hitUnitCount = 0;
    protected int defeatedUnitCount = 0;
    protected abstract void UpdateHazardTiles();
    protected abstract IEnumerator ExecuteHazard();

    protected override void Awake()
    {
        base.Awake();
        // Registering StopAllCoroutines as the handler stops any sequence running on this
        // component when a load is announced.
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillLoadGame, StopAllCoroutines);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillLoadGame, StopAllCoroutines);
    }

    public override void SetOnTile(Tile newTile)
    {
        base.SetOnTile(newTile);
        // The tiles are recomputed after the base placement, so CurrentTile already refers to the
        // new tile.
        UpdateHazardTiles();
    }

    public override void OnHoverStart()
    {
        hazardTiles.SetColors(DCColors.tileRed);
    }

    public override void OnHoverEnd()
    {
        hazardTiles.SetColors(DCColors.tileWhite);
    }

    /// <summary>
    /// A player unit that is hit reports failure (false) to the "don't take damage" objectives, and
    /// an enemy that is hit reports success (true) to the "damage" objectives. The "target"
    /// variants only count when the objective's unitHash equals this obstacle's hash.
    /// </summary>
    protected void CheckForObjectiveCompletion(Unit unit)
    {
        if (unit.team == Team.Player)
        {
            if (Objectives.TryGetObjective(ObjectiveType.DontTakeDamageFromAnObstacle, out Objective dontTakeDamageFromObstacle))
            {
                Objectives.TryToCompleteObjective(dontTakeDamageFromObstacle, false);
            }

            if (Objectives.TryGetObjective(ObjectiveType.DontTakeDamageFromTheTargetHazard, out Objective dontTakeDamageFromHazard))
            {
                if (dontTakeDamageFromHazard.unitHash == hash)
                {
                    Objectives.TryToCompleteObjective(dontTakeDamageFromHazard, false);
                }
            }
        }
        else if (unit.team == Team.Enemy)
        {
            // Example: if multiDamage.amount is 2, the second enemy hit while the counter is live
            // completes the objective.
            hitUnitCount++;

            if (Objectives.TryGetObjective(ObjectiveType.DamageAnEnemyWithAnObstacle, out Objective obstacleDamageUnit))
            {
                Objectives.TryToCompleteObjective(obstacleDamageUnit, true);
            }

            if (Objectives.TryGetObjective(ObjectiveType.DamageAnEnemyWithTheTargetObstacle, out Objective targetObstacleDamageUnit))
            {
                if (targetObstacleDamageUnit.unitHash == hash)
                {
                    Objectives.TryToCompleteObjective(targetObstacleDamageUnit, true);
                }
            }

            if (Objectives.TryGetObjective(ObjectiveType.DamageAnUnawareEnemyWithAnObstacle, out Objective unawareDamage))
            {
                if (unit.HasStatusEffect(StatusEffectType.Unaware))
                {
                    Objectives.TryToCompleteObjective(unawareDamage, true);
                }
            }

            if (Objectives.TryGetObjective(ObjectiveType.DamageMultipleEnemiesWithAnObstacle, out Objective multiDamage))
            {
                if (hitUnitCount >= multiDamage.amount)
                {
                    Objectives.TryToCompleteObjective(multiDamage, true);
                }
            }

            // This check assumes the caller has already applied its damage, which is the order
            // every hazard here uses, so a unit killed by the hit counts as defeated by the
            // obstacle.
            if (!unit.IsAlive)
            {
                defeatedUnitCount++;

                if (Objectives.TryGetObjective(ObjectiveType.DefeatAnEnemyWithAnObstacle, out Objective obstacleKillUnit))
                {
                    Objectives.TryToCompleteObjective(obstacleKillUnit, true);
                }

                if (Objectives.TryGetObjective(ObjectiveType.DefeatAnEnemyWithAHazard, out Objective killHazard))
                {
                    Objectives.TryToCompleteObjective(killHazard, true);
                }

                if (Objectives.TryGetObjective(ObjectiveType.DefeatAnEnemyWithTheTargetObstacle, out Objective targetObstacleKill))
                {
                    if (targetObstacleKill.unitHash == hash)
                    {
                        Objectives.TryToCompleteObjective(targetObstacleKill, true);
                    }
                }

                if (Objectives.TryGetObjective(ObjectiveType.DefeatTheTargetEnemyWithTheTargetObstacle, out Objective defeatWithObstacle))
                {
                    // This objective needs both values to match: the enemy that died must be the
                    // target, and this obstacle must be the target obstacle.
                    if (defeatWithObstacle.unitHash == unit.hash && defeatWithObstacle.obstacleHash == hash)
                    {
                        Objectives.TryToCompleteObjective(defeatWithObstacle, true);
                    }
                }
            }
        }
    }
}
