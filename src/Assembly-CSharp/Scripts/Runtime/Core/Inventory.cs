/*
 * Keeps the player's owned items and currency behind a static Instance that Awake sets. Each
 * item's count lives on the Item object in amountOwned, and the items list only records which
 * items are held, so the code zeroes counts whenever it empties the list. Through messenger
 * handlers it snapshots the inventory when a battle starts and restores that snapshot on a battle
 * restart. It also clears currency and items before a game load, and clears currency alone on a
 * new game. AddItem and RemoveItem clamp every count to 0..99, and the Cogni setter broadcasts
 * each change.
 */
using System.Collections.Generic;
using UnityEngine;

public class Inventory : MonoBehaviour {
	/// <summary>
	/// Other scripts reach the inventory through this field, which the most recent Awake
	/// overwrites.
	/// </summary>
	public static Inventory Instance = null;
	[SerializeField] private int cogni;
	/// <summary>
	/// Clearing this list without zeroing each item's amountOwned would leave stale counts on items
	/// that are no longer listed.
	/// </summary>
	public List<Item> items = new List<Item>();

	public int Cogni {
		get { return cogni; }
		set {
			cogni = value;
			// The broadcast fires on every assignment, even when the value is unchanged.
			AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.InventoryCogniChanged, value);
		}
	}

	private SavedInventory savedInventory;

	public void Awake() {
		Instance = this;

		// BattleStarted takes a snapshot of the current inventory, and RestartBattle restores that
		// same snapshot.
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleStarted, CreateSavedInventory);
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.RestartBattle, ReloadSavedInventory);
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillLoadGame, OnWillLoadGame);
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.NewGameStarted, StartNewGame);
	}

	private void OnDestroy() {
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleStarted, CreateSavedInventory);
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.RestartBattle, ReloadSavedInventory);
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillLoadGame, OnWillLoadGame);
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.NewGameStarted, StartNewGame);
	}

	private void CreateSavedInventory() {
		savedInventory = new SavedInventory(this);
	}

	private void ReloadSavedInventory() {
		LoadSavedInventory(savedInventory);
	}

	public void LoadSavedInventory(SavedInventory savedInventory) {
		// Counts are zeroed before the list is cleared, so each AddItem below adds onto zero and
		// does not stack on an old amount.
		items.ForEach(item => item.amountOwned = 0);
		items.Clear();

		Cogni = savedInventory.savedCogni;

		for (int i = 0; i < savedInventory.savedItems.Length; i++) {
			SavedInventory.SavedInventoryItem savedInventoryItem = savedInventory.savedItems[i];
			// An item whose hash is not found is logged and skipped, and the rest of the save
			// still loads.
			Item item = ItemCollection.GetItem(savedInventoryItem.hash);
			if (item == null) {
				Debug.Log(string.Format("Could not find item with hash: {0}.", savedInventoryItem.hash));
				continue;
			}
			// The amount goes through AddItem, so it is clamped; a saved count of 120 loads as 99.
			AddItem(item, savedInventoryItem.amountOwned);
			if (item is Equipment) {
				((Equipment)item).equipped = savedInventoryItem.equipped;
				((Equipment)item).purchased = savedInventoryItem.purchased;
			}
		}
	}

	private void StartNewGame() {
		// Only currency is reset here; items are left unchanged.
		Cogni = 0;
	}

	private void OnWillLoadGame() {
		Cogni = 0;
		items.ForEach(item => item.amountOwned = 0);
		items.Clear();
	}

	public void AddItem(Item item, int amount = 1) {
		if (item == null) {
			Debug.LogError("Tried to add blank item.");
			return;
		}
		// The Contains check prevents duplicate entries, so adding an item that is already owned
		// only raises its count.
		if (!items.Contains(item)) {
			items.Add(item);
		}
		item.amountOwned += amount;
		// Example: owning 98 and adding 5 gives 103, which is clamped to 99. A negative amount can
		// drop the count to 0 while the item stays listed.
		item.amountOwned = Mathf.Clamp(item.amountOwned, 0, 99);
	}

	public void RemoveItem(Item item, int amount) {
		if (item == null) {
			Debug.Log("Tried to remove blank item.");
			return;
		}
		item.amountOwned -= amount;
		// The item leaves the list at zero or below, and the clamp then lifts a count such as 2 -
		// 5 = -3 back to 0.
		if (item.amountOwned <= 0) {
			items.Remove(item);
		}
		item.amountOwned = Mathf.Clamp(item.amountOwned, 0, 99);
	}

	public void ClearAllItems() {
		// The loop runs backwards because RemoveItem deletes entries from the list while it is
		// being walked.
		for (int i = items.Count - 1; i >= 0; i--) {
			Item item = items[i];
			RemoveItem(item, item.amountOwned);
		}
		items.Clear();
	}

	public List<Item> GetTrinkets() {
		// Each call returns a new filtered list, so changing the result does not change the
		// inventory.
		return items.FindAll(item => item.type == ItemType.Trinket);
	}

	public List<Item> GetEquipment() {
		return items.FindAll(item => item.type == ItemType.Equipment);
	}

	public List<Item> GetConsumables() {
		return items.FindAll(item => item.type == ItemType.Consumable);
	}
}
