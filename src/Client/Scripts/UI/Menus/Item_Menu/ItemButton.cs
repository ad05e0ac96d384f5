/*
 * Displays one item in a list and relays hover, selection and activation to callbacks supplied by
 * the owning menu. Pointer and navigation events are treated alike. Entering or selecting shows
 * the border and calls OnEnter, and clicking or submitting calls OnClick when interactable.
 * Leaving or deselecting calls OnExit and hides the border. SetItem, SetItemReward and
 * SetRemoveScroll each reconfigure the same visuals for a different use, and AllowEquip and
 * DisallowEquip switch activation on and off afterwards.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class ItemButton : Selectable, IPointerEnterHandler, ISelectHandler, IPointerClickHandler, ISubmitHandler, IPointerExitHandler, IDeselectHandler
{
	public Item item;
	public SelectableScaler bobber;
	public Image borderImage;

    [SerializeField]
    private Image itemIcon;
    [SerializeField]
    private TextLocalizer nameLocalizer;
    [SerializeField]
    private TextMeshProUGUI disallowEquipLabel;
    [SerializeField]
    private TextMeshProUGUI descriptionText;
	[SerializeField]
    private TextMeshProUGUI amountText;
    public GameObject highlightGem;

    [SerializeField]
    private GameObject effectsGroup;
	[SerializeField]
    private GameObject amountGroup;
	[SerializeField]
    private GameObject descriptionLabelObject;
	[SerializeField]
    private TextMeshProUGUI[] effectLabels;
    [LocalizationKey]
    public string removeTomeKey = "UI/REMOVETOME";
    public System.Action<ItemButton> OnEnter;
	public System.Action<ItemButton> OnClick;
    public System.Action<ItemButton> OnExit;

    protected override void Awake()
    {
        base.Awake();
        borderImage.enabled = false;
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.LocalizationChanged, OnLocalizationChanged);
    }

    protected override void OnDisable()
    {
        // Clears the border so a button disabled while highlighted does not reappear highlighted.
        borderImage.enabled = false;
        base.OnDisable();
    }

    protected override void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.LocalizationChanged, OnLocalizationChanged);
    }

    private void OnLocalizationChanged()
    {
        if (item == null)
        {
            return;
        }

        // Refreshes the text built directly from the item; nothing happens before an item is set.
        descriptionText.text = item.LocalizedDescription;
        if (item is Equipment)
        {
            TagsBuilder.BuildScrollTags(item as Equipment, effectLabels);
        }
    }

    public void SetItemReward(ItemReward reward, bool doubleIfStory = false)
	{
		// Passing no click callback makes a reward display non-interactable, and the amount below
		// replaces the owned count that SetItem wrote. For example, 3 of a doubled item in story
		// mode reads 6.
		SetItem(reward.item, null, null, null);
		if (GameManager.IsStoryMode && reward.item.canBeStoryDoubled && doubleIfStory)
        {
			amountText.text = (reward.amount * 2).ToString();
		}
        else
        {
			amountText.text = reward.amount.ToString();
		}
	}

	public void SetItem(Item item, System.Action<ItemButton> OnEnter, System.Action<ItemButton> OnClick, System.Action<ItemButton> OnExit = null)
    {
        this.item = item;
        this.OnEnter = OnEnter;
		this.OnClick = OnClick;
        this.OnExit = OnExit;
        // A button is clickable exactly when it has a click callback.
        interactable = OnClick != null;

		// The gem marks items not yet seen; hovering marks them seen.
		highlightGem.SetActive(!item.seen);
        amountGroup.SetActive(true);
        descriptionLabelObject.SetActive(true);
        disallowEquipLabel.enabled = false;
        itemIcon.enabled = true;
        itemIcon.sprite = item.Icon;
        nameLocalizer.SetKey(item.nameIdentifier);
        descriptionText.text = item.LocalizedDescription;
        amountText.text = item.amountOwned.ToString();
        Equipment asEquipment = item as Equipment;
        // Equipment shows its effect tags instead of an amount.
        if (asEquipment)
        {
            amountGroup.SetActive(false);
            effectsGroup.SetActive(true);
            TagsBuilder.BuildScrollTags(asEquipment, effectLabels);
        }
        else
        {
            effectsGroup.SetActive(false);
        }
	}

	public void SetRemoveScroll(System.Action<ItemButton> OnClick)
	{
		this.OnClick = OnClick;
        gameObject.SetActive(true);
        effectsGroup.SetActive(true);
        highlightGem.SetActive(false);
		amountGroup.gameObject.SetActive(false);
        descriptionLabelObject.SetActive(false);
        itemIcon.enabled = false;
        nameLocalizer.SetKey(removeTomeKey);
        // Needs at least three effect labels: the first shows a dash and the other two are
        // blanked. The item, the hover callbacks and the interactable state are left as they were.
        effectLabels[0].text = "---";
        effectLabels[1].text = string.Empty;
        effectLabels[2].text = string.Empty;
        disallowEquipLabel.enabled = false;
	}

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        // Only pointer hover marks the item seen; keyboard or gamepad selection does not.
        if (item)
        {
            item.seen = true;
            highlightGem.SetActive(false);
        }
		borderImage.enabled = true;
		OnEnter?.Invoke(this);
	}

	public void OnPointerClick(PointerEventData eventData)
    {
		// DisallowEquip turns this off, so a click on a blocked item is ignored while hover still
		// works.
		if (interactable)
        {
			OnClick?.Invoke(this);
		}
	}

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        borderImage.enabled = true;
		OnEnter?.Invoke(this);
	}

	public void OnSubmit(BaseEventData eventData)
    {
		if (interactable)
        {
			OnClick?.Invoke(this);
		}
	}

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
		OnExit?.Invoke(this);
		borderImage.enabled = false;
	}

	public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);
        OnExit?.Invoke(this);
		borderImage.enabled = false;
	}

    internal void AllowEquip()
    {
        interactable = true;
        disallowEquipLabel.enabled = false;
    }

    internal void DisallowEquip()
    {
        interactable = false;
        disallowEquipLabel.enabled = true;
    }
}
