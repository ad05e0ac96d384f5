/*
 * Event asset that places a unit on a grid tile and can register it with the battle manager. With
 * no unitIdentifier, it moves an existing party unit, chosen by partyID, and activates it.
 * Otherwise it instantiates a new copy of the unit looked up by identifier. Both paths then turn
 * the unit toward lookDirection.
 */
using UnityEngine;

[Name("Cinematic/Spawn Unit on Tile")]
	public class SpawnUnitOnTile : GameEvent
	{
		public int partyID;
		public string unitIdentifier;
		public Unit unit;
		public Vector2 coordinates;
		/// <summary>
		/// The default faces the unit along the positive x axis.
		/// </summary>
		public Vector2 lookDirection = new Vector2(1, 0);
		public bool addToBattleManager;

		public override void Execute()
		{
			Unit currentUnit;
			if (string.IsNullOrEmpty(unitIdentifier))
			{
				currentUnit = PartyManager.Instance.GetUnit(partyID);
				currentUnit.SetOnTile(Grid.GetTile(coordinates));
				// Only the party-unit path calls SetActive. The instantiated path relies on the
				// state the copy is created with.
				currentUnit.gameObject.SetActive(true);
			}
			else
			{
				// Each execution on this path creates a new instance, so running the event twice
				// spawns two units.
				currentUnit = GameObject.Instantiate(UnitCollection.GetUnit(unitIdentifier));
				currentUnit.SetOnTile(Grid.GetTile(coordinates));
			}
			currentUnit.LookInDirection(lookDirection);
			if (addToBattleManager)
			{
				BattleManager.Instance.AddUnit(currentUnit);
			}
		}

		/// <summary>
		/// In the editor, an assigned unit reference fills unitIdentifier, so the instantiate path
		/// is then taken.
		/// </summary>
		void OnValidate()
		{
			if (unit)
			{
				unitIdentifier = unit.identifier;
			}
		}
	}
