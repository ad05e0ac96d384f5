/*
 * Spawns copies of a unit onto one grid tile on a turn countdown, capped by how many spawned units
 * are alive. Before each player turn it counts down, and one turn early it shows an indicator and
 * arrows on the tile. After the turn it walks a new unit onto the tile if the tile is empty, then
 * registers the unit with the battle. Unit deaths lower the live count through the death event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitSpawnerTile : EnvironmentAction
{
    [SerializeField]
    private int maxCount = 2;
    [SerializeField]
    private int turnsToSpawn = 3;
    private int nextSpawn;
    private int aliveCount;

    private Tile tile;
    [SerializeField]
    private Unit unit;
    [SerializeField]
    private GameObject arrowsPrefab;
    [SerializeField]
    private Vector2 spawnCoordinates;
    [SerializeField]
    private LookDirection lookDirection;

    private GameObject spawnIndicator;

    private void Awake()
    {
        nextSpawn = turnsToSpawn;
    }

    protected override void Start()
    {
        tile = Grid.GetTile(spawnCoordinates);
        // With no tile at the spawn coordinates, setup stops before base.Start and the
        // instantiations below.
        if(tile == null)
        {
            return;
        } 

        base.Start();

        // Replaces the prefab reference with its scene instance, which OnDestroy later destroys.
        arrowsPrefab = Instantiate(arrowsPrefab);
        arrowsPrefab.SetActive(false);

        // Created far above the grid and hidden until a spawn is announced.
        spawnIndicator = GridHighlighter.Instance.CreateSkillTile(new Vector3(0, 1000, 0));
        spawnIndicator.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        if(spawnIndicator)
        {
            Destroy(spawnIndicator);
        }

        if(arrowsPrefab)
        {
            Destroy(arrowsPrefab);
        }
    }

    public override IEnumerator OnBeforePlayerTurn() {
        // At the cap the countdown pauses, so no warning or spawn comes until a spawned unit dies.
        if(aliveCount == maxCount)
        {
            yield break;
        }

        nextSpawn--;

        // With turnsToSpawn 3, the countdown goes 3 to 2 (nothing), then to 1 (warning); the spawn
        // follows after that turn, giving one spawn every second turn.
        if(nextSpawn == 1)
        {
            CameraController.Instance.WorldLookAt(tile.LookPosition);
            yield return YieldReturns.oneSecond;

            spawnIndicator.transform.position = tile.transform.position;
            spawnIndicator.SetActive(true);
            
            arrowsPrefab.transform.position = spawnIndicator.transform.position;
            arrowsPrefab.transform.forward = lookDirection.ToWorldDirection();
            arrowsPrefab.SetActive(true);

            tile.environmentAction = this;
            yield return YieldReturns.oneSecond;
        }
    }

    public override IEnumerator OnExecuteAfterPlayerTurn() {
        if(nextSpawn > 1)
        {
            yield break;
        }

        // The countdown resets before the occupancy check, so a blocked spawn waits a full cycle.
        nextSpawn = turnsToSpawn;

        if(!tile.IsEmpty || aliveCount >= maxCount)
        {
            yield break;
        }

        CameraController.Instance.WorldLookAt(tile.LookPosition);
        yield return YieldReturns.oneSecond;

        tile.environmentAction = null;;
        spawnIndicator.SetActive(false);
        arrowsPrefab.SetActive(false);

        aliveCount++;
        Unit unitInstance = UnitFactory.CreateUnit(unit);
        unitInstance.OnUnitDeath += ReduceAliveCount;
        // The path starts one grid step behind the tile, against the look direction, so the unit
        // walks forward onto it.
        var movementPath = new List<Vector2>()
        {
            spawnCoordinates - lookDirection.AsGridDirection(),
            spawnCoordinates
        };

        yield return unitInstance.Motor.CinematicMoveThroughPath(movementPath, true, false, MovementStyle.Normal, MovementStyle.Normal);

        unitInstance.SetOnTile(tile);
        BattleManager.Instance.AddUnit(unitInstance);
    }

    private void ReduceAliveCount(Unit unit)
    {
        aliveCount--;
    }
}
