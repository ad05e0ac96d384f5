/*
 * Shows one store item as a selectable button for buying or selling. SetItem stores the item and
 * three callbacks, fills in the icon, name, description, price and gem, and decides interactable
 * and whether the price group or the availability label shows. UpdateTags sets the availability
 * text and effect labels from the item and runs again on every localization change. Hover and
 * selection show the border and call OnEnter, and exit and deselect hide it. Clicks or submits
 * reach OnClick only while interactable.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StoreButton : Selectable, IPointerEnterHandler, IEventSystemHandler, IPointerClickHandler, IPointerExitHandler, ISelectHandler, ISubmitHandler, IDeselectHandler
{
	public Image itemIcon;

	public Image selectionBorder;

	public TextLocalizer itemNameLocalizer;

	public TextLocalizer itemDescriptionLocalizer;

	public TextLocalizer priceLabelLocalizer;

	public TextLocalizer availabilityLocalizer;

	public TextMeshProUGUI pricingValue;

	public GameObject priceGroup;

	public GameObject effectsGroup;

	public GameObject highlightGem;

	public TextMeshProUGUI[] effectLabels;

	public Action<StoreButton> OnEnter;

	public Action<StoreButton> OnClick;

	public Action<StoreButton> OnExit;

	private Item item;

	public Item Item
	{
		get
		{
			return item;
		}
		set
		{
			item = value;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// Hidden until hover or selection; OnDisable hides it again so a reactivated button
		// doesn't show a stale border.
		selectionBorder.enabled = false;
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.LocalizationChanged, UpdateTags);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.LocalizationChanged, UpdateTags);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		selectionBorder.enabled = false;
	}

	public void SetItem(Item item, bool isBuying, Action<StoreButton> OnEnter, Action<StoreButton> OnClick, Action<StoreButton> OnExit)
	{
		Item = item;
		this.OnEnter = OnEnter;
		this.OnClick = OnClick;
		this.OnExit = OnExit;
		itemIcon.sprite = item.Icon;
		itemNameLocalizer.SetKey(item.nameIdentifier);
		itemDescriptionLocalizer.SetKey(item.descriptionIdentifier);
		highlightGem.SetActive(!item.seen);
		// Buying shows the cost label and buy price; selling shows the value label and sell value.
		priceLabelLocalizer.SetKey(isBuying ? DCString.CostKey : DCString.ValueKey);
		pricingValue.text = (isBuying ? item.buyPrice : item.sellValue).ToString();
		if (isBuying)
		{
			// Buying needs enough Cogni; e.g. 50 Cogni against a price of 80 leaves the button
			// disabled.
			interactable = Inventory.Instance.Cogni >= item.buyPrice;
			Equipment equipment;
			if ((equipment = item as Equipment) != null)
			{
				// Equipment already bought can't be bought again, and its price group is swapped
				// for the availability label.
				interactable = interactable && !equipment.purchased;
				if (isBuying)
				{
					priceGroup.SetActive(!equipment.purchased);
					availabilityLocalizer.gameObject.SetActive(!priceGroup.activeSelf);
				}
				else
				{
					priceGroup.SetActive(true);
					availabilityLocalizer.gameObject.SetActive(false);
				}
			}
			else
			{
				interactable = Inventory.Instance.Cogni >= item.buyPrice;
			}
		}
		else
		{
			Equipment equipment2;
			if ((equipment2 = item as Equipment) != null)
			{
				// Equipped gear can't be sold; the availability label shows only then, reading as
				// equipped.
				interactable = !equipment2.equipped;
				priceGroup.SetActive(true);
				availabilityLocalizer.gameObject.SetActive(equipment2.equipped);
			}
			else
			{
				// Non-equipment items stay sellable; UpdateTags hides their availability label.
				interactable = true;
			}
		}
		UpdateTags();
	}

	private void UpdateTags()
	{
		Equipment equipment;
		if ((equipment = Item as Equipment) != null)
		{
			// Equipped takes precedence over purchased, which takes precedence over available.
			if (equipment.equipped)
			{
				availabilityLocalizer.SetKey("UI/EQUIPPED");
			}
			else if (equipment.purchased)
			{
				availabilityLocalizer.SetKey("UI/PURCHASED");
			}
			else
			{
				availabilityLocalizer.SetKey("UI/AVAILABLE");
			}
			TagsBuilder.BuildScrollTags(equipment, effectLabels);
		}
		else
		{
			// Clears exactly three labels, so effectLabels needs at least that many.
			for (int i = 0; i < 3; i++)
			{
				effectLabels[i].text = "";
			}
			availabilityLocalizer.gameObject.SetActive(false);
		}
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		base.OnPointerEnter(eventData);
		selectionBorder.enabled = true;
		if (OnEnter != null)
		{
			OnEnter(this);
		}
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		base.OnPointerExit(eventData);
		selectionBorder.enabled = false;
		if (OnExit != null)
		{
			OnExit(this);
		}
	}

	public override void OnSelect(BaseEventData eventData)
	{
		base.OnSelect(eventData);
		if (OnEnter != null)
		{
			OnEnter(this);
		}
		selectionBorder.enabled = true;
	}

	public override void OnDeselect(BaseEventData eventData)
	{
		selectionBorder.enabled = false;
		base.OnDeselect(eventData);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// Reads the interactable flag set by SetItem, so an unaffordable or unavailable item
		// ignores clicks while still reporting hover.
		if (interactable && OnClick != null)
		{
			OnClick(this);
		}
	}

	public void OnSubmit(BaseEventData eventData)
	{
		if (interactable && OnClick != null)
		{
			OnClick(this);
		}
	}
}
