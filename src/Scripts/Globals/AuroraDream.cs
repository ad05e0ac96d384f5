/*
 * Drives a scripted battle in which each enemy death queues a replacement, alternating warrior and
 * archer. The replacement walks onto a random empty walkable tile in column 2. When the dispatcher
 * fires Execute, the camera locks, pans to the remembered player unit, and the screen fades to
 * black before continueEvent runs. Death handlers on player and enemy units supply the remembered
 * unit and the spawn reactions. OnDestroy undoes every subscription and flag change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AuroraDream : MonoBehaviour
{
	[SerializeField] private SceneEvent continueEvent;

	[SerializeField] private EventDispatcherReference eventDispatcherReference;

	[SerializeField] private Unit archerUnit;

	[SerializeField] private Unit warriorUnit;

	private bool isNextSpawnWarrior;

	private Grid grid;
	
	private Unit lastDeadUnit;

	private ScreenFader screenFader;

	private PartyManager partyManager;

	private BattleManager battleManager;

	private CameraController cameraController;

	private void Awake()
	{
		// Range(0, 100) returns 0 to 99, so this is true for 51 to 99, 49 times in 100. The value
		// is flipped before each spawn, so a false start makes the first spawn a warrior.
		isNextSpawnWarrior = UnityEngine.Random.Range(0, 100) > 50;
		eventDispatcherReference.AddEvent(Execute);
	}

	private void Start()
	{
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillLoadGame, StopAllCoroutines);

		grid = Grid.Instance;
		screenFader = ScreenFader.Instance;
		partyManager = PartyManager.Instance;
		battleManager = BattleManager.Instance;
		cameraController = CameraController.Instance;
		BattleTutorial.Instance.SceneLoadPrep();
		
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleStarted, OnBattleStarted);

		// Player units are hooked here. Enemy units are hooked once at BattleStarted, and that
		// handler unregisters itself.
		partyManager.units.ForEach(u => u.OnUnitDeath += OnPlayerUnitDeath);
	}

	private void OnBattleStarted()
	{
		battleManager.enemyUnits.ForEach(u => u.OnUnitDeath += OnEnemyUnitDeath);
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleStarted, OnBattleStarted);
	}

	private void OnPlayerUnitDeath(Unit unit)
	{
		unit.OnUnitDeath -= OnPlayerUnitDeath;

		// When exactly one player unit remains in the battle list, that unit is remembered for the
		// ending pan. It is also told not to fade out on death, so it stays visible for the pan.
		if (battleManager.playerUnits.Count == 1)
		{
			lastDeadUnit = battleManager.playerUnits[0];
			battleManager.playerUnits[0].fadeOutOnDeath = false;
		}
	}

	private void OnEnemyUnitDeath(Unit unit)
	{
		unit.OnUnitDeath -= OnEnemyUnitDeath;
		// The spawn runs as a battle reaction rather than a free coroutine, letting the battle
		// manager sequence it.
		battleManager.AddReaction(SpawnUnitRoutine());
	}
	
	private void Execute()
	{
		// Enters the Animation game state for the ending; OnDestroy removes it again.
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Animation);
		StartCoroutine(ExecutionRoutine());
	}

	private IEnumerator ExecutionRoutine()
	{
		cameraController.DisableControl();
		yield return YieldReturns.halfSecond;

		if (lastDeadUnit)
		{
			var localPosition = cameraController.ConvertWorldToLocalPosition(lastDeadUnit.transform.position);
			localPosition = cameraController.ClampToBounds(localPosition);
			StartCoroutine(cameraController.LookRoutine(localPosition, smoothingTime: 1.5f));
		}
		
		yield return YieldReturns.twoSeconds;

		yield return screenFader.FadeToAlpha(1.0f, 3.0f);
		
		continueEvent.Execute();
	}

	private IEnumerator SpawnUnitRoutine()
	{
		yield return YieldReturns.halfSecond;

		isNextSpawnWarrior = !isNextSpawnWarrior;
		var unitInstance = UnitFactory.CreateUnit(isNextSpawnWarrior ? warriorUnit : archerUnit);
		unitInstance.OnUnitDeath += OnEnemyUnitDeath;

		Tile tile = null;
		var currentTile = Vector2.zero;
		// Picks random rows in column 2 until a tile is walkable and empty, waiting one frame
		// after each miss.
		while (tile == null || !tile.walkable)
		{
			currentTile = new Vector2(2.0f, UnityEngine.Random.Range(0, (int)grid.size.y));
			Grid.GetTile(currentTile, out tile);

			if (tile == null || !tile.walkable || !tile.IsEmpty)
			{
				tile = null;
				yield return null;
			}
		}

		// The path starts one grid step from the target, opposite LookDirection.Right, so the unit
		// visibly walks one tile onto it.
		var walkCoordinates = new List<Vector2>
		{
			currentTile - LookDirection.Right.AsGridDirection(),
			currentTile
		};

		cameraController.WorldLookAt(tile.LookPosition);
		yield return YieldReturns.oneSecond;

		yield return unitInstance.Motor.CinematicMoveThroughPath(walkCoordinates, true, false, MovementStyle.Normal, MovementStyle.Normal);
		
		// The unit joins the battle only after its walk-in, then the camera returns to the active
		// unit if there is one.
		unitInstance.SetOnTile(tile);
		battleManager.AddUnit(unitInstance);
		yield return YieldReturns.halfSecond;

		if (battleManager && battleManager.ActiveUnit)
			cameraController.WorldLookAt(battleManager.ActiveUnit.UnitCenter);
		
		yield return YieldReturns.oneSecond;
	}

	private void OnDestroy()
	{
		if (lastDeadUnit)
		{
			lastDeadUnit.fadeOutOnDeath = true;
		}

		// Restores fadeOutOnDeath on every party unit, covering any unit the death handler
		// changed.
		partyManager.units.ForEach(u =>
		{
			u.OnUnitDeath -= OnPlayerUnitDeath;
			u.fadeOutOnDeath = true;
		});

		battleManager.enemyUnits.ForEach(u => u.OnUnitDeath -= OnEnemyUnitDeath);
		
		eventDispatcherReference.RemoveEvent(Execute);
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillLoadGame, StopAllCoroutines);
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleStarted, OnBattleStarted);
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Animation);
	}
}
