/*
 * Runs a two-tab store. Tomes (Equipment items) are bought from the given Store's list or sold
 * back from the player's inventory. PrepareStore rebuilds the tab visuals and a reused pool of
 * StoreButtons for the current mode. Every transaction ends in a popup, and dismissing it calls
 * Continue to rebuild the list and reselect. Buying subtracts buyPrice from inventory.Cogni and
 * marks the tome purchased, and selling does the reverse with sellValue. The gamepad west button
 * toggles tabs while the screen is selected, and RebuildLayout resizes the tab strip whenever the
 * screen opens or the language changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScribeScreen : StoreScreenBase<StoreButton>
{
    public static ScribeScreen Instance;

    private Store store;
    /// <summary>
    /// true means the buy tab is active, and false means the sell tab is active.
    /// </summary>
    private bool buying = true;

    [SerializeField] private AudioClip clickClip;
    [SerializeField] private Image buyImage;
    [SerializeField] private Image sellImage;
    [SerializeField] private Button buyButton;
    [SerializeField] private Button sellButton;
    [SerializeField] private Sprite selectedTabSprite;
    [SerializeField] private RectTransform tabsContainer;
    [SerializeField] private GameObject noTomesAvailableText;
    [SerializeField] private RectTransform gamepadIconRectTransform;
    [SerializeField] private AudioClip openAudioClip;
    [SerializeField] private ScrollRectToSliderValue scrollRectToSlider;

    /// <summary>
    /// The popup is serialized but hidden in the inspector. Awake deactivates it, and it is exposed
    /// read-only through TransactionPopUp.
    /// </summary>
    [SerializeField, HideInInspector] private TransactionPopup transactionPopUp;

    public TransactionPopup TransactionPopUp
    {
        get
        {
            return transactionPopUp;
        }
    }

    private Inventory inventory;

    private GlobalActionsListener globalActions;

    protected override void AwakeInitialization()
    {
        base.AwakeInitialization();
        Instance = this;

        globalActions = Singleton<GlobalActionsListener>.Instance;
        transactionPopUp.gameObject.SetActive(false);

        buyButton.onClick.AddListener(ToggleStoreMode);
        // Both tabs call the same toggle. The active tab's button is made non-interactable, so
        // only the other tab can actually be clicked.
        sellButton.onClick.AddListener(ToggleStoreMode);

        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.LocalizationChanged, RebuildLayout);
    }

    protected override void StartInitialization()
    {
        base.StartInitialization();
        inventory = Inventory.Instance;
    }

    protected override void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.LocalizationChanged, RebuildLayout);
        base.OnDestroy();
    }

    public void Show(Store store)
    {
        this.store = store;
        // The store always opens on the buy tab, whatever mode it was in when last closed.
        buying = true;
        AudioManager.PlayClip(openAudioClip);
        cogniGroup.SetActive(true);
        PrepareStore(buying);
        Show();
        // The tab strip is measured after the screen is shown, so the layout works from the
        // current tab labels.
        RebuildLayout();
    }

    public override bool Close()
    {
        // The west-button toggle is unbound before closing, so it cannot fire while the store is
        // shut.
        globalActions.OnGamepadWestButtonPressed -= ToggleStoreMode;
        return base.Close();
    }

    private void PrepareStore(bool buying)
    {
        this.buying = buying;
        noTomesAvailableText.SetActive(false);
        buyButton.interactable = !buying;
        sellButton.interactable = buying;
        buyImage.overrideSprite = buying ? selectedTabSprite : null;
        sellImage.overrideSprite = buying ? null : selectedTabSprite;
        if (buying)
        {
            // The active tab is drawn above the inactive one, and the gamepad icon is then moved
            // above both.
            buyImage.transform.SetAsLastSibling();
        }
        else
        {
            sellImage.transform.SetAsLastSibling();
        }
        gamepadIconRectTransform.SetAsLastSibling();
        // The whole button pool is hidden first. Only the first items.Count buttons are switched
        // back on, so buttons left over from a longer list stay hidden.
        selectables.ForEach(selectable => selectable.gameObject.SetActive(false));
        List<Item> items = buying ? store.items : inventory.GetEquipment();

        if (!buying)
        {
            // Unsellable items are filtered out of the list returned by GetEquipment. If none
            // remain, the "no tomes" text is shown.
            items.RemoveAll(item => !item.sellable);

            if (items.Count == 0)
            {
                noTomesAvailableText.SetActive(true);
            }
        }

        for (int i = 0; i < items.Count; i++)
        {
            Item item = items[i];
            // The pool grows by one whenever the index reaches its size. With 3 buttons and 5
            // items, new buttons are created at i = 3 and i = 4.
            if (i == selectables.Count)
            {
                selectables.Add(Instantiate(buttonPrefab, selectablesContainer));
            }
            StoreButton storeButton = selectables[i];
            selectables[i].SetItem(items[i], buying, StoreButtonEnter, StoreButtonClick, StoreButtonExit);
            storeButton.gameObject.SetActive(true);
        }

        scrollRectToSlider.Refresh();
        PrepareNavigation();

        // After a sale, the remembered button may now be hidden. Focus falls back to the last
        // button that is still active, or to nothing if none is.
        if (!buying && lastSelected && !lastSelected.activeInHierarchy)
        {
            StoreButton lastActiveButton = selectables.FindLast(s => s.gameObject.activeInHierarchy);
            lastSelected = lastActiveButton ? lastActiveButton.gameObject : null;
        }
    }

    private void ToggleStoreMode()
    {
        // The remembered selection is dropped, so focus does not land on a button that belongs to
        // the other tab's list.
        lastSelected = null;
        AudioManager.PlayClip(clickClip);
        PrepareStore(!buying);
        Select();
    }

    public override void Select()
    {
        globalActions.OnGamepadWestButtonPressed -= ToggleStoreMode;
        // The remove-then-add pattern keeps exactly one subscription across repeated Select calls.
        globalActions.OnGamepadWestButtonPressed += ToggleStoreMode;
        base.Select();
    }

    public override void Deselect()
    {
        globalActions.OnGamepadWestButtonPressed -= ToggleStoreMode;
        base.Deselect();
    }

    private void StoreButtonEnter(StoreButton storeButton)
    {
        SetTip(buying ? "UI/SELECTTOENCHANT" : "UI/SELECTTODISENCHANT");
        Item item = storeButton.Item;

        // The first hover marks a new item as seen and hides its highlight gem. Later hovers leave
        // it alone.
        if (item != null && !item.seen)
        {
            item.seen = true;
            storeButton.highlightGem.SetActive(false);
        }

        UpdateTargetPosition(storeButton.transform);
    }

    private void StoreButtonClick(StoreButton storeButton)
    {
        // Every button is treated as Equipment, in both buy and sell mode.
        Equipment scroll = storeButton.Item as Equipment;
        lastSelected = storeButton.gameObject;
        if (buying)
        {
            // Affordability is checked first, then whether the tome is already owned. For example,
            // buyPrice 120 with 100 Cogni shows the not-enough message even if the tome was also
            // purchased.
            if (scroll.buyPrice > inventory.Cogni)
            {
                MessagePopup.Instance.ShowMessage(LocalizationManager.GetString("UI/NOTENOUGHCOGNI"));
            }
            else if (scroll.purchased)
            {
                MessagePopup.Instance.ShowMessage(LocalizationManager.GetString("UI/TOMEALREADYACQUIRED"));
            }
            else
            {
                string message = LocalizationManager.GetString("UI/ITEMPURCHASEMESSAGE");
                message = message.Replace("[NAME]", scroll.LocalizedName);
                message = message.Replace("[VALUE]", scroll.buyPrice.ToString());
                MessagePopup.Instance.ShowConfirmationMessage(message, DCString.ConfirmKey.Localized(), DCString.CancelKey.Localized(),
                        () => ConfirmPurchase(scroll));
            }
        }
        else
        {
            string message = LocalizationManager.GetString("UI/ITEMSALEMESSAGE");
            message = message.Replace("[NAME]", scroll.LocalizedName);
            message = message.Replace("[VALUE]", scroll.sellValue.ToString());
            MessagePopup.Instance.ShowConfirmationMessage(message, DCString.ConfirmKey.Localized(), DCString.CancelKey.Localized(),
                    () => ConfirmSale(scroll));
        }

    }

    private void StoreButtonExit(StoreButton storeButton)
    {
        HideTip();
    }

    private void ConfirmPurchase(Equipment scroll)
    {
        scroll.purchased = true;
        inventory.AddItem(scroll, 1);
        inventory.Cogni -= scroll.buyPrice;
        // The CogniSpent achievement message carries the price just paid.
        AbstractMessenger<AchievementMessages>.Broadcast(AchievementMessages.CogniSpent, scroll.buyPrice);

        MessagePopup.Instance.ShowMessage(DCString.TomeDecipheredKey.Localized(), Continue, PopUpMessageType.ScrollDeciphered);
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.TomePurchased);

        // For achievement stores, the first unpurchased Equipment ends the method early. The
        // achievement is broadcast only once every tome in the store is purchased.
        if (store.isAchievement)
        {
            foreach (Item selectable in store.items)
            {
                if (selectable is Equipment unit && !unit.purchased)
                {
                    return;
                }
            }
            AbstractMessenger<AchievementMessages>.Broadcast(AchievementMessages.CompleteAchievement, AchievementsEnum.ACH_ARTIFICER);
        }

    }

    private void ConfirmSale(Equipment scroll)
    {
        // Clearing purchased lets the tome pass the already-acquired check and be bought again
        // later.
        scroll.purchased = false;
        inventory.RemoveItem(scroll, 1);
        inventory.Cogni += scroll.sellValue;
        MessagePopup.Instance.ShowMessage(DCString.TomeDisenchantedKey.Localized(), Continue, PopUpMessageType.ScrollDeciphered);
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.TomeSold);
    }

    private void Continue()
    {
        // Rebuilds the list for the current tab, so owned or sold tomes appear or disappear, and
        // then restores selection and shortcuts.
        PrepareStore(buying);
        Select();
    }

    protected override void UpdateCogniText(int cogni)
    {
        base.UpdateCogniText(cogni);
        selectables.ForEach(itemButton =>
        {
            // This check can only turn buttons off. A button that is already non-interactable
            // stays off, and any other button is disabled when cogni is below its buyPrice: 50
            // against a price of 80 gives false.
            itemButton.interactable = itemButton.interactable && cogni >= itemButton.Item.buyPrice;
        });
    }

    private void RebuildLayout()
    {
        // The layout is rebuilt and canvases are updated first, so the preferred widths below
        // reflect the current text, for example after a language change.
        LayoutRebuilder.ForceRebuildLayoutImmediate(tabsContainer);
        Canvas.ForceUpdateCanvases();

        float a = LayoutUtility.GetPreferredWidth(buyImage.transform as RectTransform);
        float b = LayoutUtility.GetPreferredWidth(sellImage.transform as RectTransform);

        Vector3 gamepadIconPosition = gamepadIconRectTransform.localPosition;
        // The gamepad icon is placed at x equal to the buy tab's width.
        gamepadIconPosition.x = a;
        gamepadIconRectTransform.localPosition = gamepadIconPosition;

        RectTransform buyTransform = buyImage.transform as RectTransform;
        RectTransform sellTransform = sellImage.transform as RectTransform;

        buyTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, a);
        sellTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, b);
        // The sell tab starts 42 units before the buy tab's width, so the two tabs overlap. With a
        // buy width of 200, it sits at x = 158.
        sellTransform.localPosition = Vector3.right * (a - 42f);

        // The container width is the sum of both preferred widths, for example 200 + 180 = 380.
        // The icon is then moved back above the tabs.
        tabsContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, a + b);
        gamepadIconRectTransform.SetAsLastSibling();
    }
}
