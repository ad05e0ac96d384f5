/*
 * Shows a battle skill as a selectable action button. SetSkill stores the skill and three
 * callbacks, sets interactable from the caster, and draws the icon, resource cost and action-point
 * pips; Disable blanks the slot. Hover and selection report to OnEnter, and exit and deselect to
 * OnExit. Clicks or submits reach OnClick only while the button is interactable. These overrides
 * don't call the Selectable base handlers.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SkillActionButton : Selectable, ISubmitHandler, IEventSystemHandler, IPointerClickHandler, ISelectHandler, IDeselectHandler
{
	[SerializeField]
	private Image skillIcon;

	[SerializeField]
	private TextMeshProUGUI resourceText;

	[SerializeField]
	private TextMeshProUGUI resourceValue;

	[SerializeField]
	private GameObject resourceCostGroup;

	[SerializeField]
	private List<Image> actionPoints;

	[SerializeField]
	private Skill skill;

	private Action<SkillActionButton> OnEnter;

	private Action<SkillActionButton> OnClick;

	private Action<SkillActionButton> OnExit;

	public Skill Skill
	{
		get
		{
			return skill;
		}
	}

	public Image SkillIcon
	{
		get
		{
			return skillIcon;
		}
	}

	public void SetSkill(Unit caster, Skill skill, Action<SkillActionButton> OnEnter, Action<SkillActionButton> OnClick, Action<SkillActionButton> OnExit)
	{
		this.skill = skill;
		this.OnEnter = OnEnter;
		this.OnClick = OnClick;
		this.OnExit = OnExit;
		// Interactability depends only on caster.CanMoveOrAttack; CanBeUsed affects only the icon
		// tint, white or gray.
		interactable = caster.CanMoveOrAttack;
		SkillIcon.enabled = true;
		SkillIcon.sprite = skill.BattleIcon;
		SkillIcon.color = (skill.CanBeUsed(caster) ? Color.white : Color.gray);
		// Shown only for a positive cost; the switch below still hides it for action-point skills
		// whatever the cost.
		resourceCostGroup.SetActive(skill.cost > 0);
		resourceValue.text = skill.cost.ToString();
		// Fills the first apCost pips and blanks the rest; e.g. apCost 2 with four pips gives two
		// filled and two blank.
		for (int i = 0; i < actionPoints.Count; i++)
		{
			if (i < skill.apCost)
			{
				actionPoints[i].sprite = ResourcesLibrary.Instance.actionPointSprite;
			}
			else
			{
				actionPoints[i].sprite = ResourcesLibrary.Instance.blankActionPointSprite;
			}
		}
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
		// All-mana skills show the localized "all" label and an empty value instead of a number.
		case ResourceType.AllMana:
			resourceText.text = DCString.AllKey.Localized();
			resourceValue.color = DCColors.manaColor;
			resourceValue.text = string.Empty;
			break;
		case ResourceType.Focus:
			resourceText.text = "FP:";
			resourceValue.color = DCColors.focusColor;
			break;
		case ResourceType.ActionPoints:
			resourceCostGroup.SetActive(false);
			break;
		}
	}

	public void Disable()
	{
		// The callbacks are kept, so hover and selection still call OnEnter and OnExit with a null
		// Skill, while clicks are blocked by interactable being false.
		skill = null;
		interactable = false;
		SkillIcon.enabled = false;
		resourceCostGroup.SetActive(false);
		actionPoints.ForEach(delegate(Image ap)
		{
			ap.sprite = ResourcesLibrary.Instance.blankActionPointSprite;
		});
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		if (OnEnter != null)
		{
			OnEnter(this);
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (IsInteractable() && OnClick != null)
		{
			OnClick(this);
		}
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		if (OnExit != null)
		{
			OnExit(this);
		}
	}

	public override void OnSelect(BaseEventData eventData)
	{
		if (OnEnter != null)
		{
			OnEnter(this);
		}
	}

	public override void OnDeselect(BaseEventData eventData)
	{
		if (OnExit != null)
		{
			OnExit(this);
		}
	}

	public void OnSubmit(BaseEventData eventData)
	{
		if (IsInteractable() && OnClick != null)
		{
			OnClick(this);
		}
	}
}
