/*
 * Shows one crafting recipe as a selectable button. SetRecipe stores the recipe and three
 * callbacks, then UpdateRequireItemsInfo fills in the output item's name, description and stock,
 * plus up to three ingredient rows. The button is interactable only while every listed ingredient
 * is owned in the needed amount, and clicks or submits reach OnClick only then. Hover and
 * selection call OnEnter and show the border; pointer exit calls OnExit, and exit, deselect or
 * disable hide the border. A localization change redraws the texts.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RecipeButton : Selectable, IPointerClickHandler, IEventSystemHandler, ISubmitHandler
{
	public TextMeshProUGUI outputItemNameLabel;

	public TextMeshProUGUI outputItemDescriptionLabel;

	public TextMeshProUGUI outputItemInStockLabel;

	public Image outputItemIcon;

	public Image borderImage;

	public TextMeshProUGUI[] requiredItemNames;

	public TextMeshProUGUI[] requiredItemsAmount;

	public Image[] requiredItemsIcons;

	public GameObject highlightGem;

	public Action<RecipeButton> OnEnter;

	public Action<RecipeButton> OnClick;

	public Action<RecipeButton> OnExit;

	/// <summary>
	/// Set only by SetRecipe; UpdateRequireItemsInfo and the localization handler read it, so
	/// SetRecipe has to run before them.
	/// </summary>
	private Recipe recipe;

	public Recipe Recipe
	{
		get
		{
			return recipe;
		}
	}

	protected override void Awake()
	{
		borderImage.enabled = false;
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.LocalizationChanged, OnLocalizationChanged);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// Hiding the border on disable keeps a reactivated button from showing a stale highlight.
		borderImage.enabled = false;
	}

	protected override void OnDestroy()
	{
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.LocalizationChanged, OnLocalizationChanged);
	}

	private void OnLocalizationChanged()
	{
		UpdateRequireItemsInfo();
	}

	public void SetRecipe(Recipe recipe, Action<RecipeButton> OnEnter, Action<RecipeButton> OnClick, Action<RecipeButton> OnExit)
	{
		this.recipe = recipe;
		this.OnEnter = OnEnter;
		this.OnClick = OnClick;
		this.OnExit = OnExit;
		// The gem marks a recipe whose seen flag is still false.
		highlightGem.SetActive(!recipe.seen);
		outputItemIcon.sprite = recipe.outputItem.Icon;
		UpdateRequireItemsInfo();
	}

	public void UpdateRequireItemsInfo()
	{
		// Starts enabled and is switched off by any ingredient slot that falls short, so each run
		// reflects the current inventory.
		interactable = true;
		outputItemInStockLabel.text = recipe.outputItem.amountOwned.ToString();
		outputItemNameLabel.text = recipe.outputItem.LocalizedName;
		outputItemDescriptionLabel.text = recipe.outputItem.LocalizedDescription;
		// Always walks three slots, so requiredItemsIcons, requiredItemNames and
		// requiredItemsAmount each need at least three entries; amountNeeded is read with the same
		// index as requiredItems.
		for (int i = 0; i < 3; i++)
		{
			if (i < recipe.requiredItems.Length && recipe.requiredItems[i] != null)
			{
				requiredItemsIcons[i].enabled = true;
				requiredItemsIcons[i].sprite = recipe.requiredItems[i].Icon;
				if (recipe.requiredItems[i].amountOwned < recipe.amountNeeded[i])
				{
					interactable = false;
				}
				requiredItemNames[i].text = recipe.requiredItems[i].LocalizedName;
				// The owned count is coloured by whether it meets the need and is followed by "/"
				// and the needed amount; e.g. 2 owned of 5 needed gives "2" in mightColorTag, then
				// "/5".
				string text = DCString.Colorize(recipe.requiredItems[i].amountOwned.ToString(), recipe.requiredItems[i].amountOwned >= recipe.amountNeeded[i] ? DCColors.lightBrownTag : DCColors.mightColorTag) + "/" + recipe.amountNeeded[i];
				requiredItemsAmount[i].text = text;
			}
			else
			{
				// Slots past the recipe's ingredients, or holding null, show dashes and no icon
				// and don't affect interactable.
				requiredItemsIcons[i].enabled = false;
				requiredItemNames[i].text = "----";
				requiredItemsAmount[i].text = "--";
			}
		}
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		base.OnPointerEnter(eventData);
		if (OnEnter != null)
		{
			OnEnter(this);
		}
		borderImage.enabled = true;
	}

	public override void OnSelect(BaseEventData eventData)
	{
		base.OnSelect(eventData);
		if (OnEnter != null)
		{
			OnEnter(this);
		}
		borderImage.enabled = true;
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		base.OnPointerExit(eventData);
		if (OnExit != null)
		{
			OnExit(this);
		}
		borderImage.enabled = false;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// Reads the Selectable interactable flag, so a recipe lacking ingredients ignores clicks
		// while hover callbacks still fire.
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

	public override void OnDeselect(BaseEventData eventData)
	{
		base.OnDeselect(eventData);
		borderImage.enabled = false;
	}
}
