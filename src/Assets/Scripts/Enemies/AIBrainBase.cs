/*
 * Scores candidate actions for one AI-controlled unit and returns the highest-valued one.
 * StartBrain saves the unit's tile in memoryTile and gathers move and attack tiles. It switches
 * the unit to the charmer's team when charmed, then calls WeightTauntedAction or WeightActions,
 * restores team and tile, and picks the winner with GetBestAction. WeightActions calls WeightSkill
 * for each skill, which stands the unit on each move tile in turn and passes targets through
 * GenerateSkillAction, WeightSkillActionOnUnit and GetEffectValue. It falls back to obstacle
 * attacks, waiting or moving when no skill scores. Separately, WillActivate, Activate and
 * ActivateUnitBrainGroup wake unaware units and their group.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Subclasses can override Start and StartBrain, while the protected weighting helpers all append
/// to the shared actions list.
/// </summary>
public class AIBrainBase : MonoBehaviour
{
    //General values
    public const int k_detectionRange = 6;

    //Action potential stuff
    //Base kill value to give "fatal blow" actions weight
    protected const float k_BaseKillValue = 5;
    //Healing is of equal importance to attacking
    protected const float k_HealValue = 1f;
    //Summoning is slightly more important than attacking
    protected const float k_SummonValue = 1.2f;
    //Attack weight, before any calculations coming from getting kills, stuns, etc.
    protected const float k_BaseAttackValue = 1f;
    //Movement costs 0.05f per step. Most moves will add some bonus values to cancel out.
    protected const float k_MoveStepCost = 0.05f;
    //Bonus (per distance) for attacking things further away in case nothing else is weighted
    protected const float k_RangeBenefit = 0.025f;

    //A fixed bonus given to  most skill "value" for pushing things into a tile with an effect. Applied to skill effects too.
    protected const float k_PushToTileEffectBonus = 0.25f;
    //A penalty for picking non-optimal spread targets. Only applies the closer skills with a spread of 2 or above
    protected const float k_DistanceToTargetPenalty = 0.03f;
    //A penalty for getting pushed or pulled into a tile with an effect.
    protected const float k_MovedIntoTileEffectPenalty = 0.25f;
    //Increases the value by a percentage
    protected const float k_BackstabBonus = 0.25f;
    //Increases the value by a percentage
    protected const float k_CritBonus = 0.25f;
    //Attacking something which can't otherwise act is a bonus
    protected const float k_DelayedSkillIntoImmobileBonus = 2f;
    //Healing something about to die is a bonus.
    protected const float k_HealingDyingBonus = 1f;
    
    
    //Customizable properties
    public bool canGuard;
    /// <summary>
    /// When true and the unit still has both action points, moves toward enemies may use double
    /// movement (see CanSprintThisAction).
    /// </summary>
    public bool canSprint;
    
    //State
    public bool shouldActivate;
    /// <summary>
    /// Filled from the Unit component on the same GameObject by OnValidate.
    /// </summary>
    public Unit controlledUnit;
    /// <summary>
    /// The unit's real tile at the start of StartBrain. Weighting moves the unit between tiles
    /// virtually and returns it here, and distance penalties are measured from this tile.
    /// </summary>
    public Tile memoryTile;
    /// <summary>
    /// Written by WeightTauntedAction with the obstructed path toward the taunting unit.
    /// </summary>
    public GridPath path;
    /// <summary>
    /// Units that wake together. ActivateUnitBrainGroup marks it active and CleanUpTiles removes
    /// its links from tiles.
    /// </summary>
    public EnemyGroup group;
    public AIActionBase finalAction;
    /// <summary>
    /// Tiles to act from, rebuilt in each StartBrain. Index 0 is the current tile, and tiles held
    /// by other units are dropped.
    /// </summary>
    public List<Tile> moveTiles = new List<Tile>();
    /// <summary>
    /// Tiles the attack skill reaches from the current tile without moving, used to decide whether
    /// a blocking obstacle can be hit in place.
    /// </summary>
    public List<Tile> attackTiles = new List<Tile>();
    /// <summary>
    /// Scored candidates. StartBrain clears it, the weighting methods append to it, and
    /// GetBestAction sorts it.
    /// </summary>
    public List<AIActionBase> actions = new List<AIActionBase>();

    protected BattleManager battleManager;
    /// <summary>
    /// Sprinting is offered only when the flag is set and both action points remain. For example,
    /// with DeltaMovement 4 a path cost is divided by 8 instead of 4.
    /// </summary>
    private bool CanSprintThisAction => canSprint && controlledUnit.ActionPoints == 2;

    
    /// <summary>
    /// The brain counts as active once the Unaware status is gone, which Activate removes.
    /// </summary>
    public bool Active => !controlledUnit.HasStatusEffect(StatusEffectType.Unaware);

    /// <summary>
    /// Caches the battle manager singleton. WillActivate and WeightActions read unit lists from it,
    /// so they rely on Start having run.
    /// </summary>
    protected virtual void Start()
    {
        battleManager = BattleManager.Instance;
    }

    /// <summary>
    /// Wakes this unit. It returns early if the unit is already aware; otherwise it marks the group
    /// active, clears the pending flag, spawns the activation popup above the unit, removes Unaware
    /// and passes the stealth objective on.
    /// </summary>
    public void Activate()
    {
        if (Active)
        {
            return;
        }

        group.active = true;
        shouldActivate = false;
        Instantiate(ResourcesLibrary.Instance.brainActivationPopup, controlledUnit.UnitTop, DCVariables.RightRotation);
        DamageManager.RemoveEffect(controlledUnit, StatusEffectType.Unaware);
        // Whenever a unit wakes while this objective exists, it is passed to
        // TryToCompleteObjective with false.
        if (Objectives.TryGetObjective(ObjectiveType.DefeatAnEnemyBeforeAlertingOthers, out Objective objective))
        {
            Objectives.TryToCompleteObjective(objective, false);
        }
    }

    /// <summary>
    /// Decides whether an unaware unit should wake: never if already active, yes if flagged, yes if
    /// damaged, and at full health only when an opposite-team unit is within k_detectionRange. For
    /// example, an opponent 6 tiles away wakes it, while one 7 tiles away does not.
    /// </summary>
    public bool WillActivate()
    {
        if (Active)
        {
            return false;
        }

        if (shouldActivate)
        {
            return true;
        }

        if (controlledUnit.Health == controlledUnit.MaxHealth)
        {
            var allUnits = battleManager.allUnits;
            foreach (var unit in allUnits)
            {
                var dist = unit.CurrentTile.DistanceTo(controlledUnit.CurrentTile);
                if (unit.IsOppositeTeam(controlledUnit) && dist <= k_detectionRange)
                {
                    return true;
                }
            }
        }
        else
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Coroutine that wakes each living, still-unaware group member in turn, panning the camera to
    /// it with half-second pauses before and after Activate, then unlinks the group's tiles.
    /// Setting group.active before the loop makes any later call stop at once.
    /// </summary>
    public IEnumerator ActivateUnitBrainGroup()
    {
        if(group != null)
        {
            if (group.active)
            {
                yield break;
            }

            var cameraController = CameraController.Instance;
            group.active = true;
            foreach(var unitInGroup in group.units)
            {
                if (!unitInGroup.Brain.Active && unitInGroup.IsAlive)
                {
                    cameraController.WorldLookAt(unitInGroup.UnitCenter);
                    yield return YieldReturns.halfSecond;
                    unitInGroup.Brain.Activate();
                    yield return YieldReturns.halfSecond;
                }
            }
            CleanUpTiles();
        }
    }

    /// <summary>
    /// Unlinks the group from every tile it marked and empties the list. It reads group directly,
    /// so callers need a non-null group.
    /// </summary>
    public void CleanUpTiles()
    {
        foreach (var tile in group.tiles)
        {
            tile.RemoveEnemyGroup(group);
        }
        group.tiles.Clear();
    }

    /// <summary>
    /// Entry point for one decision, where order matters. Move and attack tiles are gathered while
    /// the unit is on its real tile. The charm swap comes before weighting so team checks see the
    /// charmer's side. Team and tile are restored before the best action is chosen.
    /// </summary>
    public virtual AIActionBase StartBrain()
    {
        memoryTile = controlledUnit.CurrentTile;
        // Marking the tile as held by this unit lets the occupancy filter below keep the current
        // tile while it drops tiles held by others.
        memoryTile.unit = controlledUnit;
        actions.Clear();
        moveTiles.Clear();
        attackTiles.Clear();

        // A unit that cannot move considers only its own tile.
        if (controlledUnit.CanPerformMovement)
        {
            moveTiles.AddRange(RangeFinder.GetMoveTilesForUnit(controlledUnit));
        }

        var oldTeam = controlledUnit.team;
        // A charmed unit weighs actions as if it were on the charmer's team. The real team is
        // saved in oldTeam and put back after weighting.
        var charm = controlledUnit.GetStatusEffect(StatusEffectType.Charm);
        if(charm != null)
        {
            controlledUnit.team = charm.sourceUnit.team;
        }

        // Inserting the current tile first makes acting in place a candidate even when no movement
        // tiles were found.
        moveTiles.Insert(0, controlledUnit.CurrentTile);
        // Tiles occupied by any other unit cannot be stood on. The current tile survives because
        // its occupant is the unit itself.
        moveTiles.RemoveAll(mv => mv.unit != null && mv.unit != controlledUnit);

        if (controlledUnit.attackSkill == true)
        {
            attackTiles = RangeFinder.GetSpreadTilesForSkill(controlledUnit, controlledUnit.attackSkill, controlledUnit.CurrentTile);
        }
        

        var taunt = controlledUnit.GetStatusEffect(StatusEffectType.Taunt);
        // A living taunter overrides normal weighting. If the taunter is dead, the taunt is
        // ignored.
        if (taunt != null && taunt.sourceUnit.IsAlive)
        {
            WeightTauntedAction(taunt.sourceUnit);
        }
        else
        {
            WeightActions();
        }
        
        // Weighting moves the unit virtually, so its team, its tile and that tile's occupant are
        // reset to the saved values before the choice is made.
        controlledUnit.team = oldTeam;
        memoryTile.unit = null;
        controlledUnit.CurrentTile.unit = null;
        controlledUnit.CurrentTile = memoryTile;
        memoryTile.unit = controlledUnit;

        return GetBestAction();
    }

    /// <summary>
    /// Sorts actions by value, highest first, and returns the top one. With no candidates, a
    /// zero-value wait is added so an action is always returned. List.Sort is unstable, so equal
    /// values have no guaranteed order.
    /// </summary>
    protected AIActionBase GetBestAction()
    {
        if (actions.Count == 0)
        {
            actions.Add(new AIWaitAction(0, canGuard, null));
        }

        actions.Sort((a1, a2) => a2.value.CompareTo(a1.value));
        return actions[0];
    }
    
    /// <summary>
    /// Builds candidates in tiers. First it tries every usable skill from every move tile. If none
    /// scored, it attacks neutral obstacles near enemies. If still none, an immobile unit waits
    /// facing the nearest opponent, and a mobile one moves toward each opponent or breaks through
    /// blockers.
    /// </summary>
    protected void WeightActions()
    {
        var allUnits = battleManager.allUnits;
        // allies holds tiles of the unit's current side, which is the charmer's side when charmed.
        // It is used to avoid hitting hazards that cover allies.
        var team = controlledUnit.team == Team.Player
            ? battleManager.playerUnits
            : battleManager.enemyUnits;
        var allies = team.GetTiles();

        if (controlledUnit.attackSkill)
        {
            WeightSkill(controlledUnit.attackSkill);
        }
        
        if (controlledUnit.focusSkill)
        {
            WeightSkill(controlledUnit.focusSkill);
        }
        
        // Null slots in the skills list are skipped.
        for (int i = 0; i < controlledUnit.skills.Count; i++)
        {
            var skill = controlledUnit.skills[i];
            if (skill == null)
            {
                continue;
            }

            WeightSkill(skill);
        }

        // Any scored skill action ends the search. The fallbacks below are only for turns where no
        // skill hits anything of value.
        if (actions.Count > 0)
        {
            return;
        }
        // The unit is put back on its saved tile before the fallback searches, which measure
        // distances from CurrentTile.
        controlledUnit.CurrentTile = null;
        controlledUnit.CurrentTile = memoryTile;
        memoryTile.unit = controlledUnit;
        
        if (controlledUnit.attackSkill)
        {
            foreach (var unit in allUnits)
            {
                if (!unit.IsOppositeTeam(controlledUnit)) continue;

                // Looks near each opponent, within one to min(attack range, movement) tiles, for a
                // passable tile holding an attackable neutral unit, such as an obstacle in the
                // way.
                var tilesAroundTarget = RangeFinder.GetTilesAroundTarget(unit.CurrentTile, 1,
                    Mathf.Min(controlledUnit.attackSkill.maxRange, controlledUnit.DeltaMovement));
                foreach (var tile in tilesAroundTarget)
                {
                    if (tile.StopsMovement == false && tile.unit && tile.unit.team == Team.Neutral &&
                        tile.unit.canBeAttackedByAI)
                    {
                        // The obstacle must lie within movement plus attack range. For example,
                        // movement 3 and range 1 allow obstacles up to 4 tiles away.
                        if (tile.DistanceTo(controlledUnit.CurrentTile) <=
                            (controlledUnit.DeltaMovement + controlledUnit.attackSkill.maxRange))
                        {
                            foreach (var moveTile in moveTiles)
                            {
                                //Skip non origin tiles if we can't move
                                if (controlledUnit.ActionPoints == 1 && moveTile != controlledUnit.CurrentTile)
                                {
                                    continue;
                                }

                                // A move tile qualifies only if the obstacle is within attack
                                // range from it and the path there is not interrupted.
                                if (moveTile.DistanceTo(tile) <=
                                    controlledUnit.attackSkill.maxRange && Pathfinder.GetPath(controlledUnit, moveTile).interrupted == false)
                                {
                                    var around = RangeFinder.GetTilesAroundTarget(moveTile, 1, controlledUnit.attackSkill.maxRange);
                                    if (around.Contains(tile))
                                    {
                                        var target = tile.unit;
                                        // A hazard obstacle is attacked only when its hazard
                                        // covers neither the chosen move tile nor any ally tile.
                                        // Any other neutral target passes.
                                        if(target is not HazardObstacle hazardObstacle || !hazardObstacle.hazardTiles.Contains(moveTile)
                                                                                       && !hazardObstacle.hazardTiles.ContainsAnyOf(allies))
                                        {
                                            var tiles = RangeFinder.GetSpreadTilesForSkill(controlledUnit,
                                                controlledUnit.attackSkill, target.CurrentTile, false);
                                            var action = 
                                                new AISkillAction(k_BaseAttackValue, target.CurrentTile, moveTile,
                                                    controlledUnit.attackSkill, tiles);
                                            actions.Add(action);
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }
        }

        if (actions.Count > 0)
        {
            return;
        }

        // An immobile unit targets the closest opponent tile, with the first one found winning
        // ties because of the strict less-than, and waits toward it with the base attack value.
        if (controlledUnit.CanPerformMovement == false)
        {
            Tile target = null;
            int closest = int.MaxValue;
            foreach (var unit in allUnits)
            {
                if (unit == null) continue;
                if (unit.IsOppositeTeam(controlledUnit))
                {
                    var distance = unit.CurrentTile.DistanceTo(controlledUnit.CurrentTile);
                    if (distance < closest)
                    {
                        closest = distance;
                        target = unit.CurrentTile;
                    }
                }
            }
            actions.Add(new AIWaitAction(k_BaseAttackValue, canGuard, target));
        }
        else
        {
            // For each non-neutral enemy, compares the cost in turns of the open path with that of
            // the obstructed path through units. The cheaper route decides the action.
            foreach (var unit in allUnits)
            {
                if (unit.team == controlledUnit.team || unit.team == Team.Neutral) continue;
                var path = Pathfinder.GetPath(controlledUnit, unit.CurrentTile);
                var obsPath = Pathfinder.GetObstructedPath(controlledUnit.CurrentTile, unit.CurrentTile);
                var unobsValue = float.MaxValue;
                var obsValue = float.MaxValue;
                if (path.reachesTarget)
                {
                    // Cost is path length divided by tiles per turn. For example, a 10-step path
                    // with movement 4 costs 2.5, or 1.25 when sprinting doubles reach to 8.
                    unobsValue =
                        (float) path.Length / (CanSprintThisAction ? controlledUnit.DeltaMovement * 2 : controlledUnit.DeltaMovement);

                    var dist = controlledUnit.CurrentTile.DistanceTo(unit.CurrentTile);
                    // Ranged units (max range above 1) within movement plus range crop the path
                    // after dist minus range steps. For example, distance 7 and range 3 gives 4
                    // steps.
                    if (controlledUnit.attackSkill != null && controlledUnit.attackSkill.maxRange > 1 &&
                        dist <= (controlledUnit.DeltaMovement + controlledUnit.attackSkill.maxRange))
                    {
                        int keepSteps = dist - controlledUnit.attackSkill.maxRange;
                        path.CropAfterStep(keepSteps);
                        // Move value is 5 minus the turn cost, so nearer opponents score higher. A
                        // cost of 2.5 gives 2.5.
                        actions.Add(new AIMoveAction(k_BaseAttackValue * 5 - unobsValue, path.LastTile, unit.CurrentTile));
                    }
                    else
                    {
                        // Otherwise the unit moves as far along the path as it can this turn,
                        // sprinting when allowed.
                        var furthest = path.GetFarthestMovable(controlledUnit, CanSprintThisAction);
                        actions.Add(new AIMoveAction(k_BaseAttackValue * 5 - unobsValue, furthest, unit.CurrentTile));
                    }
                }

                if (obsPath.reachesTarget)
                {
                    obsValue = ((float) obsPath.Length /
                                (CanSprintThisAction ? controlledUnit.DeltaMovement * 2 : controlledUnit.DeltaMovement));
                    // A unit that does not phase adds 0.5 for each unit on the obstructed path.
                    // For example, 8 steps at movement 4 with two units in the way costs 2 + 1 =
                    // 3.
                    if (controlledUnit.Motor.phases == false)
                    {
                        obsValue += obsPath.tiles.GetUnits().Count * 0.5f;
                    }
                }

                // The obstructed route is used only when strictly cheaper. A path that does not
                // reach stays at float.MaxValue, so when neither path reaches, nothing is added.
                if (unobsValue > obsValue)
                {
                    // With no movable tile along the obstructed path, the unit tries to attack the
                    // first blocker. It attacks in place if the blocker is in attack range, or
                    // from any move tile that reaches it when two action points remain and the
                    // blocker is within movement plus range.
                    var furthest = obsPath.GetFarthestMovable(controlledUnit, false);
                    if (furthest == null)
                    {
                        var obsUnit = obsPath.GetFirstObstacle();
                        if (obsUnit && obsUnit.canBeAttackedByAI)
                        {
                            if(attackTiles.Contains(obsUnit.CurrentTile))
                            {
                                var tiles = RangeFinder.GetSpreadTilesForSkill(controlledUnit, controlledUnit.attackSkill, obsUnit.CurrentTile, false);
                                var action = new AISkillAction(k_BaseAttackValue * 5, obsUnit.CurrentTile, null, controlledUnit.attackSkill, tiles);
                                actions.Add(action);
                            }
                            else if (controlledUnit.ActionPoints == 2 && controlledUnit.CurrentTile.DistanceTo(obsUnit.CurrentTile) <= controlledUnit.DeltaMovement + controlledUnit.attackSkill.maxRange)
                            {
                                foreach (var moveTile in moveTiles)
                                {
                                    if (RangeFinder.GetSpreadTilesForSkill(controlledUnit, controlledUnit.attackSkill, moveTile).Contains(obsUnit.CurrentTile))
                                    {
                                        var tiles = RangeFinder.GetSpreadTilesForSkill(controlledUnit, controlledUnit.attackSkill, obsUnit.CurrentTile, false);
                                        var action = new AISkillAction(k_BaseAttackValue * 5, obsUnit.CurrentTile, moveTile, controlledUnit.attackSkill, tiles);
                                        actions.Add(action);
                                    }
                                }
                            }
                        }
                    }
                    else if (controlledUnit.ActionPoints == 2)
                    {
                        if (CanSprintThisAction)
                        {
                            var sprinted = obsPath.GetFarthestMovable(controlledUnit, CanSprintThisAction);
                            actions.Add(new AIMoveAction(k_BaseAttackValue * 3f, sprinted, unit.CurrentTile));
                        }

                        var obstacle = obsPath.GetFirstObstacle();
                        if (obstacle)
                        {
                            if (obstacle.canBeAttackedByAI)
                            {
                                var skill = controlledUnit.attackSkill;
                                // Range is checked from furthest, the tile the unit would stand on
                                // after moving along the obstructed path.
                                var tilesAroundTarget = RangeFinder.GetTilesAroundTarget(furthest, skill.minRange, skill.maxRange);
                                if (tilesAroundTarget.Contains(obstacle.CurrentTile))
                                {
                                    
                                    
                                    var tiles = RangeFinder.GetSpreadTilesForSkill(controlledUnit,
                                        controlledUnit.attackSkill, obstacle.CurrentTile, false);
                                    var action = new AISkillAction(k_BaseAttackValue * 5, obstacle.CurrentTile,
                                        furthest,
                                        controlledUnit.attackSkill, tiles);
                                    actions.Add(action);
                                }
                                else 
                                {
                                    actions.Add(new AIMoveAction(k_BaseAttackValue * 3f, furthest, unit.CurrentTile));
                                }
                            }
                        }
                        else
                        {
                            
                            actions.Add(new AIMoveAction(k_BaseAttackValue * 3f, furthest, unit.CurrentTile));
                        }
                    }
                    else
                    {
                        // With one action point left, the unit can only move.
                        actions.Add(new AIMoveAction(k_BaseAttackValue * 3f, furthest, unit.CurrentTile));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Forces actions aimed at the taunter with value 10000, far above normal scores. If the
    /// taunter is in attack range, the unit attacks in place. Otherwise it moves next to the
    /// taunter and attacks when two action points remain, or only moves. Failing that, it moves as
    /// far as possible along the obstructed path, or else waits facing the taunter.
    /// </summary>
    protected void WeightTauntedAction(Unit tauntingUnit)
    {
        if(RangeFinder.GetTilesAroundTarget(controlledUnit.CurrentTile, 1, controlledUnit.attackSkill.maxRange).Contains(tauntingUnit.CurrentTile))
        {
            // the large bonus to base k_BaseAttackValue should encourage ai to listen to taunts
            actions.Add(new AISkillAction(10000, tauntingUnit.CurrentTile, null, controlledUnit.attackSkill, new List<Tile> { tauntingUnit.CurrentTile }));
        }
        else if (controlledUnit.CanPerformMovement)
        {
            foreach (Tile moveTile in moveTiles)
            {
                // This tests whether the taunter is within one tile of the move tile, regardless
                // of the attack skill's range. Only the first such tile is used because of the
                // return below.
                if (RangeFinder.GetTilesAroundTarget(moveTile, 0, 1).Contains(tauntingUnit.CurrentTile))
                {
                    if (controlledUnit.CanPerformAction && controlledUnit.ActionPoints == 2)
                    {
                        actions.Add(new AISkillAction(10000, tauntingUnit.CurrentTile, moveTile, controlledUnit.attackSkill, new List<Tile> { tauntingUnit.CurrentTile }));
                    }
                    else
                    {
                        actions.Add(new AIMoveAction(10000, moveTile, tauntingUnit.CurrentTile));
                    }
                    return;
                }
            }
            // The obstructed path is stored in the shared path field.
            path = Pathfinder.GetObstructedPath(controlledUnit.CurrentTile, tauntingUnit.CurrentTile);
            var farthestmove = path.GetFarthestMovable(controlledUnit, controlledUnit.Brain.canSprint && (controlledUnit.ActionPoints == 2));
            // A null tile means no position along the path can be reached, so the unit waits
            // instead.
            if (farthestmove)
            {
                actions.Add(new AIMoveAction(10000, farthestmove, tauntingUnit.CurrentTile));
            }
            else
            {
                actions.Add(new AIWaitAction(10000, canGuard, tauntingUnit.CurrentTile));
            }
        }
        else
        {
            actions.Add(new AIWaitAction(10000, canGuard, tauntingUnit.CurrentTile));
        }
    }

    /// <summary>
    /// Scores one skill from each candidate move tile. An unusable skill falls back to its lesser
    /// version or is skipped. Summons go to the first free tile in range. Other skills stand the
    /// unit on each move tile, gather target tiles by cast and spread mode, pass them to
    /// GenerateSkillAction, and then return the unit to memoryTile.
    /// </summary>
    protected void WeightSkill(Skill skill)
    {
        if(!skill.CanBeUsed(controlledUnit))
        {
            if(skill.lesserSkill != null && skill.lesserSkill.CanBeUsed(controlledUnit))
            {
                skill = skill.lesserSkill;
            }
            else
            {
                return;
            }
        }

        if(skill.skillType == SkillType.Summon)
        {
            // Summons ignore movement and use only tiles around the current tile. The first tile
            // becomes the target and all of them are passed along.
            var tiles = RangeFinder.GetTilesAroundTarget(controlledUnit.CurrentTile, skill.minRange,
                skill.maxRange, true, false);
            if(tiles.Count > 0)
            {
                var action = new AISkillAction(k_SummonValue, tiles[0], null, skill, tiles);
                actions.Add(action);
            }
        }
        else
        {
            foreach (var moveTile in moveTiles)
            {
                //Continue if we're moving onto something
                if (moveTile != controlledUnit.CurrentTile)
                {
                    if (moveTile.StopsMovement)
                    {
                        continue;
                    }
                }

                //Continue if we're in a sprint
                if (controlledUnit.ActionPoints == 1 && moveTile != controlledUnit.CurrentTile)
                {
                    continue;
                }

                //Focus skills can't be cast after a move action!
                if (skill.isFocus == false && controlledUnit.ActionPoints == 2 && moveTile != controlledUnit.CurrentTile && skill.lesserSkill != null)
                    skill = skill.lesserSkill;

                if (moveTile != controlledUnit.CurrentTile)
                {
                    // Tiles whose path is interrupted are skipped. The current tile needs no path.
                    if (Pathfinder.GetPath(controlledUnit, moveTile).interrupted)
                    {
                        continue;
                    }
                }

                // Moves the unit onto the tile in the grid model so that range, line and unit
                // queries see it there. The end of the loop body undoes this.
                controlledUnit.CurrentTile.unit = null;
                controlledUnit.CurrentTile = moveTile;
                moveTile.unit = controlledUnit;

                // Automatic skills have one fixed area from the tile, while manual ones try each
                // possible aim separately.
                if (skill.castMode == CastMode.Automatic)
                {
                    List<Tile> tiles = null;
                    switch (skill.areaSpreadMode)
                    {
                        case AreaSpreadMode.Spread:
                            tiles = RangeFinder.GetSpreadTilesForSkill(controlledUnit, skill, moveTile, false);
                            break;
                        case AreaSpreadMode.Linear:
                            // Linear and cone queries return one tile list per direction, which
                            // are merged into a single list for automatic casts.
                            tiles = RangeFinder.GetLinearTilesForSkill(controlledUnit, skill, moveTile).ToSingleList();
                            break;
                        case AreaSpreadMode.Cone:
                            tiles = RangeFinder.GetConeTilesForSkill(controlledUnit, skill, moveTile).ToSingleList();
                            break;
                    }

                    var units = tiles.GetUnits();
                    GenerateSkillAction(moveTile, controlledUnit.CurrentTile, skill, tiles, units);
                }
                else if (skill.castMode == CastMode.Manual)
                {
                    switch (skill.areaSpreadMode)
                    {
                        case AreaSpreadMode.Spread:
                        {
                            // Each tile in reach is tried as a center, and its spread area is
                            // scored on its own.
                            var tilesAround = RangeFinder.GetSpreadTilesForSkill(controlledUnit, skill, moveTile);
                            foreach (var target in tilesAround)
                            {
                                var tiles = RangeFinder.GetSpreadTilesForSkill(controlledUnit, skill, target, false);
                                var units = tiles.GetUnits();
                                GenerateSkillAction(moveTile, target, skill, tiles, units);
                            }

                            break;
                        }
                        case AreaSpreadMode.Linear:
                        {
                            var linearTiles = RangeFinder.GetLinearTilesForSkill(controlledUnit, skill, moveTile);
                            // Each direction's line is scored separately, aimed at its first tile.
                            // Empty lines and lines with no units are skipped.
                            for (int i = 0; i < linearTiles.Count; i++)
                            {
                                if (linearTiles[i].Count == 0)
                                {
                                    continue;
                                }

                                var linear = linearTiles[i];
                                var units = linear.GetUnits();
                                if (units.Count == 0)
                                {
                                    continue;
                                }

                                GenerateSkillAction(moveTile, linear[0], skill, linear, units);
                            }

                            break;
                        }
                        case AreaSpreadMode.Cone:
                        {
                            var linearTiles = RangeFinder.GetConeTilesForSkill(controlledUnit, skill, moveTile);
                            for (int i = 0; i < linearTiles.Count; i++)
                            {
                                if (linearTiles[i].Count == 0)
                                {
                                    continue;
                                }

                                var linear = linearTiles[i];
                                var units = linear.GetUnits();
                                GenerateSkillAction(moveTile, linear[0], skill, linear, units);
                            }

                            break;
                        }
                    }
                }

                // Without this restore, the next iteration would start on the wrong tile and the
                // tried tile would still point at the unit.
                moveTile.unit = null;
                controlledUnit.CurrentTile = memoryTile;
                memoryTile.unit = controlledUnit;
            }
        }

    }
    
    /// <summary>
    /// Sums per-unit scores for one placement and records it only if the total is positive, after a
    /// distance adjustment. Neutral units are ignored. For a manual team-attack skill hitting an
    /// opponent, when more than one matching unit can join, an AITeamSkill worth 4 is added instead
    /// of scoring that unit.
    /// </summary>
    protected void GenerateSkillAction(Tile moveTile, Tile targetTile, Skill skill, List<Tile> affectedTiles, List<Unit> affectedUnits)
    {
        var projectedValue = 0f;
        foreach (var unit in affectedUnits)
        {
            if (unit.team == Team.Neutral) continue;
            //Special case: Group taunt
            if (skill.castMode != CastMode.Automatic && skill.causesTeamAttack && unit.IsOppositeTeam(controlledUnit) && !(controlledUnit.HasStatusEffect(StatusEffectType.Charm)))
            {
                var groupUnits = RangeFinder.GetEnemyTeamSkillUnits(unit.CurrentTile, controlledUnit);
                // Only units with the controlled unit's identifier are kept. The loop runs
                // backwards so RemoveAt does not skip entries.
                for (int i = groupUnits.Count - 1; i >= 0; i--)
                {
                    if (groupUnits[i].identifier != controlledUnit.identifier)
                    {
                        groupUnits.RemoveAt(i);
                    }
                }

                if (groupUnits.Count > 1)
                {
                    var teamAction = new AITeamSkill(k_BaseAttackValue * 4, moveTile, unit, groupUnits);
                    actions.Add(teamAction);
                    continue;
                }
            }

            projectedValue += WeightSkillActionOnUnit(controlledUnit, unit, moveTile, skill);
        }

        //Weighting a skill action is an expensive operation. 
        if (projectedValue <= 0) return;
        // Adjusts by distance from the starting tile. Starting 5 from the target and moving 3
        // tiles to end 2 away subtracts 0.15. Ending farther from the target than the start adds
        // 0.05 per tile to the target. Staying put changes nothing.
        if (memoryTile)
        {
            var attackedFromDistance = moveTile.DistanceTo(memoryTile);
            var appliedToDistance = targetTile.DistanceTo(memoryTile);
            var attackedToDistance = targetTile.DistanceTo(moveTile);

            //This penalty applies when they are closer to the target than we are. We want to get closer
            if (attackedToDistance <= appliedToDistance)
            {
                projectedValue -= attackedFromDistance * k_MoveStepCost;
            }
            //This penalty applies when we are closer to the target than them. We don't want to get closer
            else
            {
                projectedValue += attackedToDistance * k_MoveStepCost;
            }
        }

        var action = new AISkillAction(projectedValue, targetTile, moveTile, skill, affectedTiles);
        actions.Add(action);
    }

    /// <summary>
    /// Turns one skill's effect on one receiver into a score. It adds a delayed-cast adjustment, a
    /// damage or heal value, a forced-movement value and status-effect values. Each is previewed
    /// into one SkillResult without being applied, and signs flip so that helping opponents or
    /// harming allies counts against the action.
    /// </summary>
    protected float WeightSkillActionOnUnit(Unit instigator, Unit receiver, Tile fromTile, Skill skill)
    {
        var projectedValue = 0f;

        var skillResult = new SkillResult(instigator, receiver);

        // Delayed skills score +2 on a tile without pending delayed skills when the receiver
        // cannot move or is stunned. They lose 0.15 (0.25 × 0.6) when the tile already has one.
        if (skill.castTime == CastTime.Delayed)
        {
            if (receiver.CurrentTile.HasDelayedSkills == false)
            {
                if (receiver.CanPerformMovement == false || receiver.HasStatusEffect(StatusEffectType.Stun))
                {
                    projectedValue += k_DelayedSkillIntoImmobileBonus;
                }
            }
            else
            {
                projectedValue -= k_BackstabBonus * 0.6f;
            }
        }

        var valueProjection = 0f;
        if (skill.HasValueModifier)
        {
            // The preview fills skillResult, whose fatalBlow and backstab flags are read below.
            DamageManager.PreviewValueResult(instigator, receiver, fromTile, skill, skillResult);
            if (skill.skillType == SkillType.Heal)
            {
                // For example, a receiver at 25% health gets 1 × 1.5 + 1 = 2.5, one at 40% gets
                // 1.5, and one above 50% stays at 1.
                valueProjection = k_HealValue;
                
                //Prefer to heal close to death. In the case of healing having an overheal a margin is given to opportunistically heal.
                if (receiver.NormalizedHealth <= 0.5f)
                {
                    valueProjection *= 1.5f;
                }

                if (receiver.NormalizedHealth < 0.3f)
                {
                    valueProjection += k_HealingDyingBonus;
                }

                //If this is normally a damaging skill, treat it as harmful if it heals players
                if (receiver.IsOppositeTeam(controlledUnit))
                {
                    valueProjection = -valueProjection;
                }
            }
            else
            {
                //Offensive skills - Kills get a bonus, others get a bonus if they're about to perform a critical hit/backstab
                if (skillResult.fatalBlow)
                {
                    valueProjection = k_BaseKillValue;
                }
                else
                {
                    // A non-lethal hit on a receiver more than one tile from the starting tile
                    // loses 0.03 per tile, so 4 tiles gives 0.88. A backstab instead gives 1.25
                    // with no distance penalty.
                    valueProjection = k_BaseAttackValue;
                    if (skillResult.backstab)
                    {
                        valueProjection += (valueProjection * k_BackstabBonus);
                    }
                    else
                    {
                        if (memoryTile)
                        {
                            var dist = memoryTile.DistanceTo(receiver.CurrentTile);
                            if (dist > 1)
                            {
                                valueProjection -= (k_DistanceToTargetPenalty * dist);
                            }
                        }
                    }
                }

                // Damage to units on the instigator's team is negated, using the team as swapped
                // in StartBrain.
                if (receiver.team == instigator.team)
                {
                    valueProjection = -valueProjection;
                }
            }
        }

        var movementValue = 0f;
        // Forced movement is scored only for receivers that can be moved. The preview sets the
        // landing tile, any impacted unit and the value read below.
        if (skill.forcedMovement.type != MovementType.None && DamageManager.CanUnitBeMoved(receiver))
        {
            DamageManager.PreviewForcedMovementResult(instigator, receiver, skill, skillResult);
            // Landing the receiver on a tile with an effect is worth 0.25.
            if (skillResult.toTile && skillResult.toTile.effect != null)
            {
                movementValue += k_PushToTileEffectBonus;
            }

            if (skill.forcedMovement.type == MovementType.Swap)
            {
                // A swap loses 0.25 whenever the preview set fromTile.
                if (skillResult.fromTile != null)
                {
                    projectedValue -= k_MovedIntoTileEffectPenalty;
                }
            }
            //Damage from environment to bad guys is good to AI. Look at lure's bait bomb
            else
            {
                var obs = skillResult.impactedUnit;
                // If the moved unit hits an opposite-team unit, the score gains 5 when half the
                // result value would kill it. Otherwise it gains the value as a fraction of the
                // receiver's max health, so 6 against 20 health gives 0.3.
                if (obs && obs.team != controlledUnit.team)
                {
                    if (obs.IsOppositeTeam(controlledUnit))
                    {
                        if (DamageManager.WillKill(skillResult.value / 2, obs))
                        {
                            movementValue += k_BaseKillValue;
                        }
                        else
                        {
                            movementValue += (float) skillResult.value / receiver.MaxHealth;
                        }
                    }
                }
            }

            // Moving a unit on the same team negates the movement score, but not the swap penalty.
            if (receiver.team == controlledUnit.team)
            {
                movementValue = -movementValue;
            }
        }

        projectedValue += valueProjection + movementValue;

        var effectTargetScore = 0f;
        DamageManager.PreviewSkillEffects(instigator, receiver, skill, skillResult);
        for (int i = 0; i < skillResult.appliedEffects.Count; i++)
        {
            // An effect already present adds value only if the new duration is at least 2 turns
            // longer. An existing 1-turn effect is worth renewing at 3 turns but not at 2.
            var preExistingApplied = receiver.GetStatusEffect(skillResult.appliedEffects[i].type);
            //Only add to the value if we don't have this debuff, or if we would extend it by 2 turns or more
            if (preExistingApplied == null ||
                skillResult.appliedEffects[i].duration >= preExistingApplied.duration + 2)
            {
                effectTargetScore += GetEffectValue(skillResult.appliedEffects[i].type, true);
            }
        }

        for (int i = 0; i < skillResult.removedEffects.Count; i++)
        {
            // Removed effects are scored with added false. Removing a stat buff costs 0.25, while
            // removing other listed effects still adds their value.
            effectTargetScore += GetEffectValue(skillResult.removedEffects[i], false);
        }

        projectedValue += effectTargetScore;

        return projectedValue;
    }

    /// <summary>
    /// Fixed weights per status effect. Only the stat group and MoveUp change sign with added, and
    /// types not listed score 0.
    /// </summary>
    protected float GetEffectValue(StatusEffectType effectType, bool added)
    {
        switch (effectType)
        {
            case StatusEffectType.Weakness:
                return 0.25f;
            case StatusEffectType.Chill:
                return 0.25f;
            case StatusEffectType.Charm:
                return 2f;
            case StatusEffectType.Freeze:
                return 0.25f;
            case StatusEffectType.MightUp:
            case StatusEffectType.MightDown:
            case StatusEffectType.FinesseUp:
            case StatusEffectType.FinesseDown:
            case StatusEffectType.ArmorUp:
            case StatusEffectType.ArmorDown:
            case StatusEffectType.Evasion:
            case StatusEffectType.CriticalUp:
            case StatusEffectType.FrostArmor:
                return added ? 0.25f : -0.25f;
            case StatusEffectType.Guard:
                return 0.5f;
            case StatusEffectType.GreaterGuard:
                return 0.5f;
            case StatusEffectType.Stability:
                return 0.5f;
            case StatusEffectType.Regen:
                return 0.5f;
            case StatusEffectType.Resistance:
                return 0.5f;
            case StatusEffectType.Restrain:
                return 0.5f;
            case StatusEffectType.Bleed:
                return 0.5f;
            case StatusEffectType.Burn:
                return 0.5f;
            case StatusEffectType.Stun:
                return 2f;
            case StatusEffectType.Poison:
                return 2f;
            case StatusEffectType.MoveUp:
                return added ? 0.5f : -0.5f;
            case StatusEffectType.SecondChance:
                return 3f;
            // Good value for the AI to sleep the biggest threat
            case StatusEffectType.Sleep:
                return 1f;
            case StatusEffectType.Taunt:
                return 2f;
            case StatusEffectType.Rage:
                return 1f;
            case StatusEffectType.Immunity:
                return 2f;
        }

        return 0;
    }
    
    /// <summary>
    /// Unity calls this in the editor when inspector values change, tying controlledUnit to this
    /// GameObject's Unit component.
    /// </summary>
    void OnValidate()
    {
        controlledUnit = GetComponent<Unit>();
    }

}
