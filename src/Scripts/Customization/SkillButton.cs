/*
 * Shows one skill as a selectable card on the customization screen and reports hover, selection
 * and activation back to its owner. SetSkillData must run first. It stores the skill, the unit and
 * both callbacks, then fills the icon, name, cost, description, action-point icons and tag rows,
 * with TagsBuilder.BuildSkillTags filling the tags. Selection and pointer events show the border,
 * call OnEnter and mark the skill as seen. Click and submit call OnClick only while the card is
 * interactable. A localization-change message rebuilds the description for the stored unit.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class SkillButton : Selectable, IPointerClickHandler, ISubmitHandler
{
	[ShowPrivate]
	private Skill skill;

	[Header("Skill Info Group")]
	[SerializeField]
	private TextLocalizer nameLocalizer;
	 
	[SerializeField]private TextMeshProUGUI descriptionLabel;
	 
	[SerializeField]private TextMeshProUGUI resourceText, resourceValue;
	 
	[SerializeField]private Image[] actionPointsIcons;
	 
	[SerializeField]private Image iconImage;

	[Header("Requirement Group")]
	public Image borderImage;
	 
	[SerializeField]private GameObject highlightObject;
	 
	[SerializeField]private GameObject[] tagGroups;
	 
	[SerializeField]private TextLocalizer[] effectLocalizers;
	 
	[SerializeField]private TextMeshProUGUI[] effectValues;

	public SelectableScaler bobber;

	public Action<SkillButton> OnEnter;
	
	public Action<SkillButton> OnClick;

	public Skill Skill { get { return skill; } }

	/// <summary>
	/// Kept from SetSkillData so the description can be rebuilt for the same unit when the language
	/// changes.
	/// </summary>
	private Unit unit;

	protected override void Awake()
	{
		borderImage.enabled = false;
		// Subscribed for the object's lifetime; OnDestroy removes this same handler.
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.LocalizationChanged, OnLocalizationChanged);
	}

	protected override void OnDestroy()
	{
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.LocalizationChanged, OnLocalizationChanged);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		borderImage.enabled = false;
	}

	private void OnLocalizationChanged()
	{
		// Skips the refresh until a skill has been assigned.
		if (skill)
			descriptionLabel.text = skill.GetDescription(unit);
	}

	public void SetSkillData(Unit unit, Skill skill, Action<SkillButton> Enter, Action<SkillButton>Click)
	{
		this.skill = skill;
		this.unit = unit;
		OnEnter = Enter;
		OnClick = Click;
		// Clears every tag row first; ResetTips indexes tagGroups by the length of
		// effectLocalizers, so tagGroups must be at least that long.
		ResetTips();
		iconImage.sprite = skill.CustomizeIcon;
		nameLocalizer.SetKey(skill.nameIdentifier);
		resourceValue.text = skill.cost.ToString();
		descriptionLabel.text = skill.GetDescription(unit);
		TagsBuilder.BuildSkillTags(skill, unit, tagGroups, effectLocalizers, effectValues);

		if (skill.learned)
		{
			interactable = true;
			// Only a learned skill that has not yet been seen gets the highlight marker; unlearned
			// skills are also made non-interactable, so click and submit ignore them.
			highlightObject.SetActive(!skill.seen);
		}
		else
		{
			interactable = false;
			highlightObject.SetActive(false);
		}

		for (int i = 0; i < actionPointsIcons.Length; i++)
		{
			actionPointsIcons[i].enabled = true;
			// The first apCost icons get the filled sprite and the rest the blank one, e.g. apCost
			// 2 with four icons shows two filled and two blank.
			actionPointsIcons[i].sprite = (i < skill.apCost) ? ResourcesLibrary.Instance.actionPointSprite : ResourcesLibrary.Instance.blankActionPointSprite;
		}

        switch (skill.resourceType)
		{
			case ResourceType.Health :
                resourceText.text = "HP:";
                resourceValue.color = DCColors.healthColor;
                break;
			case ResourceType.Mana:
                resourceText.text = "MP:";
                resourceValue.color = DCColors.manaColor;
                break;
			case ResourceType.Focus:
                resourceText.text = "FP:";
                resourceValue.color = DCColors.focusColor;
                break;
            case ResourceType.AllMana:
                resourceText.text = "MP:";
                resourceValue.color = DCColors.manaColor;
                // Replaces the numeric cost written above with the localized "all" label.
                resourceValue.text = DCString.AllKey.Localized();
                break;
            // Other resource types leave the label and colour from the previous skill unchanged.
            default:
                break;
        }
	}

	public override void OnSelect(BaseEventData eventData)
	{
		base.OnSelect(eventData);
		borderImage.enabled = true;
		OnEnter?.Invoke(this);
		
		// Through selection, only learned skills are marked seen, together with their lesser
		// skill, and only learned skills bob; the screen then rechecks its highlight.
		if (skill.learned)
		{
			if (!skill.seen)
			{
				skill.seen = true;
				if (skill.lesserSkill != null)
					skill.lesserSkill.seen = true;
				highlightObject.SetActive(false);
				CustomizationScreen.Skills.CheckHighlight();
			}

			bobber.ScaleUp();
		}
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		base.OnPointerEnter(eventData);
		// Unlike OnSelect, hovering marks the skill seen even when it is not learned.
		skill.seen = true;
		
		if (skill.lesserSkill)
			skill.lesserSkill.seen = true;

		borderImage.enabled = true;
		OnEnter?.Invoke(this);
		highlightObject.SetActive(false);
		CustomizationScreen.Skills.CheckHighlight();
	}

	public void OnSubmit(BaseEventData eventData)
	{
		if (interactable)
			OnClick?.Invoke(this);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// Clicks go through OnSubmit, so both paths share the same interactable check before
		// OnClick.
		if (interactable)
			OnSubmit(eventData);
	}

	public override void OnDeselect(BaseEventData eventData)
	{
		borderImage.enabled = false;
		base.OnDeselect(eventData);
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		borderImage.enabled = false;
		base.OnPointerExit(eventData);
	}

	private void ResetTips()
	{
		for(int i = 0; i < effectLocalizers.Length; i++)
		{
			tagGroups[i].SetActive(false);
            effectLocalizers[i].SetText(string.Empty);
            effectValues[i].text = string.Empty;
		}
	}
}
