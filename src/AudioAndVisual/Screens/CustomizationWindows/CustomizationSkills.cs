/*
 * Manages a unit's equipped skill slots and a pooled picker window listing that unit's learned
 * skills. On CustomizeUnitChanged it stores the unit, rebuilds the picker, refreshes the slots and
 * recounts unseen learned skills. Clicking a slot calls Show, which hides the unit's object after
 * remembering whether it was active. Picking a skill equips it at that slot's index and closes the
 * picker, and RestoreUnit brings the unit back. The close button does the same without equipping.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class CustomizationSkills : SelectablesScreen<SkillButton>
{
    [FormerlySerializedAs("slots")]
    public List<SkillSlot> skillSlots = new List<SkillSlot>();

    [SerializeField] Selectable attributesSelectable;

    [SerializeField] TextMeshProUGUI amountNewText;
    [SerializeField] GameObject highlightObject;

    [SerializeField] GameObject skillsWindow;

    [SerializeField] CustomizationEquipment customizationEquipment;

    public Button closeButton;

    Unit unit;
    bool wasUnitActive;
    
    public AudioClip equipSkillClip;
    SkillSlot selectedSlot;

    protected override void Awake()
    {
        // Deactivates itself right after base.Awake so the panel starts hidden.
        // CustomizationScreen still finds it by searching inactive children.
        base.Awake();
        gameObject.SetActive(false);
    }

    protected override void AwakeInitialization()
    {
        AbstractMessenger<CustomizationMessages>.AddHandler<Unit>(CustomizationMessages.CustomizeUnitChanged, SetUnit);

        skillsWindow.transform.localPosition = Vector3.zero;
        skillsWindow.gameObject.SetActive(false);
        closeButton.onClick.AddListener(() => { Close(); RestoreUnit(); });

        for (int i = 0; i < skillSlots.Count; i++)
        {
            // Each slot opens the picker through Show, passing itself as the target slot.
            skillSlots[i].SetHandler(Show);
        }

        PrepareSlotsNavigation();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        AbstractMessenger<CustomizationMessages>.RemoveHandler<Unit>(CustomizationMessages.CustomizeUnitChanged, SetUnit);
    }

    void SetUnit(Unit unit)
    {
        this.unit = unit;
        
        PrepareSkillsWindow();
        UpdateSkillSlots();
        CheckHighlight();
    }

    public void Show(SkillSlot skillSlot)
    {
        // The previous active state is kept so RestoreUnit can put it back.
        wasUnitActive = unit.gameObject.activeSelf;
        unit.gameObject.SetActive(false);
        selectedSlot = skillSlot;
        base.Show();
    }

    public void PrepareSkillsWindow()
    {
        // The learned count is compared with the equipped count in UpdateSkillSlots to decide
        // whether empty slots glow.
        availableSkillCount = unit.charSkills.FindAll(s => s.learned).Count;

        // Disable all of the buttons
        for (int i = 0; i < selectables.Count; i++)
        {
            selectables[i].gameObject.SetActive(false);
        }

        // Pooling
        int index = 0;
        for (int i = 0; i < unit.charSkills.Count; i++)
        {
            var skill = unit.charSkills[i];
            if (!skill.learned)
                continue;
            
            // index counts learned skills only. For example, learned skills at positions 0, 2 and
            // 5 fill buttons 0, 1 and 2, and a new button is added only when index exceeds the
            // pool size.
            index++;
            if (index > selectables.Count)
            {
                selectables.Add(Instantiate(ResourcesLibrary.Instance.skillButtonTemplate, selectablesContainer));
            }

            var button = selectables[index - 1];
            button.SetSkillData(unit, skill, SkillButtonEnter, SkillButtonClick);
            button.gameObject.SetActive(true);
        }
    }

    void PrepareSlotsNavigation()
    {
        var equipmentslots = customizationEquipment.equipmentSlots;
        for (int i = 0; i < skillSlots.Count; i++)
        {
            var navigation = skillSlots[i].navigation;

            // The first slot navigates up to the attributes selectable, and the last slot has no
            // down target. Left goes to the equipment slot with the same index, so equipmentSlots
            // needs at least as many entries.
            navigation.selectOnUp = i > 0 ? skillSlots[i - 1] : attributesSelectable;
            navigation.selectOnDown = i < skillSlots.Count - 1 ? skillSlots[i + 1] : null;
            navigation.selectOnLeft = equipmentslots[i];

            skillSlots[i].navigation = navigation;
        }
    }

    void SkillButtonEnter(SkillButton skillButton)
    {
        UpdateTargetPosition(skillButton.transform);
    }

    void SkillButtonClick(SkillButton skillButton)
    {
        Skill skill = skillButton.Skill;
        Close();
        AudioManager.PlayClip(equipSkillClip, volume: 1);
        // The slot index comes from the slot that opened the picker. A slot missing from
        // skillSlots gives -1.
        int equippedIndex = skillSlots.IndexOf(selectedSlot);
        unit.EquipSkill(skill, equippedIndex);
        UpdateSkillSlots();

        AbstractMessenger<CustomizationMessages>.Broadcast(CustomizationMessages.CustomizeSkillChanged);

        RestoreUnit();
    }

    // Shows the unit again as it was before Show hid it.
    void RestoreUnit()
    {
        unit.gameObject.SetActive(wasUnitActive);

        if (wasUnitActive)
        {
            unit.Anim.SetTriggerInstant("SkipToVictoryLoop");
        }
    }

    int equippedSkillCount;
    int availableSkillCount;

    void UpdateSkillSlots()
    {
        // Slot i shows unit.skills[i], so skillSlots must be at least as long as unit.skills.
        equippedSkillCount = unit.skills.FindAll(s => s != null).Count;

        for (int i = 0; i < unit.skills.Count; i++)
        {
            var skill = unit.skills[i];
            var skillSlot = skillSlots[i];
            if (skill)
            {
                skillSlot.SetSkillData(skill, unit);
                skillSlot.SetHighlight(false);
            }
            else
            {
                skillSlot.ClearSkill();
                // Empty slots glow only while more skills are learned than equipped. For example,
                // with 4 learned and 2 equipped, every empty slot is highlighted.
                skillSlot.SetHighlight(availableSkillCount > equippedSkillCount);
            }
        }
    }

    public int CheckHighlight()
    {
        int newSkillCount = 0;

        highlightObject.SetActive(false);

        for (int i = 0; i < unit.charSkills.Count; i++)
        {
            Skill charSkill = unit.charSkills[i];
            // Counts skills that are learned but unseen. The highlight turns on if at least one
            // exists.
            if (charSkill.learned && !charSkill.seen)
            {
                highlightObject.SetActive(true);
                newSkillCount++;
            }
        }

        amountNewText.text = newSkillCount.ToString();

        return newSkillCount;
    }
}
