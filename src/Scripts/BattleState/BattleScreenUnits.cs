/*
 * Drives two battle status panels: one for the unit whose turn it is and one for an inspected
 * unit. Messenger events set ActiveUnit and InspectedUnit. Each setter moves the
 * OnUnitStatusChanged subscription from the old unit to the new one and redraws at once, so the
 * panel then refreshes whenever that unit reports a change. The redraw methods write text, bar
 * fills, action-point sprites and a growing pool of status icons, while Update only pulses colours
 * for low health and high focus. A scene change clears both units, and OnDestroy undoes the
 * subscriptions made in Awake and in the setters.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BattleScreenUnits : MonoBehaviour
{
    /// <summary>
    /// Template cloned whenever a panel needs more status icons than its pool holds.
    /// </summary>
    [SerializeField]
    private StatusEffectIcon statusEffectIconPrefab;
    /// <summary>
    /// Pool of icons for the active panel; it only grows, and extra entries are hidden rather than
    /// destroyed.
    /// </summary>
    [SerializeField]
    private List<StatusEffectIcon> unitStatusEffectIcons = new List<StatusEffectIcon>();
    [SerializeField]
    private List<StatusEffectIcon> selectedStatusEffectIcons = new List<StatusEffectIcon>();

    [Header("Playing Unit Status Window")]
    [SerializeField]
    private TextLocalizer unitNameText;
    [SerializeField]
    private TextMeshProUGUI unitHealthValue;
    [SerializeField]
    private TextMeshProUGUI unitManaValue;
    [SerializeField]
    private TextMeshProUGUI unitMightValue;
    [SerializeField]
    private TextMeshProUGUI unitFinesseValue;
    [SerializeField]
    private TextMeshProUGUI unitArmorValue;
    [SerializeField]
    private TextMeshProUGUI unitFuryValue;
    [SerializeField]
    private Image unitHealthBarFill;
    [SerializeField]
    private Image unitHealthBackground;
    [SerializeField]
    private Image unitManaBarFill;
    [SerializeField]
    private Image unitPortrait;
    [SerializeField]
    private RectTransform unitStatusEffectsGrid;
    [SerializeField]
    private Image[] unitActionPoints;
    [SerializeField]
    private Image[] unitFuryBarFills;

    [Header("Selected Unit Status Window")]
    [SerializeField]
    private TextLocalizer selectedUnitNameText;
    [SerializeField]
    private TextMeshProUGUI selectedUnitHealthValue;
    [SerializeField]
    private TextMeshProUGUI selectedUnitManaValue;
    [SerializeField]
    private TextMeshProUGUI selectedUnitMightValue;
    [SerializeField]
    private TextMeshProUGUI selectedUnitFinesseValue;
    [SerializeField]
    private TextMeshProUGUI selectedUnitArmorValue;
    [SerializeField]
    private TextMeshProUGUI selectedUnitFuryValue;
    [SerializeField]
    private Image selectedUnitHealthBarFill;
    [SerializeField]
    private Image selectedUnitHealthBackground;
    [SerializeField]
    private Image selectedUnitManaBarFill;
    [SerializeField]
    private Image selectedUnitPortrait;
    [SerializeField]
    private RectTransform selectedUnitStatusEffectsGrid;
    [SerializeField]
    private Image[] selectedUnitActionPoints;
    [SerializeField]
    private Image[] selectedUnitFuryBarFills;

    /// <summary>
    /// Hashed once so the setter can toggle the animator flag without rehashing the string on each
    /// change.
    /// </summary>
    int hash_InspectedUnitVisible = Animator.StringToHash("SelectedUnitVisible");

    private Unit activeUnit;
    public Unit ActiveUnit
    {
        get { return activeUnit; }
        // Unsubscribing before reassigning means a former unit's later changes never redraw this
        // panel. Assigning the same unit again unsubscribes and then resubscribes it, so the
        // handler is never attached twice and the panel is redrawn.
        set
        {
            if (activeUnit != null)
            {
                activeUnit.OnUnitStatusChanged -= UpdateActiveUnitStatus;
            }

            activeUnit = value;

            if (activeUnit)
            {
                activeUnit.OnUnitStatusChanged += UpdateActiveUnitStatus;
                UpdateActiveUnitStatus(activeUnit);
            }
        }
    }
    private Unit inspectedUnit;
    public Unit InspectedUnit
    {
        get { return inspectedUnit; }
        set
        {
            if (inspectedUnit != null)
            {
                inspectedUnit.OnUnitStatusChanged -= UpdateInspectedUnitStatus;
            }

            inspectedUnit = value;

            // Shows or hides the inspected panel through the animator, so this setter needs Awake
            // to have cached anim first.
            anim.SetBool(hash_InspectedUnitVisible, inspectedUnit != null);

            if (inspectedUnit)
            {
                inspectedUnit.OnUnitStatusChanged += UpdateInspectedUnitStatus;
                UpdateInspectedUnitStatus(inspectedUnit);
            }
        }
    }

    private Animator anim;

    /// <summary>
    /// The three handlers registered here are removed one for one in OnDestroy.
    /// </summary>
    private void Awake()
    {
        anim = GetComponent<Animator>();
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillChangeScene, ClearUnits);
        AbstractMessenger<BattleMessages>.AddHandler<Unit>(BattleMessages.ActiveUnitChanged, SetActiveUnit);
        AbstractMessenger<BattleMessages>.AddHandler<Unit>(BattleMessages.InspectedUnitChanged, SetInspectedUnit);
    }

    /// <summary>
    /// Detaching both unit events stops a destroyed panel from being called when those units later
    /// change.
    /// </summary>
    private void OnDestroy()
    {
        if (activeUnit)
        {
            activeUnit.OnUnitStatusChanged -= UpdateActiveUnitStatus;
        }

        if (inspectedUnit)
        {
            inspectedUnit.OnUnitStatusChanged -= UpdateInspectedUnitStatus;
        }

        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillChangeScene, ClearUnits);
        AbstractMessenger<BattleMessages>.RemoveHandler<Unit>(BattleMessages.ActiveUnitChanged, SetActiveUnit);
        AbstractMessenger<BattleMessages>.RemoveHandler<Unit>(BattleMessages.InspectedUnitChanged, SetInspectedUnit);
    }

    /// <summary>
    /// Colours may have been left partway through a pulse, so they are reset to their base values.
    /// </summary>
    private void OnEnable()
    {
        unitHealthBackground.color = DCColors.healthBarGreen;
        unitFuryBarFills[0].color = DCColors.focusBarOrange;
        unitFuryBarFills[1].color = DCColors.focusBarOrange;

        selectedUnitHealthBackground.color = DCColors.healthBarGreen;
        selectedUnitFuryBarFills[0].color = DCColors.focusBarOrange;
        selectedUnitFuryBarFills[1].color = DCColors.focusBarOrange;

        // Reassigning the stored units resubscribes them and redraws both panels with current
        // values.
        if (activeUnit)
        {
            ActiveUnit = activeUnit;
        }
        if (inspectedUnit)
        {
            InspectedUnit = inspectedUnit;
        }
    }

    /// <summary>
    /// Pulses run only while a condition holds; once health or focus drops back, the colour stays
    /// where it was until the next status redraw resets it.
    /// </summary>
    private void Update()
    {
        if (activeUnit)
        {
            if (activeUnit.NormalizedHealth <= 0.25f)
            {
                // PingPong(Time.time * 2, 1) rises from 0 to 1 in half a second and falls back in
                // the next half. At Time.time 0.25 the blend is 0.5, halfway between green and
                // critical.
                unitHealthBackground.color = Color.Lerp(DCColors.healthBarGreen, DCColors.healthBarCritical, Mathf.PingPong(Time.time * 2.0f, 1.0f));
            }
            // At focus 50 or more the first fury segment pulses, and at 100 or more the second one
            // also pulses.
            if (activeUnit.Focus >= 50 )
            {
                unitFuryBarFills[0].color = Color.Lerp(DCColors.focusBarOrange, DCColors.focusBarFilled, Mathf.PingPong(Time.time * 2.0f, 1.0f));
            }
            if (activeUnit.Focus >= 100)
            {
                unitFuryBarFills[1].color = Color.Lerp(DCColors.focusBarOrange, DCColors.focusBarFilled, Mathf.PingPong(Time.time * 2.0f, 1.0f));
            }
        }

        if (inspectedUnit)
        {
            if (inspectedUnit.NormalizedHealth <= 0.25f)
            {
                selectedUnitHealthBackground.color = Color.Lerp(DCColors.healthBarGreen, DCColors.healthBarCritical, Mathf.PingPong(Time.time * 2.0f, 1.0f));
            }
            if (inspectedUnit.Focus >= 50)
            {
                selectedUnitFuryBarFills[0].color = Color.Lerp(DCColors.focusBarOrange, DCColors.focusBarFilled, Mathf.PingPong(Time.time * 2.0f, 1.0f));
            }
            if (inspectedUnit.Focus >= 100)
            {
                selectedUnitFuryBarFills[1].color = Color.Lerp(DCColors.focusBarOrange, DCColors.focusBarFilled, Mathf.PingPong(Time.time * 2.0f, 1.0f));
            }
        }
    }

    private void SetActiveUnit(Unit unit)
    {
        ActiveUnit = unit;
    }

    private void SetInspectedUnit(Unit unit)
    {
        InspectedUnit = unit;
    }

    /// <summary>
    /// Returns null for an index at or past the pool size. A pooled icon that is currently hidden
    /// is still returned.
    /// </summary>
    public Transform GetActiveUnitStatusTransform(int index)
    {
        if (index >= unitStatusEffectIcons.Count)
        {
            return null;
        }

        return unitStatusEffectIcons[index].transform;
    }
    public Transform GetInspectedUnitStatusTransform(int index)
    {
        if (index >= selectedStatusEffectIcons.Count)
        {
            return null;
        }

        return selectedStatusEffectIcons[index].transform;
    }

    /// <summary>
    /// Runs on the scene-change message; nulling both units detaches their events and hides the
    /// inspected panel.
    /// </summary>
    private void ClearUnits()
    {
        ActiveUnit = null;
        InspectedUnit = null;
    }

    private void UpdateActiveUnitStatus(Unit unit)
    {
        // A falsy unit leaves the panel's previous contents in place.
        if (!unit)
        {
            return;
        }

        unitNameText.SetKey(unit.nameIdentifier);
        unitPortrait.sprite = unit.Portrait;

        unitHealthValue.text = string.Format("{0}/{1}", unit.Health, unit.MaxHealth);
        unitManaValue.text = string.Format("{0}/{1}", unit.Mana, unit.MaxMana);
        unitFuryValue.text = string.Format("{0}/{1}", unit.Focus, 100);

        unitMightValue.text = unit.DeltaMight.ToString();
        unitFinesseValue.text = unit.DeltaFinesse.ToString();
        unitArmorValue.text = unit.DeltaArmor.ToString();
        
        unitHealthBarFill.fillAmount = unit.NormalizedHealth;
        unitManaBarFill.fillAmount = unit.NormalizedMana;

        // Base colours are restored on each redraw, which ends any pulse whose condition no longer
        // holds; Update restarts it next frame if it still applies.
        unitHealthBackground.color = DCColors.healthBarGreen;
        unitFuryBarFills[0].color = DCColors.focusBarOrange;
        unitFuryBarFills[1].color = DCColors.focusBarOrange;

        // Exactly two action-point slots are drawn, so both arrays need at least two entries. With
        // ActionPoints 1, slot 0 gets the filled sprite and slot 1 the blank one.
        for (int i = 0; i < 2; i++)
        {
            unitActionPoints[i].sprite = (i < unit.ActionPoints) ? ResourcesLibrary.Instance.actionPointSprite : ResourcesLibrary.Instance.blankActionPointSprite;
        }

        // Focus is split over two half-bars. With NormalizedFocus 0.75 the first bar is full and
        // the second is 0.75 * 2 - 1 = 0.5. With 0.3 the first is 0.6 and the second is empty.
        if (unit.Focus >= 50)
        {
            unitFuryBarFills[0].fillAmount = 1;
            unitFuryBarFills[1].fillAmount = (unit.NormalizedFocus * 2) - 1;
        }
        else
        {
                unitFuryBarFills[0].fillAmount = unit.NormalizedFocus * 2;
            unitFuryBarFills[1].fillAmount = 0;
        }


        // Every pooled icon is hidden first, so icons left over from a unit with more effects do
        // not linger.
        for (int i = 0; i < unitStatusEffectIcons.Count; i++)
        {
            unitStatusEffectIcons[i].Hide();
        }

        // Effects map to icons by index. When i reaches the pool size one icon is cloned into the
        // grid, so the pool grows one at a time and index i always exists.
        for (int i = 0; i < unit.statusEffects.Count; i++)
        {
            if (i == unitStatusEffectIcons.Count)
            {
                var newStatus = Instantiate(statusEffectIconPrefab, unitStatusEffectsGrid, false);
                unitStatusEffectIcons.Add(newStatus);
            }

            // Hover callbacks are passed per icon, so every icon routes to the same shared
            // tooltip.
            unitStatusEffectIcons[i].SetStatusEffect(unit.statusEffects[i], OnStatusHovered, OnStatusHoverEnded, false);
        }


    }

    /// <summary>
    /// Mirrors the active-unit redraw for the inspected panel, but it has no falsy-unit guard and
    /// it toggles the icons' GameObjects directly.
    /// </summary>
    private void UpdateInspectedUnitStatus(Unit unit)
    {
        selectedUnitHealthBarFill.fillAmount = unit.NormalizedHealth;

        selectedUnitNameText.SetKey(unit.nameIdentifier);
        selectedUnitPortrait.sprite = unit.Portrait;

        selectedUnitHealthValue.text = string.Format("{0}/{1}", unit.Health, unit.MaxHealth);
        selectedUnitManaValue.text = string.Format("{0}/{1}", unit.Mana, unit.MaxMana);
        selectedUnitFuryValue.text = string.Format("{0}/{1}", unit.Focus, 100);

        selectedUnitMightValue.text = unit.DeltaMight.ToString();
        selectedUnitFinesseValue.text = unit.DeltaFinesse.ToString();
        selectedUnitArmorValue.text = unit.DeltaArmor.ToString();

        selectedUnitHealthBarFill.fillAmount = unit.NormalizedHealth;
        selectedUnitManaBarFill.fillAmount = unit.NormalizedMana;

        selectedUnitHealthBackground.color = DCColors.healthBarGreen;
        selectedUnitFuryBarFills[0].color = DCColors.focusBarOrange;
        selectedUnitFuryBarFills[1].color = DCColors.focusBarOrange;

        for (int i = 0; i < 2; i++)
        {
            selectedUnitActionPoints[i].sprite = (i < unit.ActionPoints) ? ResourcesLibrary.Instance.actionPointSprite : ResourcesLibrary.Instance.blankActionPointSprite;
        }

        if (unit.Focus >= 50)
        {
            selectedUnitFuryBarFills[0].fillAmount = 1;
            selectedUnitFuryBarFills[1].fillAmount = (unit.NormalizedFocus * 2) - 1;
        }
        else
        {
            selectedUnitFuryBarFills[0].fillAmount = unit.NormalizedFocus * 2;
            selectedUnitFuryBarFills[1].fillAmount = 0;
        }

        // Deactivating every icon first hides the ones beyond the current unit's effect count.
        for (int i = 0; i < selectedStatusEffectIcons.Count; i++)
        {
            selectedStatusEffectIcons[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < unit.statusEffects.Count; i++)
        {
            if (i == selectedStatusEffectIcons.Count)
            {
                var newStatus = Instantiate(statusEffectIconPrefab, selectedUnitStatusEffectsGrid, false);
                selectedStatusEffectIcons.Add(newStatus);
            }

            selectedStatusEffectIcons[i].SetStatusEffect(unit.statusEffects[i], OnStatusHovered, OnStatusHoverEnded, false);
            // Only icons bound to one of this unit's effects are turned back on.
            selectedStatusEffectIcons[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Shows the tooltip for the hovered effect on the BattleScreen singleton.
    /// </summary>
    private void OnStatusHovered(StatusEffect statusEffect)
    {
        BattleScreen.Instance.tooltip.ShowStatusEffectTooltip(statusEffect);
    }
    private void OnStatusHoverEnded()
    {
        BattleScreen.Instance.tooltip.HideQuickTooltip();
    }
}
