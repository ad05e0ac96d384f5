/*
 * Displays one equipped skill: its icon, localized name, resource cost with a type label and
 * color, a row of action point icons, and effect tags built from both the skill and its unit.
 * ClearSkill returns the slot to its empty placeholder state. Localization changes rebuild the
 * tags while a skill is set. Clicks and submits both go to the single handler set through
 * SetHandler, and only while the slot is interactable.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class SkillSlot : Selectable, IPointerClickHandler, ISubmitHandler
{
    [LocalizationKey]
    public string noSkillEquippedKey = "UI/NOSKILLEQUIPPED";

    [SerializeField]
    private Image skillImage;
    [SerializeField]
    private TextLocalizer skillNameTextLocalizer;
    [SerializeField]
    private TextMeshProUGUI skillResourceLabel, skillResourceValue;
    [SerializeField]
    private ParticleSystem highlightParticle;
    
    [SerializeField]
    private Image[] actionPointsIcons;

    [SerializeField]
    private GameObject[] effectGroups;

    [SerializeField]
    private TextLocalizer[] effectLocalizers;

    [SerializeField]
    private TextMeshProUGUI[] effectValues;

    private Unit unit;

    public Action<SkillSlot> OnClick;

    private Skill skill;

    protected override void Awake()
    {
        // Turns the highlight off before base.Awake; SetHighlight only toggles the particle
        // object.
        SetHighlight(false);

        base.Awake();
        skillImage.enabled = false;

        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.LocalizationChanged, UpdateTags);
    }
    protected override void Start()
    {
        base.Start();
    }

    protected override void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.LocalizationChanged, UpdateTags);
    }

    public void SetHandler(Action<SkillSlot> handler)
    {
        this.OnClick = handler;
    }

    /// <summary>
    /// The unit is kept alongside the skill because TagsBuilder needs both to build the effect
    /// rows.
    /// </summary>
    public void SetSkillData(Skill skill, Unit unit)
    {
        this.skill = skill;
        this.unit = unit;
        skillImage.enabled = true;

        skillImage.overrideSprite = skill.CustomizeIcon;
        skillNameTextLocalizer.SetKey(skill.nameIdentifier);

        skillResourceValue.text = skill.cost.ToString();
 
        skillResourceValue.text = skill.cost.ToString();
        // An icon shows filled when its index is below the skill's action point cost and blank
        // otherwise; with apCost 2 and four icons, slots 0 and 1 are filled and slots 2 and 3 are
        // blank.
        for (int i = 0; i < actionPointsIcons.Length; i++)
        {
            actionPointsIcons[i].enabled = true;

            actionPointsIcons[i].sprite = (i < skill.apCost) ?
                ResourcesLibrary.Instance.actionPointSprite :
                ResourcesLibrary.Instance.blankActionPointSprite;
        }
        switch (skill.resourceType)
        {
            case ResourceType.Health:
                skillResourceLabel.text = "HP:";
                skillResourceValue.color = DCColors.healthColor;
                break;
            case ResourceType.Mana:
                skillResourceLabel.text = "MP:";
                skillResourceValue.color = DCColors.manaColor;
                break;
            case ResourceType.Focus:
                skillResourceLabel.text = "FP:";
                skillResourceValue.color = DCColors.focusColor;
                break;
            // AllMana overwrites the numeric cost written above with the localized "all" text,
            // while keeping the mana label and color.
            case ResourceType.AllMana:
                skillResourceLabel.text = "MP:";
                skillResourceValue.text = DCString.AllKey.Localized();
                skillResourceValue.color = DCColors.manaColor;
                break;
        }

        UpdateTags();
    }

    private void UpdateTags()
    {
        // Nothing is built until SetSkillData has stored a skill, because the localization handler
        // can also fire while the slot is empty.
        if (!skill) return;
        
        TagsBuilder.BuildSkillTags(skill, unit, effectGroups, effectLocalizers, effectValues);
    }

    public void SetHighlight(bool highlight)
    {
        highlightParticle.gameObject.SetActive(highlight);
    }

    public void ClearSkill()
    {
        for (int i = 0; i < actionPointsIcons.Length; i++)
        {
            actionPointsIcons[i].enabled = false;
        }
        // Icons are disabled rather than swapped to the blank sprite, so an empty slot shows no
        // action point row at all.
        skillNameTextLocalizer.SetKey(noSkillEquippedKey);
        skillImage.enabled = false;
        skillImage.overrideSprite = null;
        skillResourceLabel.text = string.Empty;
        skillResourceValue.text = string.Empty;
        // Each effect row is blanked and tinted with the burnt text color; this assumes
        // effectValues is at least as long as effectLocalizers.
        for (int i = 0; i < effectLocalizers.Length; i++)
        {
            effectLocalizers[i].SetText(string.Empty);
            effectValues[i].text = string.Empty;
            effectLocalizers[i].TextComponent.color = DCColors.burntTextColor;
            effectValues[i].color = DCColors.burntTextColor;
        }
        // After the loop, the first effect row gets the dash placeholder; this needs at least four
        // effect localizers.
        effectLocalizers[0].SetText("--------");
        effectLocalizers[1].SetText(string.Empty);
        effectLocalizers[2].SetText(string.Empty);
        effectLocalizers[3].SetText(string.Empty);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnSubmit(eventData);
    }

    public void OnSubmit(BaseEventData eventData)
    {
        if (!IsInteractable()) return;
        OnClick?.Invoke(this);
    }
}
