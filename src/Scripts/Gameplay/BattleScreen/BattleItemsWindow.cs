/*
 * Presents the battle consumables list and turns a click into an item choice. An OpenItemsWindow
 * message calls Show, which rebuilds a pool of ItemButtons from the inventory. Clicking a button
 * closes the window, then broadcasts PlayerSelectedItem with the item. Each Close broadcasts
 * ClosedItemsWindow, and the battle actions listener's close callback is routed to Close.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleItemsWindow : SelectablesScreen<ItemButton>
{
	[SerializeField] private AudioClip openAudioClip;
	[SerializeField] private AudioClip closeAudioClip;

	[SerializeField] private GameObject noItemsObject;
	[SerializeField] private Button closeButton;

	private BattleActionsListener battleActions;

	public bool isOpen;

	protected override void AwakeInitialization()
	{
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.OpenItemsWindow, Show);
		// Local z of -10 in the parent's space.
		transform.localPosition = new Vector3(0, 0, -10);
		// Wrapped in a lambda because Close returns a bool and the listener expects no return
		// value.
		closeButton.onClick.AddListener(() => Close());
		closeButton.onClick.AddListener(PlayCloseSound);
		noItemsObject.SetActive(false);
	}

	protected override void StartInitialization()
	{
		base.StartInitialization();
		battleActions = BattleScreen.Instance.BattleActions;
		battleActions.OnCloseItemsWindow = CloseClick;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.OpenItemsWindow, Show);
	}

	public override void Show()
	{
		isOpen = true;
		AudioManager.PlayClip(openAudioClip, true);
		PrepareItemButtons();		
		base.Show();
	}

	private void CloseClick()
	{
		Close();
	}

	public override bool Close()
	{
		isOpen = false;
		AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.ClosedItemsWindow);
		return base.Close();
	}

	public void PlayCloseSound()
	{
		AudioManager.PlayClip(closeAudioClip, true);
	}

	public void PrepareItemButtons()
	{
		// Show items in battle.
		var items = Inventory.Instance.GetConsumables();
		if (items is null)
			return;
		
		items.RemoveAll(c => c.hideInBattle);
		
		items.OrderItemsForMenu();
		// Hides every pooled button first, so buttons left over from a longer earlier list stay
		// hidden.
		selectables.ForEach(s => s.gameObject.SetActive(false));
		noItemsObject.SetActive(items.Count == 0);

		if (items.Count == 0)
			return;
		
		for (var i = 0; i < items.Count; i++)
		{
			var item = items[i];
			// Grows the pool one button at a time. With 3 pooled buttons and 5 items, i = 3 and i
			// = 4 each instantiate a new one.
			if (i == selectables.Count)
			{
				var itemButton = Instantiate(ResourcesLibrary.Instance.itemButtonTemplate, selectablesContainer);
				selectables.Add(itemButton);	
			}

			var button = selectables[i];
			button.SetItem(item, ItemButtonEnter, ItemButtonClicked);
			selectables[i].gameObject.SetActive(true);
		}
	}
	
	private void ItemButtonEnter(ItemButton itemButton)
	{
		// Hovering counts as seeing the item, so its highlight gem is cleared.
		itemButton.item.seen = true;
		itemButton.highlightGem.SetActive(false);
		UpdateTargetPosition(itemButton.transform);
	}

	private void ItemButtonClicked(ItemButton itemButton)
	{
		// Closing first means ClosedItemsWindow is broadcast before PlayerSelectedItem.
		Close();
		// The as cast passes null if the item is not a Consumable.
		AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.PlayerSelectedItem, itemButton.item as Consumable);
	}
}
