/*
 * Drives the items panel of the customization screen. On each CustomizeOpened message it fills the
 * unit slots from the party's active units and rebuilds a pooled list of item buttons from the
 * inventory's consumables and trinkets. Clicking a consumable stores it in selectedItem, sets the
 * animator's UseItem flag and moves focus to the first unit slot. Clicking a unit slot then
 * applies the item to that unit, removes one from the inventory and rebuilds the buttons. The undo
 * potion skips selection and respecs the whole party after a confirmation popup. While
 * selectedItem is set, Close and ItemButtonExit behave differently, and CustomizeClosed clears it.
 */
using System.Collections.Generic;
using InControl;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CustomizationItems : SelectablesScreen<ItemButton>
{
    /// <summary>
    /// Cached once. Only SelectItem sets this animator bool to true; deselecting, ResetState and
    /// loading a game set it back to false.
    /// </summary>
    int hash_UseItem = Animator.StringToHash("UseItem");
    [LocalizationKey]
    string clickToSelectItem = "UI/TIP/SELECTITEM";
    
    public AudioClip itemUsedClip;
    public AudioClip panelSwapClip;
    public AudioClip itemErrorClip;

    /// <summary>
    /// A non-null value means the panel is in use-item mode. SelectItem stores it with an as-cast,
    /// so only consumables ever land here.
    /// </summary>
    public Consumable selectedItem = null;
    /// <summary>
    /// The button that started the current selection or the undo confirmation, kept so focus and
    /// the target marker can go back to it.
    /// </summary>
    ItemButton selectedButton;
    [SerializeField] PotionOfUndo potionOfUndo;
    
    [SerializeField] GameObject noItemsTextObj;
    [SerializeField] GameObject highlightObject;
    [SerializeField] GameObject useItemParticles;
    
    [SerializeField] TextMeshProUGUI newItemsCountText;
    [SerializeField] ScrollRectToSliderValue slider;

    CustomizationScreen customizationScreen;
    GlobalActionsListener globalActions;
    [SerializeField] List<UseItemUnitSlot> unitSlots;
    
    Animator anim;
    Inventory inventory;
    public List<ItemButton> ItemButtons { get => selectables; set => selectables = value; }
    protected override void AwakeInitialization()
    {
        anim = GetComponent<Animator>();
        customizationScreen = GetComponent<CustomizationScreen>();
        inventory = FindObjectOfType<Inventory>();
        globalActions = Singleton<GlobalActionsListener>.Instance;

        // The three registrations here must match the three removals in OnDestroy exactly.
        AbstractMessenger<CustomizationMessages>.AddHandler(CustomizationMessages.CustomizeOpened, SetUnits);
        AbstractMessenger<CustomizationMessages>.AddHandler(CustomizationMessages.CustomizeOpened, PrepareItemButtons);
        AbstractMessenger<CustomizationMessages>.AddHandler(CustomizationMessages.CustomizeClosed, DeselectItem);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        AbstractMessenger<CustomizationMessages>.RemoveHandler(CustomizationMessages.CustomizeOpened, SetUnits);
        AbstractMessenger<CustomizationMessages>.RemoveHandler(CustomizationMessages.CustomizeOpened, PrepareItemButtons);
        AbstractMessenger<CustomizationMessages>.RemoveHandler(CustomizationMessages.CustomizeClosed, DeselectItem);
    }

    protected override void OnWillLoadGame()
    {
        // Clears the selection before a load so no consumable from the previous inventory stays
        // selected.
        selectedItem = null;
        selectedButton = null;
        
        // Plain SetBool here, unlike the SetBoolInstant calls elsewhere in this class.
        anim.SetBool(hash_UseItem, false);
        
        base.OnWillLoadGame();
    }

    public void SetUnits()
    {
        // Hides every slot first so slots beyond the current party size stay hidden. Slot i shows
        // active unit i, so unitSlots needs at least as many entries as there are active units.
        // For example, with 3 units and 4 slots, slots 0 to 2 are shown and slot 3 stays hidden.
        unitSlots.ForEach(us => us.gameObject.SetActive(false));

        var units = PartyManager.Instance.activeUnits;
        for (int i = 0; i < units.Count; i++)
        {
            var unit = units[i];
            unitSlots[i].SetUnit(unit, UseItemUnitSlotClick);
            unitSlots[i].gameObject.SetActive(true);
        }

        // Navigation is rebuilt after the visible slots change, so vertical navigation follows the
        // current party.
        unitSlots.PrepareNavigation(Navigation.Mode.Vertical, true);
    }

    /// <summary>
    /// Used by CustomizationScreen.TogglePanels when leaving item mode. It drops the selection and
    /// the remembered focus, then reports only this panel as closed.
    /// </summary>
    public void ToggleClose()
    {
        DeselectItem();
        lastSelected = null;
        ScreensManager.ScreenClosed(this);
    }

    /// <summary>
    /// Called from CustomizationScreen.Show. The instant bool change lets the panel open in the
    /// non-use state, and unlike DeselectItem it plays no sound.
    /// </summary>
    public void ResetState()
    {
        lastSelected = null;
        selectedItem = null;

        anim.SetBoolInstant(hash_UseItem, false);
    }

    /// <summary>
    /// Acts as a two-stage back. If an item is selected, it only leaves use mode and returns false.
    /// Otherwise it closes this panel and the whole customization screen.
    /// </summary>
    public override bool Close()
    {
        if (selectedItem)
        {
            DeselectItem();
            return false;
        }

        ScreensManager.ScreenClosed(this);
        customizationScreen.Close();
        lastSelected = null;
        return true;
    }

    public void CustomizeClose()
    {
        ScreensManager.ScreenClosed(this);
    }

    public override void Select()
    {
        base.Select();

        DeselectItem();
        // Removing before adding keeps TogglePanels subscribed once, even when Select runs
        // repeatedly.
        globalActions.OnGamepadWestButtonPressed -= customizationScreen.TogglePanels;
        globalActions.OnGamepadWestButtonPressed += customizationScreen.TogglePanels;
    }

    public override void Deselect()
    {
        base.Deselect();

        globalActions.OnGamepadWestButtonPressed -= customizationScreen.TogglePanels;
    }

    public void PrepareItemButtons()
    {
        CheckHighlight();
        // The count text from CheckHighlight stays as it is. The highlight is cleared here and
        // rebuilt by the loop from the items shown.
        highlightObject.SetActive(false);

        List<Item> items = new List<Item>();
        items.AddRange(inventory.GetConsumables());
        items.AddRange(inventory.GetTrinkets());

        // The list is sorted before button i is paired with item i, so the sort decides the
        // on-screen order.
        items.OrderItemsForMenu();

        ItemButtons.ForEach(ib => ib.gameObject.SetActive(false));
        noItemsTextObj.SetActive(items.Count == 0);

        for (int i = 0; i < items.Count; i++)
        {
            var item = items[i];
            // The pool only grows. When i reaches the button count, one new button is added. For
            // example, with 5 buttons and 7 items, buttons are added at i = 5 and i = 6. With 3
            // items, buttons 3 and 4 stay hidden.
            if (i == ItemButtons.Count)
                ItemButtons.Add(Instantiate(ResourcesLibrary.Instance.itemButtonTemplate, selectablesContainer));
            
            var itemButton = selectables[i];
            itemButton.SetItem(item,
                        ItemButtonEnter,
                        ItemButtonClick,
                        ItemButtonExit);
            // Items that can't be used from the menu are still listed but can't be clicked.
            itemButton.interactable = item.canUseInMenu;
            itemButton.gameObject.SetActive(true);

            // Accumulates as an OR, so a single unseen item keeps the highlight on.
            highlightObject.SetActive(highlightObject.activeSelf || !item.seen);
        }
        
        slider.Refresh();
    }

    public void ItemButtonEnter(ItemButton itemButton)
    {
        Item item = itemButton.item;
        
        // Hovering an unseen item marks it seen and hides its gem. It also refreshes the equipment
        // panel's highlight, then recounts this panel's highlight below.
        if(!item.seen)
        {
            item.seen = true;

            itemButton.highlightGem.SetActive(false);
            CustomizationScreen.Scrolls.CheckHighlight();
        }

        if(item is Consumable && CustomizationScreen.Instance.IsItemMode)
        {
            CustomizationScreen.Instance.ShowTip(LocalizationManager.GetString(clickToSelectItem));
        }

        CheckHighlight();
        UpdateTargetPosition(itemButton.transform);
    }

    public void ItemButtonClick(ItemButton itemButton)
    {
        Item item = itemButton.item;
        // Trinkets are listed but ignore clicks.
        if(!(item is Consumable))
            return;

        // The undo potion never becomes selectedItem. The popup runs UseUndoPotion on confirm.
        if (item == (Item)potionOfUndo)
        {
            string message = "UI/RESPECWARNING".Localized();
            MessagePopup.Instance.ShowConfirmationMessage(message, DCString.ConfirmKey.Localized(), DCString.CancelKey.Localized(), UseUndoPotion);
            lastSelected = itemButton.gameObject;
            selectedButton = itemButton;
            return;
        }

        // Clicking the already selected item again toggles use mode off.
        if (item == (Item)selectedItem)
        {
            UpdateTargetPosition(selectedButton.transform);
            DeselectItem();
            return;
        }

        lastSelected = itemButton.gameObject;
        selectedButton = itemButton;
        SelectItem(item);
    }

    public void ItemButtonExit(ItemButton itemButton)
    {
        // While an item is selected, leaving another button returns the selection to the chosen
        // item's button.
        if (selectedItem && selectedButton)
        {
            selectedButton.Select();
        }
        if(CustomizationScreen.Instance.IsItemMode)
        {
            CustomizationScreen.Instance.HideTip();
        }
    }

    /// <summary>
    /// Uses selectedItem without a null check, so it expects a selection made by SelectItem.
    /// </summary>
    public void UseItemUnitSlotClick(UseItemUnitSlot useItemUnitSlot)
    {
        Unit unit = useItemUnitSlot.Unit;
        if (selectedItem.CanBeMenuUsed(unit))
        {
            // The particles are parented to the portrait and shifted one unit along local -z.
            Instantiate(useItemParticles, useItemUnitSlot.portraitImage.transform).transform.localPosition += Vector3.back;

            selectedItem.MenuUse(unit);
            inventory.RemoveItem(selectedItem, 1);
            
            useItemUnitSlot.scaleBobber.ScaleUp();

            AudioManager.PlayClip(itemUsedClip, volume: 1);

            // Rebuilt so the button counts reflect the removal before amountOwned is checked.
            PrepareItemButtons();

            // When the last one is used up, the panel leaves use mode and takes focus again.
            if (selectedItem.amountOwned == 0)
            {
                DeselectItem();
                Select();
            }

            AbstractMessenger<CustomizationMessages>.Broadcast(CustomizationMessages.CustomizeItemUsed);
        } else
        {
            AudioManager.PlayClip(itemErrorClip, volume: 1);
        }
    }

    void SelectItem(Item item)
    {
        selectedItem = item as Consumable;

        AudioManager.PlayClip(panelSwapClip, volume: 1);
        CustomizationScreen.Instance.ShowTip(LocalizationManager.GetString("UI/SELECTCHARACTERTOUSEITEM"));
        // The bool is set instantly and anim.Update applies it in the same frame, before focus
        // moves to the first unit slot.
        anim.SetBoolInstant(hash_UseItem, true);

        anim.Update(Time.deltaTime);
        GameManager.EventSystem.SetSelectedGameObject(unitSlots[0].gameObject);
        // Keeps the chosen item button drawn as selected while focus is on the unit slots.
        selectedButton.OnSelect(null);
    }

    void DeselectItem()
    {
        selectedItem = null;
        AudioManager.PlayClip(panelSwapClip, volume: 1);
        anim.SetBoolInstant(hash_UseItem, false);
    }

    public int CheckHighlight()
    {
        // Returns 0 and touches nothing until AwakeInitialization has found the inventory.
        if (inventory == null)
            return 0;

        highlightObject.SetActive(false);

        List<Item> items = new List<Item>();
        items.AddRange(inventory.GetTrinkets());
        items.AddRange(inventory.GetConsumables());

        int newItemCount = 0;
        // Counts unseen trinkets and consumables. For example, 2 unseen out of 6 shows "2" and
        // turns the highlight on.
        items.ForEach(i => newItemCount += i.seen ? 0 : 1);

        highlightObject.SetActive(newItemCount > 0);
        newItemsCountText.text = newItemCount.ToString();

        return newItemCount;
    }

    void UseUndoPotion()
    {
        // Consumes one potion and respecs the party. It then rebuilds the buttons and reselects
        // this panel, and refreshes the attribute panel's texts and nodes before broadcasting
        // AttributeUnlocked.
        inventory.RemoveItem(potionOfUndo, 1);
        PartyManager.Instance.ReSpecParty();
        AudioManager.PlayClip(itemUsedClip, volume: 1);

        PrepareItemButtons();
        Select();

        CustomizationScreen.Attributes.UpdateAttributeTexts();
        CustomizationScreen.Attributes.PrepareLevelingNodes();
        AbstractMessenger<CustomizationMessages>.Broadcast(CustomizationMessages.AttributeUnlocked);
    }

    void CancelUndoPotion()
    {
        UpdateTargetPosition(selectedButton.transform);
    }
}
