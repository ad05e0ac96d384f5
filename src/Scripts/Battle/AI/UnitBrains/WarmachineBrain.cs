/*
 * Drives a unit that crosses the grid column by column toward x = 0, cycling its turns through
 * Move, Attack and WaitForRockFall. Start spawns the summon waves and places the controlled unit
 * last in the battle lists, and OnBattleStarted hides the tiles under stop rocks. The move action
 * advances one column at a time, pushing and damaging units in its way and removing each column it
 * enters. When the next column holds a stop rock, it crashes, destroys the rock and schedules
 * falling rocks. Attacks alternate cannon and flamethrower, and entering the explosive barrel's
 * column makes the next turn a die action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WarmachineBrain : AIBrainBase
{
    [SerializeField]
    private int xPosition = default;
    [SerializeField]
    private bool shouldDie = default;

    private WarmachineAction warmachineAction = WarmachineAction.Move;
    private WarmachineDestruction warmachineDestruction;
    /// <summary>
    /// Toggled after every attack. It starts false, so attacks go cannon, flamethrower, cannon, and
    /// so on.
    /// </summary>
    private bool willFlame = default;

    [SerializeField]
    private List<Unit> stopRocks = default;
    [SerializeField]
    private Unit explosiveBarrel = default;

    [Header("Animation VFXs")]
    [SerializeField]
    private GameObject crashGroup = default;
    [SerializeField]
    private GameObject moveGroup = default;
    [SerializeField]
    private GameObject cannonGroup = default;
    [SerializeField]
    private GameObject moveStartGroup = default;
    [SerializeField]
    private GameObject flameThrowerGroup = default;

    [SerializeField]
    private RockFallAction rockFallAction = default;
    [SerializeField]
    private Boolean warmachineReset = default;

    private Grid grid;

    [SerializeField]
    private int pushDamage = 5;

    [SerializeField]
    private Skill cannonSkill = default;
    [SerializeField]
    private Skill flamethrower = default;

    [SerializeField]
    private WarmachineSummonWave[] summonWaves = default;

    [System.Serializable]
    public class WarmachineSummonWave
    {
        public WarmachineSummonUnit[] summons;
    }

    [System.Serializable]
    public class WarmachineSummonUnit
    {
        public Unit unit;
        public Vector2 coordinates;
    }

    private void Awake()
    {
        warmachineDestruction = GetComponent<WarmachineDestruction>();
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillLoadGame, StopAllCoroutines);
    }

	protected override void Start()
    {
        base.Start();

        grid = Grid.Instance;
        // Works on a clone, so PrepareFall and OnBeforePlayerTurn change a copy rather than the
        // assigned asset.
        rockFallAction = Instantiate(rockFallAction);

        xPosition = (int)grid.size.x;
        // Example: a grid 10 columns wide puts the unit at world x 30, z 4.5.
        if (warmachineReset.isTrue)
        {
            transform.position = new Vector3((xPosition * 3), 0, 4.5f);
        }

        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleStarted, OnBattleStarted);

        for (int i = 0; i < summonWaves.Length; i++)
        {
            WarmachineSummonWave summonWave = summonWaves[i];

            EnemyGroup enemyGroup = new EnemyGroup();

            for (int j = 0; j < summonWave.summons.Length; ++j)
            {
                WarmachineSummonUnit summonUnit = summonWave.summons[j];

                Tile tile = grid.tiles[summonUnit.coordinates];
                Unit unit = UnitFactory.CreateUnit(summonUnit.unit);
                // Units from every wave after the first start with an Unaware effect built with i
                // + 1: wave 1 gets 2, wave 2 gets 3, and wave 0 gets none.
                if (i > 0)
                {
                    DamageManager.AddEffect(unit, new StatusEffect(StatusEffectType.Unaware, i + 1, false));
                }
                enemyGroup.AddUnit(unit);
                unit.LookInDirection(LookDirection.Right);
                unit.SetOnTile(tile);
                battleManager.enemyUnits.Add(unit);
                battleManager.allUnits.Add(unit);
            }
        }

        // Removing and re-adding moves the controlled unit to the end of both lists, after every
        // summoned unit.
        battleManager.enemyUnits.Remove(controlledUnit);
        battleManager.allUnits.Remove(controlledUnit);
        battleManager.enemyUnits.Add(controlledUnit);
        battleManager.allUnits.Add(controlledUnit);
    }

    private void OnBattleStarted()
    {
        warmachineReset.isTrue = true;
        controlledUnit.CurrentTile = Grid.GetTile(new Vector2(grid.size.x - 1, 1));
        foreach(Tile t in grid.tiles.Values)
        {
            Unit unit = t.unit;
            if(unit != null)
            {
                if(IsStopRock(unit))
                {
                    // Stop-rock tiles are made unwalkable and hidden until the move action crashes
                    // into that rock and restores its tile.
                    t.walkable = false;
                    t.gameObject.SetActive(false);
                }
            }
        };

        // Unsubscribes itself, so this setup runs once per brain.
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleStarted, OnBattleStarted);
    }

    public bool IsStopRock(Unit unit)
    {
        // Matches by hash rather than by reference. Find returns null when no stop rock matches,
        // which gives false.
        return stopRocks.Find(u => u.hash == unit.hash) != null;
    }

    public bool IsStopRock(List<Unit> units)
    {
        foreach (Unit unit in units)
        {
            if (IsStopRock(unit)) return true;
        }

        return false;
    }

    private void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillLoadGame, StopAllCoroutines);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleStarted, OnBattleStarted);
    }

    public override AIActionBase StartBrain()
    {
        // The turn cycle is Move to Attack, Attack to WaitForRockFall, and WaitForRockFall back to
        // Move. Move and WaitForRockFall lower battleManager.UnitTurn by one and return their
        // action directly, while Attack fills actions and goes through GetBestAction. A value with
        // no case here also reaches GetBestAction, with the action list just cleared.
        actions.Clear();

        if (shouldDie)
        {
            return new WarmachineDieAction(999f);
        }

        switch (warmachineAction)
        {
            case WarmachineAction.WaitForRockFall:
                battleManager.UnitTurn--;
                warmachineAction = WarmachineAction.Move;
                return new WaitForRockFallAction(999f);
            case WarmachineAction.Move:
                battleManager.UnitTurn--;
                warmachineAction = WarmachineAction.Attack;
                return new WarmachineMoveAction(999f);
            case WarmachineAction.Attack:

                warmachineAction = WarmachineAction.WaitForRockFall;
                moveTiles.Add(grid.tileList[0]);

                if (willFlame)
                {
                    actions.Add(GenerateFlameThrowerAction());
                }
                else
                {
                    GenerateCannonActions();
                }

                willFlame = !willFlame;
                break;
        }

        return GetBestAction();
    }

    private void GenerateCannonActions()
    {
        // The cannon aims at a random player unit's current tile and covers the tiles around it
        // between the skill's minimum and maximum area of effect.
        Unit randomUnit = battleManager.playerUnits.GetRandom();
        actions.Add(new WarmachineCannon(999f, randomUnit.CurrentTile, null, cannonSkill,
            RangeFinder.GetTilesAroundTarget(randomUnit.CurrentTile, cannonSkill.minAreaOfEffect, cannonSkill.maxAreaOfEffect)));
    }

    private class WarmachineCannon : AISkillAction
    {
        public WarmachineCannon(float value, Tile targetTile, Tile moveTile, Skill skill, List<Tile> affectedTiles) :
            base (value, targetTile, moveTile, skill, affectedTiles)
        {

        }

        public override IEnumerator Execute(Unit controlledUnit)
        {
            WarmachineBrain warmachineBrain = controlledUnit.GetComponentInChildren<WarmachineBrain>();
            // Turning the group off and on again restarts its effects even if it is still active
            // from the previous shot.
            warmachineBrain.cannonGroup.SetActive(false);
            warmachineBrain.cannonGroup.SetActive(true);

            yield return controlledUnit.Actions.UseSkill(skill, targetTile, affectedTiles);
            yield return controlledUnit.Anim.WaitForCurrentAnimToFinish();
            // Action points are set to 2 only after the skill and its animation have finished.
            controlledUnit.ActionPoints = 2;
        }
    }

    private AIActionBase GenerateFlameThrowerAction()
    {
        List<Tile> tiles = new List<Tile>();
        // Collects six tiles: the three columns left of xPosition in row 1, then the same columns
        // in row 2. Example: xPosition 8 gives (7,1), (6,1), (5,1), (7,2), (6,2), (5,2), and the
        // target is tiles[1], which is (6,1).
        Vector2 coordinates = new Vector2(xPosition, 1);

        for (int i = 1; i <= 3; ++i)
        {
            coordinates.x = xPosition - i;
            tiles.Add(grid.tiles[coordinates]);
        }

        coordinates.y = 2;

        for (int i = 1; i <= 3; ++i)
        {
            coordinates.x = xPosition - i;
            tiles.Add(grid.tiles[coordinates]);
        }

        return new WarmachineFlamethrower(999f, tiles[1], null, flamethrower, tiles);
    }

    private class WarmachineFlamethrower : AISkillAction
    {
        public WarmachineFlamethrower(float value, Tile targetTile, Tile moveTile, Skill skill, List<Tile> affectedTiles) :
            base(value, targetTile, moveTile, skill, affectedTiles)
        {

        }

        public override IEnumerator Execute(Unit controlledUnit)
        {
            WarmachineBrain warmachineBrain = controlledUnit.GetComponentInChildren<WarmachineBrain>();

            // The flame group stays active only while the skill and its animation run.
            warmachineBrain.flameThrowerGroup.SetActive(true);

            yield return controlledUnit.Actions.UseSkill(warmachineBrain.flamethrower, affectedTiles[1], affectedTiles);
            yield return controlledUnit.Anim.WaitForCurrentAnimToFinish();

            warmachineBrain.flameThrowerGroup.SetActive(false);
        }
    }

    private class WarmachineDieAction : AIActionBase
    {
        public WarmachineDieAction(float value) : base(value)
        {
        }

        public override IEnumerator Execute(Unit controlledUnit)
        {
            WarmachineBrain warmachineBrain = controlledUnit.Brain as WarmachineBrain;


            // Disabling the animator and the stepped player freezes the unit's current pose before
            // the other enemies are killed.
            Animator animator = warmachineBrain.GetComponentInChildren<Animator>();
            animator.enabled = false;
            SteppedAnimatorPlayer stepAnimations = warmachineBrain.GetComponentInChildren<SteppedAnimatorPlayer>();
            stepAnimations.enabled = false;

            // If that objective exists, it is passed to TryToCompleteObjective with false before
            // the remaining enemies are killed.
            if (Objectives.TryGetObjective(ObjectiveType.DefeatAllEnemiesBeforeTheTarget, out Objective defeatAllObjective))
            {
                Objectives.TryToCompleteObjective(defeatAllObjective, false);
            }

            List<Unit> enemies = warmachineBrain.battleManager.enemyUnits;

            // The warmachine is taken out of the list first so the loop below does not damage it.
            enemies.RemoveAll(u => u == controlledUnit);
            // Iterates backward so the indices stay valid if Damage removes a dying unit from this
            // list.
            for (int i = enemies.Count - 1; i >= 0; i--)
            {
                enemies[i].Damage(999);
            }

            BattleManager.Instance.enemyUnits.RemoveAll(unit => unit == controlledUnit);
            CameraController.Instance.WorldLookAt(controlledUnit.UnitCenter);

            yield break;
        }
    }

    private class WaitForRockFallAction : AIActionBase
    {
        public WaitForRockFallAction(float value) : base(value)
        {
        }

        public override IEnumerator Execute(Unit controlledUnit)
        {
            WarmachineBrain warmachineBrain = controlledUnit.Brain as WarmachineBrain;
            yield return warmachineBrain.rockFallAction.OnBeforePlayerTurn();
        }
    }

    private class WarmachineMoveAction : AIActionBase
    {
        public WarmachineMoveAction(float value) : base(value)
        {
        }

        public override IEnumerator Execute(Unit controlledUnit)
        {
            WarmachineBrain warmachineBrain = controlledUnit.Brain as WarmachineBrain;
            warmachineBrain.moveGroup.SetActive(true);
            warmachineBrain.moveStartGroup.SetActive(true);
            warmachineBrain.crashGroup.SetActive(false);

            // Each pass of the loop moves one column left. The loop ends only through the yield
            // break, when the next column holds a stop rock.
            controlledUnit.Anim.SetTriggerInstant(DCHashes.StartWalking);
            while (true)
            {
                int nextX = warmachineBrain.xPosition - 1;
                List<Tile> tilesInRow = warmachineBrain.GetTilesInRow(nextX);

                List<Unit> unitsInRow = tilesInRow.GetUnits();

                // A stop rock in the next column ends the walk without changing xPosition, so the
                // unit stays beside the rock.
                if (warmachineBrain.IsStopRock(unitsInRow))
                {
                    warmachineBrain.moveGroup.SetActive(false);
                    warmachineBrain.moveStartGroup.SetActive(false);
                    warmachineBrain.crashGroup.SetActive(true);

                    controlledUnit.Anim.SetTriggerInstant(DCHashes.StopWalking);

                    warmachineBrain.warmachineDestruction.NextImpact();
                    foreach (Unit unit in unitsInRow)
                    {
                        if(unit.team == Team.Neutral && warmachineBrain.IsStopRock(unit))
                        {
                            // This tile was hidden and made unwalkable in OnBattleStarted, so it
                            // is restored before the rock is destroyed.
                            unit.CurrentTile.walkable = true;
                            unit.CurrentTile.gameObject.SetActive(true);
                            DamageManager.SimpleDamageUnit(999, unit, false);
                        }
                    }

                    // Picks up to two falling tiles further left. x starts two columns behind the
                    // unit and drops by 1 or 2 per pick, since integer Random.Range excludes its
                    // upper bound, and y is 0 to 3. Example: xPosition 8 starts x at 6, then gives
                    // for instance 4 and 3. Picking stops once x reaches 0 or less, and missing or
                    // unwalkable tiles are skipped.
                    int fallingX = warmachineBrain.xPosition - 2;
                    List<Tile> fallingTiles = new List<Tile>();
                    for (int i = 0; i < 2; i++)
                    {
                        fallingX -= Random.Range(1, 3);
                        int fallingY = Random.Range(0, 4);

                        if (fallingX <= 0) break;

                        if (Grid.GetTile(new Vector2(fallingX, fallingY), out Tile fallingTile))
                        {
                            if (fallingTile.walkable)
                            {
                                fallingTiles.Add(fallingTile);
                            }
                        }
                    }

                    if (fallingTiles.Count > 0)
                    {
                        warmachineBrain.rockFallAction.PrepareFall(fallingTiles);
                    }

                    yield return YieldReturns.oneSecond;
                    yield break;
                }

                // The unit commits to the column before scanning it, so PushUnits works on the
                // column just entered.
                warmachineBrain.xPosition--;

                foreach (Unit unit in unitsInRow)
                {
                    // Entering the barrel's column only flags shouldDie. The die action runs on
                    // the next StartBrain call.
                    if (unit.hash == warmachineBrain.explosiveBarrel.hash)
                    {
                        warmachineBrain.shouldDie = true;
                    }

                    if(unit is Obstacle)
                    {
                        unit.Damage(999);
                        continue;
                    }
                }

                // Pushing runs before the column is hidden, so units are moved off the tiles that
                // are about to disappear.
                warmachineBrain.PushUnits();

                foreach (Tile tile in tilesInRow)
                {
                    tile.walkable = false;
                    tile.gameObject.SetActive(false);
                }

                Vector3 startPos = controlledUnit.transform.position;
                // Glides to the new column over half a second, since t grows by twice the frame
                // time.
                Vector3 endPos = new Vector3((nextX * 3) + 2, 0, 4.5f);

                float t = 0f;

                while (t < 1)
                {
                    t += Time.deltaTime * 2;
                    controlledUnit.transform.position = Vector3.Lerp(startPos, endPos, t);
                    yield return null;
                }
            }
        }
    }

    private void PushUnits()
    {
        // Units in the unit's column take pushDamage first, and those it kills are not pushed.
        List<Unit> pushedUnits = GetTilesInRow(xPosition).GetUnits();

        foreach (Unit u in pushedUnits)
        {
            u.Damage(pushDamage);
        }

        pushedUnits.RemoveAll(u => !u.IsAlive);

        // Caps the loop at 100 passes. Each pass handles the last unit in pushedUnits, so the list
        // works as a stack.
        int safetyBreak = 100;
        while (pushedUnits.Count > 0)
        {
            safetyBreak--;
            if (safetyBreak <= 0)
            {
                Debug.LogError("Safety limit reached in push units. This code is fked");
                break;
            }

            Unit unit = pushedUnits[pushedUnits.Count - 1];


            Vector2 coords = unit.CurrentTile.Coordinates;
            coords.x -= 1;

            // A unit already at column 0 has nowhere to go, and the whole push ends with any
            // remaining units unmoved.
            if (coords.x < 0)
            {
                break;
            }

            if(grid.tiles.TryGetValue(coords, out Tile nextTile))
            {
                Unit unitInTile = nextTile.unit;
                if(unitInTile)
                {
                    // A stop rock or the barrel (matched by identifier) is never pushed. Instead
                    // the unit moves to a free neighbour of the blocked tile in that same column.
                    if(IsStopRock(unitInTile) || unitInTile.identifier == explosiveBarrel.identifier)
                    {
                        List<Tile> neighbours = new List<Tile>(nextTile.neighbours);

                        neighbours.RemoveAll(t => t.Coordinates.x != nextTile.Coordinates.x);
                        Tile neighbourWithoutUnit = neighbours.Find(t => t.HasUnit == false);
                        
                        if(neighbourWithoutUnit)
                        {
                            unit.SetOnTile(neighbourWithoutUnit);
                            pushedUnits.RemoveAt(pushedUnits.Count - 1);
                            continue;
                        }

                        // THis is true if there are no neighboring tiles without units
                        List<Unit> neighboringUnits = neighbours.GetUnits();
                        // Failing that, a neighbouring obstacle that is not a stop rock is
                        // destroyed and its tile taken. Otherwise the non-obstacle neighbours are
                        // stacked to be pushed first, and this unit is retried after them.
                        Unit neighboringObstacle = neighboringUnits.Find(u => u is Obstacle && !IsStopRock(u));

                        if (neighboringObstacle)
                        {
                            Tile tileWithObstacle = neighboringObstacle.CurrentTile;
                            neighboringObstacle.Damage(999);
                            unit.SetOnTile(tileWithObstacle);
                            pushedUnits.RemoveAt(pushedUnits.Count - 1);
                        }
                        else
                        {
                            neighboringUnits.RemoveAll(u => u is Obstacle);
                            pushedUnits.AddRange(neighboringUnits);
                        }
                    }

                    else if(unitInTile is Obstacle)
                    {
                        unitInTile.Damage(999);
                        unit.SetOnTile(nextTile);
                        pushedUnits.RemoveAt(pushedUnits.Count - 1);
                        continue;
                    }
                    else
                    {
                        // An occupying unit is stacked on top so it is pushed first. Example: with
                        // A at (5,1) and B at (4,1), B moves to (3,1), then A moves to (4,1).
                        pushedUnits.Add(unitInTile);
                    }
                    continue;
                }
                unit.SetOnTile(nextTile);
                pushedUnits.RemoveAt(pushedUnits.Count - 1);
            }
        }
    }

    private List<Tile> GetTilesInRow(int xRow)
    {
        // Collects the tiles at a fixed x for y 0 to 3, skipping coordinates that have no tile, so
        // the list can hold fewer than four.
        Vector2 coords = new Vector2(xRow, 0);
        List<Tile> tiles = new List<Tile>(4);

        for (int i = 0; i < 4; i++)
        {
            coords.y = i;

            if (grid.tiles.TryGetValue(coords, out Tile t))
            {
                tiles.Add(t);
            }
        }

        return tiles;
    }

    private enum WarmachineAction
    {
        Break,
        WaitForRockFall,
        Move,
        Attack,
        Summon
    }
}
