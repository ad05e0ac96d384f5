/*
 * Shows a skill as a card with name, icon, description, chaos or order requirement, resource cost
 * and action-point pips, all filled by SetSkill for a given skill and caster. Clicks and submits
 * pass the skill to the click callback, and pointer enter passes it to the enter callback; none of
 * these checks interactable. Pointer exit calls a callback with no argument. The description
 * depends on the caster and is rebuilt on a localization change once a skill and caster are set.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SkillCard : Selectable, IPointerClickHandler, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler, ISubmitHandler
{
	[SerializeField]
	private Image skillIcon;

	[SerializeField]
	private Image chaosImage;

	[SerializeField]
	private TextLocalizer nameTextLocalizer;

	[SerializeField]
	private TextLocalizer chaosTextLocalizer;

	[SerializeField]
	private TextMeshProUGUI descriptionText;

	[SerializeField]
	private TextMeshProUGUI resourceText;

	[SerializeField]
	private TextMeshProUGUI resourceValue;

	[SerializeField]
	private Image[] actionPoints;

	private Skill skill;

	private Unit caster;

	private Action<Skill> OnClick;

	private Action<Skill> OnEnter;

	private Action OnExit;

	protected override void Awake()
	{
		base.Awake();
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.LocalizationChanged, OnLocalizationChanged);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.LocalizationChanged, OnLocalizationChanged);
	}

	private void OnLocalizationChanged()
	{
		// Runs only once both a skill and a caster are set, that is, after SetSkill.
		if (skill && caster)
		{
			descriptionText.text = skill.GetDescription(caster);
		}
	}

	public void SetSkill(Skill skill, Unit caster, Action<Skill> PointerClick, Action<Skill> PointerEnter, Action PointerExit)
	{
		this.skill = skill;
		this.caster = caster;
		nameTextLocalizer.SetKey(skill.nameIdentifier);
		skillIcon.sprite = skill.BattleIcon;
		// The tag appears when either requirement is positive, and chaos takes priority; e.g.
		// chaos 0 and order 3 shows the order key in orderColor, while chaos 2 and order 3 shows
		// chaos.
		if (skill.chaosValueRequired > 0 || skill.orderValueRequired > 0)
		{
			chaosImage.enabled = true;
			chaosTextLocalizer.TextComponent.enabled = true;
			chaosTextLocalizer.SetKey((skill.chaosValueRequired <= 0) ? DCString.OrderKey : DCString.ChaosKey);
			chaosImage.color = ((skill.chaosValueRequired <= 0) ? DCColors.orderColor : DCColors.chaosColor);
		}
		else
		{
			chaosImage.enabled = false;
			chaosTextLocalizer.TextComponent.enabled = false;
		}
		// One pip per image: the first apCost are filled and the rest are blank.
		for (int i = 0; i < actionPoints.Length; i++)
		{
			actionPoints[i].sprite = ((i < skill.apCost) ? ResourcesLibrary.Instance.actionPointSprite : ResourcesLibrary.Instance.blankActionPointSprite);
		}
		resourceValue.text = skill.cost.ToString();
		descriptionText.text = skill.GetDescription(caster);
		switch (skill.resourceType)
		{
		case ResourceType.Health:
			resourceText.text = "HP:";
			resourceValue.color = DCColors.healthColor;
			break;
		case ResourceType.Mana:
			resourceText.text = "MP:";
			resourceValue.color = DCColors.manaColor;
			break;
		// Keeps the "MP:" label and overwrites the numeric cost set above with the localized "all"
		// text.
		case ResourceType.AllMana:
			resourceText.text = "MP:";
			resourceValue.text = DCString.AllKey.Localized();
			resourceValue.color = DCColors.manaColor;
			break;
		case ResourceType.Focus:
			resourceText.text = "FP:";
			resourceValue.color = DCColors.focusColor;
			break;
		}
		// The callbacks are replaced last, after the card's display is filled.
		this.OnClick = PointerClick;
		this.OnEnter = PointerEnter;
		this.OnExit = PointerExit;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (OnClick != null)
		{
			OnClick(skill);
		}
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		base.OnPointerEnter(eventData);
		if (OnEnter != null)
		{
			OnEnter(skill);
		}
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		base.OnPointerExit(eventData);
		if (OnExit != null)
		{
			OnExit();
		}
	}

	public void OnSubmit(BaseEventData eventData)
	{
		if (OnClick != null)
		{
			OnClick(skill);
		}
	}
}
