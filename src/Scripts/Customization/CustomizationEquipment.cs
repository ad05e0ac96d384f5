/*
 * Runs the equipment picker of the customization screen: a list of item buttons for owned
 * equipment plus one remove button, opened for a chosen slot. CustomizeOpened rebuilds the button
 * list from the inventory, reusing pooled buttons. CustomizeUnitChanged stores the unit and
 * refreshes the slots and equip permissions. A slot calls Show with itself; a button click equips
 * into that slot's index, refreshes everything, closes, and broadcasts CustomizeEquipmentChanged
 * so the attribute texts update.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Serialization;

public class CustomizationEquipment : SelectablesScreen<ItemButton> {
	public Button closeButton;
	public GameObject noScrollsAvailableObj;
	public AudioClip scrollEquippedClip;
	public AudioClip scrollRemovedClip;
	[FormerlySerializedAs("scrollSlots")]
	public List<EquipmentSlot> equipmentSlots;
	[SerializeField]
	private Selectable attributesSelectable;
	[SerializeField]
	private ItemButton itemButtonPrefab;
	[SerializeField]
    private GameObject highlightObject;
    [SerializeField]
    private TextMeshProUGUI amountNewText;
	[SerializeField]
	private CustomizationSkills customizationSkills;

	private Unit unit;
	private ItemButton unequipButton;
	private EquipmentSlot selectedSlot;
	bool equipmentAvailable;

	protected override void Awake() {
		base.Awake();
		// The screen starts hidden and is opened through Show.
		gameObject.SetActive(false);
	}

	protected override void AwakeInitialization() {
		selectables = new List<ItemButton>();

		closeButton.onClick.AddListener(() => {
			Close();
		});
        AbstractMessenger<CustomizationMessages>.AddHandler<Unit>(CustomizationMessages.CustomizeUnitChanged, SetUnit);
        AbstractMessenger<CustomizationMessages>.AddHandler(CustomizationMessages.CustomizeOpened, PrepareScrollsWindow);
		transform.localPosition = Vector3.zero;
        for(int i = 0; i < equipmentSlots.Count; i++) {
			equipmentSlots[i].SetHandler(Show);
		}

		// The remove button shares the container but is kept out of selectables, so list rebuilds
		// and permission updates never touch it. Its click also goes to ItemButtonClick.
		unequipButton = Instantiate(itemButtonPrefab, selectablesContainer);
		unequipButton.SetRemoveScroll(ItemButtonClick);

		PrepareSlotsNavigation();
	}

	protected override void OnDestroy() {
		base.OnDestroy();
        AbstractMessenger<CustomizationMessages>.RemoveHandler<Unit>(CustomizationMessages.CustomizeUnitChanged, SetUnit);
        AbstractMessenger<CustomizationMessages>.RemoveHandler(CustomizationMessages.CustomizeOpened, PrepareScrollsWindow);
	}

    private void SetUnit(Unit unit)
    {
		this.unit = unit;
		UpdateScrollSlots();
        UpdateScrollsAvailable();
	}
	
	/// <summary>
	/// Remembers the slot being edited, shows the remove button only when that slot holds
	/// equipment, and shows the empty notice when no item button is active. When the remove button
	/// is visible and any buttons exist, it is linked above the first button and given focus.
	/// </summary>
	public void Show(EquipmentSlot slot) {
		selectedSlot = slot;
		Equipment equipment = selectedSlot.Equipment;
		unequipButton.gameObject.SetActive(equipment != null);

		noScrollsAvailableObj.gameObject.SetActive(selectables.Find(ib => ib.gameObject.activeSelf) == null);
		base.Show();

		if(unequipButton.gameObject.activeSelf && selectables.Count > 0) {
			ConnectRemoveToFirstSelectable();
			GameManager.EventSystem.SetSelectedGameObject(unequipButton.gameObject);
		}
	}

	/// <summary>
	/// Navigation is a struct, so each copy is edited and then assigned back; editing the copies
	/// alone would change nothing.
	/// </summary>
	private void ConnectRemoveToFirstSelectable() {
		ItemButton firstSelectable = selectables[0];
		Navigation unequipNavigation = unequipButton.navigation;
		Navigation firstSelectableNavigation = firstSelectable.navigation;
		unequipNavigation.selectOnDown = firstSelectable;
		firstSelectableNavigation.selectOnUp = unequipButton;
		unequipButton.navigation = unequipNavigation;
		firstSelectable.navigation = firstSelectableNavigation;
	}

	public override bool Close() {
		return base.Close();
	}
	
	/// <summary>
	/// Sets equipmentAvailable when any owned equipment is unequipped, then fills slots from
	/// unit.scrolls by index. A slot past the list or holding null is cleared and highlighted only
	/// if spare equipment exists. For example, with three slots and scrolls [A, null], slot 0 shows
	/// A, and slots 1 and 2 are cleared and highlighted.
	/// </summary>
	private void UpdateScrollSlots() {
		equipmentAvailable = false;
        List<Item> ownedEquipment = Inventory.Instance.GetEquipment();
        ItemExtensionMethods.OrderItems(ownedEquipment);
        for (int i = 0; i < ownedEquipment.Count; i++) {
			Equipment equipment = ownedEquipment[i] as Equipment;
			if(equipment != null && !equipment.equipped) {
				equipmentAvailable = true;
				break;
			}
		}

		for(int i = 0; i < equipmentSlots.Count; i++) {
			equipmentSlots[i].SetHighlight(false);
            if (i < unit.scrolls.Count && unit.scrolls[i] != null) {
                equipmentSlots[i].SetEquipment(unit.scrolls[i]);
			} else {
                equipmentSlots[i].ClearEquipment();
				equipmentSlots[i].SetHighlight(equipmentAvailable);
			}
		}
	}

    /// <summary>
    /// Counts equipment not yet seen, shows highlightObject when any exists, writes the count and
    /// returns it.
    /// </summary>
    public int CheckHighlight()
    {
        highlightObject.SetActive(false);
        int newItemCounts = 0;
        // flag equipment that has been gained since the last equipment visit
        List<Item> equipment = Inventory.Instance.GetEquipment();
        for (int i = 0; i < equipment.Count; i++)
        {
            if (!equipment[i].seen)
            {
                highlightObject.SetActive(true);
                newItemCounts++;
            }
        }

        amountNewText.text = newItemCounts.ToString();
        return newItemCounts;
    }
    
    /// <summary>
    /// Hides every pooled button, then assigns one button per owned equipment in order, skipping
    /// items with amountOwned of zero. A new button is created only when the pool runs out; for
    /// example, two pooled buttons and three owned items reuse two and add one.
    /// </summary>
    private void PrepareScrollsWindow() {
        CheckHighlight();
        
        List<Item> items = Inventory.Instance.GetEquipment();
        ItemExtensionMethods.OrderItems(items);

        for (int i = 0; i < selectables.Count; i++)
        {
            selectables[i].gameObject.SetActive(false);
        }

        int selectableIndex = 0;

        for (int i = 0; i < items.Count; i++)
        {
            Equipment equipment = items[i] as Equipment;
            if(equipment.amountOwned == 0)
            {
                continue;
            }

            ItemButton itemButton;
            if (selectableIndex == selectables.Count)
            {
                itemButton = Instantiate(itemButtonPrefab, selectablesContainer);
                selectables.Add(itemButton);
            }
            else
            {
                itemButton = selectables[selectableIndex];
            }
            selectableIndex++;

            itemButton.SetItem(equipment, ItemButtonEnter, ItemButtonClick);

            itemButton.gameObject.SetActive(true);
        }
    }

	/// <summary>
	/// Links slots vertically in list order and sends up from the first slot to
	/// attributesSelectable. Right points to the skill slot at the same index, so skillSlots needs
	/// at least as many entries as equipmentSlots.
	/// </summary>
	private void PrepareSlotsNavigation() {
		List<SkillSlot> rightSlots = customizationSkills.skillSlots;
		for(int i = 0; i < equipmentSlots.Count; i++) {
			EquipmentSlot equipmentSlot = equipmentSlots[i];
			Navigation slotNavigation = equipmentSlot.navigation;
			slotNavigation.selectOnUp = i > 0 ? (Selectable)equipmentSlots[i-1] : attributesSelectable;
			slotNavigation.selectOnDown = i < equipmentSlots.Count - 1 ? (Selectable)equipmentSlots[i+1] : null;
            slotNavigation.selectOnRight = rightSlots[i];
			equipmentSlot.navigation = slotNavigation;
		}
	}

	/// <summary>
	/// Hovering marks the item as seen, which lowers the count that CheckHighlight recomputes.
	/// </summary>
	private void ItemButtonEnter(ItemButton itemButton) {
		itemButton.item.seen = true;
		itemButton.highlightGem.SetActive(false);
        CheckHighlight();

        UpdateTargetPosition(itemButton.transform);
	}

	/// <summary>
	/// A null item picks the removed sound, and the item is passed as Equipment into the index of
	/// the slot given to Show. The list, slots and permissions are rebuilt before closing.
	/// </summary>
	private void ItemButtonClick(ItemButton itemButton) {
		Item item = itemButton.item;
		AudioManager.PlayClip(item != null ? scrollEquippedClip : scrollRemovedClip, true, 1f);
        int equipmentIndex = equipmentSlots.IndexOf(selectedSlot);        
        
        unit.EquipScroll(equipmentIndex, item as Equipment);        
        PrepareScrollsWindow();               
        UpdateScrollSlots();
        UpdateScrollsAvailable();
        Close();
        
        AbstractMessenger<CustomizationMessages>.Broadcast(CustomizationMessages.CustomizeEquipmentChanged);
    }

    /// <summary>
    /// Equipped items get DisallowEquip; every other button, including those whose item is not
    /// Equipment, gets AllowEquip.
    /// </summary>
    private void UpdateScrollsAvailable()
    {
        for (int i = 0; i < selectables.Count; i++)
        {
            Equipment equipment = selectables[i].item as Equipment;
            if (equipment != null && equipment.equipped)
            {
                selectables[i].DisallowEquip();
            }else
            {
                selectables[i].AllowEquip();
            }
        }
    }
}
