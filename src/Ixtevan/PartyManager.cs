/*
 * Keeps the player's roster of units in one persistent object and tracks which of them form the
 * active party. Start turns the prefab list into benched, hidden instances. AddUnit and RemoveUnit
 * move roster units in and out of activeUnits, keep it sorted by sortOrder and raise OnUnitAdded
 * or OnUnitRemoved. Message handlers tie the roster to game flow: a new game adds the first three
 * units, and battles refresh action points and take a snapshot that a restart reloads. Scene
 * changes or closing a battle heal the units (except in hard mode) and park every one of them.
 */
using System.Collections.Generic;
using UnityEngine;

public class PartyManager : MonoBehaviour
{
	/// <summary>
	/// Holds prefabs until Start replaces each entry with its instance; after that it is the full
	/// roster, benched or not.
	/// </summary>
	public List<Unit> units = new List<Unit>(4);
	/// <summary>
	/// The party in play, kept sorted by sortOrder; GetUnit(int) indexes in this order.
	/// </summary>
	public List<Unit> activeUnits = new List<Unit>(4);

	public System.Action<Unit> OnUnitAdded;
	public System.Action<Unit> OnUnitRemoved;

	private static PartyManager m_Instance;

	private SavedParty savedParty;


	/// <summary>
	/// Created on first access when none exists, and kept across scene loads.
	/// </summary>
	public static PartyManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new GameObject("PartyManager", typeof(PartyManager)).GetComponent<PartyManager>();
				DontDestroyOnLoad(m_Instance);
			}

			return m_Instance;
		}
		set { m_Instance = value; }
	}

	public int PartySize => activeUnits.Count;

	private void Awake()
	{
		// A second instance removes itself before subscribing, so the handlers are registered only
		// once.
		if (m_Instance != null && m_Instance != this)
		{
			DestroyImmediate(gameObject);
			return;
		}

		m_Instance = this;

		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.NewGameStarted, StartNewGame);
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillLoadGame, OnWillLoadGame);
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillChangeScene, DisableUnits);

		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.SetupStarted, PrepareParty);
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleStarted, PrepareParty);
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleStarted, CreateSavedParty);
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.RestartBattle, ReloadSavedParty);
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.CloseBattle, DisableUnits);
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerVictory, PlayVictory);
	}

	private void Start()
	{
		// Each instance starts benched and inactive, so no unit is in the party until AddUnit
		// runs.
		for (int i = 0; i < units.Count; i++)
		{
			var unitFromPrefab = Instantiate(units[i], transform);
			unitFromPrefab.benched = true;
			unitFromPrefab.LoadDefaults();
			unitFromPrefab.transform.SetParent(transform, false);
			unitFromPrefab.gameObject.SetActive(false);
			UnitFactory.PrepareUnit(unitFromPrefab);
			units[i] = unitFromPrefab;
		}
	}

	private void OnDestroy()
	{
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.NewGameStarted, StartNewGame);
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillLoadGame, OnWillLoadGame);
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillChangeScene, DisableUnits);

		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.SetupStarted, PrepareParty);
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleStarted, PrepareParty);
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleStarted, CreateSavedParty);
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.RestartBattle, ReloadSavedParty);
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.CloseBattle, DisableUnits);
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerVictory, PlayVictory);
	}

	private void StartNewGame()
	{
		// Needs at least three roster entries; their order in units decides the starting party.
		AddUnit(units[0].identifier);
		AddUnit(units[1].identifier);
		AddUnit(units[2].identifier);
	}

	/// <summary>
	/// Makes sure all of the party units are good
	/// to go before going into battle.
	/// </summary>
	private void PrepareParty()
	{
		units.ForEach(u =>
		{
			u.ActionPoints = 2;
			// A unit at 0 health enters battle with 1. This and the 2 action points apply to
			// benched units too.
			if (u.Health == 0) u.Health = 1;
		});
	}

	private void OnWillLoadGame()
	{
		// Benches and hides every unit, raises OnUnitRemoved for each, and then empties the active
		// list.
		units.ForEach(u =>
		{
			u.benched = true;
			u.gameObject.SetActive(false);
			OnUnitRemoved?.Invoke(u);
		});

		activeUnits.Clear();
	}

	public Unit AddUnit(string identifier)
	{
		// Searches the whole roster, not just the active party, and returns null after logging
		// when nothing matches.
		Unit unit = units.Find(u => u.identifier == identifier);
		if (unit != null)
		{
			unit.benched = false;
			activeUnits.AddUnique(unit);
			// Example: sortOrder values 2, 0, 1 come out as 0, 1, 2.
			activeUnits.Sort((a, b) => a.sortOrder.CompareTo(b.sortOrder));
			OnUnitAdded?.Invoke(unit);
			return unit;
		}

		Debug.LogError("Trying to add a player unit that's not already initialized!");
		return unit;
	}

	public Unit AddUnit(SavedUnitData savedUnitData)
	{
		var unit = units.Find(u => u.identifier == savedUnitData.identifier);
		if (unit != null)
		{
			unit.benched = savedUnitData.benched;
			unit.LoadFromSave(savedUnitData);

			// Membership follows the saved benched flag; OnUnitAdded still fires for a unit loaded
			// as benched.
			if (!unit.benched)
				activeUnits.AddUnique(unit);
			else
				activeUnits.Remove(unit);

			activeUnits.Sort((a, b) => a.sortOrder.CompareTo(b.sortOrder));
			OnUnitAdded?.Invoke(unit);

			return unit;
		}

		Debug.LogWarning("Trying to load a unit that has not been added to the party yet!");

		return unit;
	}

	public Unit RemoveUnit(string identifier)
	{
		// Only active units can be removed; the unit stays in units, benched.
		Unit unit = activeUnits.Find(u => u.identifier == identifier);

		if (unit)
		{
			unit.benched = true;
			activeUnits.Remove(unit);
			activeUnits.Sort((a, b) => a.sortOrder.CompareTo(b.sortOrder));
			OnUnitRemoved?.Invoke(unit);
			return unit;
		}

		Debug.LogError("Tried to remove a unit that's not active in the party.");
		return null;
	}

	public bool PartyContainsUnit(string identifier)
	{
		var unit = activeUnits.Find(u => u.identifier == identifier);
		return unit != null && !unit.benched;
	}

	public Unit GetUnit(int index)
	{
		// The index follows sortOrder; an index outside the active count throws.
		return activeUnits[index];
	}

	public Unit GetUnit(string identifier)
	{
		Unit unit = activeUnits.Find(u => u.identifier == identifier);
		if (unit != null)
		{
			return unit;
		}

		// Side effect: asking for a roster unit that is not in the party adds it to the party.
		return AddUnit(identifier);
	}

	public void PlayVictory()
	{
		foreach (var activeUnit in activeUnits)
		{
			activeUnit.ClearAllStatusEffects();

			if (activeUnit.IsAlive)
				activeUnit.PlayVictoryAnimation();
		}
	}

	public void HealParty()
	{
		for (int i = 0; i < units.Count; i++)
		{
			units[i].FullHeal();
		}
	}

	public void ReSpecParty()
	{
		foreach (var unit in units)
		{
			// Example: might 3, finesse 1 and armor 0 add 4 points; LevelDownMight then runs three
			// times and LevelDownFinesse once.
			unit.attributePointsAvailable += unit.attrMightLevel;
			unit.attributePointsAvailable += unit.attrFinesseLevel;
			unit.attributePointsAvailable += unit.attrArmorLevel;

			// Each loop ends only if the matching LevelDown call lowers that level.
			while (unit.attrMightLevel > 0)
				unit.LevelDownMight();

			while (unit.attrFinesseLevel > 0)
				unit.LevelDownFinesse();

			while (unit.attrArmorLevel > 0)
				unit.LevelDownArmor();
		}
	}

	private void DisableUnits()
	{
		// Heal the party unless in hard mode
		if (!GameManager.IsHardMode)
			HealParty();

		// Every roster unit, benched or not, is disabled and moved to y -1000.
		for (int i = 0; i < units.Count; i++)
		{
			var unit = units[i];
			unit.Disable();
			unit.transform.position = new Vector3(0, -1000f, 0);
		}
	}

	private void CreateSavedParty()
	{
		// Snapshot taken when a battle starts; RestartBattle reloads it.
		savedParty = new SavedParty(this);
	}

	private void ReloadSavedParty()
	{
		// Depends on a snapshot from an earlier BattleStarted; savedParty stays null until then.
		LoadSavedParty(savedParty);
	}

	/// <summary>
	/// Called when loading or after battle when reloading saved party.
	/// </summary>
	public void LoadSavedParty(SavedParty savedParty)
	{
		// Benching everyone first means units missing from the snapshot end up benched.
		OnWillLoadGame();

		for (int i = 0; i < savedParty.savedUnits.Length; i++)
		{
			var savedUnit = savedParty.savedUnits[i];
			AddUnit(savedUnit);
		}
	}
}
