/*
 * Drives the battle screen's tooltip panel, which has three groups: a descriptive tooltip for
 * skills, items and guard; an action preview with per-row effect, miss chance and resistance
 * values; and a short quick tip. Messenger events and button hover listeners call the Show
 * methods. Each Show method goes through AddViewMode, which fires the animator parameter and
 * decides which groups stay active, and then writes localized text into that group's fields. Hide
 * resets the groups' text and drops the selected object, while HideIfShould and HideQuickTooltip
 * leave the panel open while a skill or item is still selected. Two controller triggers cycle
 * through the status effects of the active unit and of the inspected unit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleTooltip : MonoBehaviour
{
    private enum TooltipInfo
    {
        None,
        Info,
        StatusEffect,
        Skill,
        Item
    }

    private enum TooltipMode
    {
        Tooltip,
        ActionPreview,
        QuickTip
    }

    /// <summary>
    /// Markers placed over the status icon currently picked by a trigger. Whether a marker is
    /// active tells its trigger whether the cycle must restart.
    /// </summary>
    [SerializeField] GameObject leftEffectHighlight;
    [SerializeField] GameObject rightEffectHighlight;
    [SerializeField] GameObject descriptiveGroup;
    [SerializeField] GameObject actionPreviewGroup;
    [SerializeField] GameObject quickTipGroup;

    [Header("Tooltip")]
    [SerializeField] TextLocalizer descriptiveTitleLocalizer;
    [SerializeField] TextLocalizer descriptiveDescriptionLocalizer;
    [SerializeField] TextLocalizer descriptiveSubTitleLocalizer;
    [SerializeField] TMPro.TextMeshProUGUI descriptiveSubTitleValue;
    [SerializeField] GameObject[] descriptiveTagGroups;
    [SerializeField] TextLocalizer[] descriptiveTagEffectLocalizers;
    [SerializeField] TMPro.TextMeshProUGUI[] descriptiveTagEffectValues;

    [Header("Action Preview")]
    [SerializeField] TextLocalizer actionPreviewInstigatorLocalizer;
    [SerializeField] TextLocalizer actionPreviewReceiverLocalizer;
    [SerializeField] TextLocalizer[] actionPreviewEffectLabelLocalizers;
    [SerializeField] TextLocalizer[] actionPreviewResistanceLabelLocalizers;
    [SerializeField] TMPro.TextMeshProUGUI[] actionPreviewGlanceValues;
    [SerializeField] TMPro.TextMeshProUGUI[] actionPreviewEffectValues;
    [SerializeField] TMPro.TextMeshProUGUI[] actionPreviewResistanceValues;

    [Header("Quick Tip")]
    [SerializeField] TextLocalizer quickTipTitleLocalizer;
    [SerializeField] TextLocalizer quickTipDescriptionLocalizer;
    [SerializeField] TextLocalizer quickTipSubTitleLocalizer;
    [SerializeField] TMPro.TextMeshProUGUI quickTipSubTitleValue;

    [Header("Action Tooltip")]
    [SerializeField] UISelectEventListener optionsPointerListener;
    [SerializeField] UISelectEventListener speedTogglePointerListener;
    [SerializeField] UISelectEventListener guardPointerListener;
    [SerializeField] UISelectEventListener movePointerListener;
    [SerializeField] UISelectEventListener itemsPointerListener;
    [SerializeField] UISelectEventListener endTurnPointerListener;

    /// <summary>
    /// Skill or consumable last picked through ShowSkillTooltip or ShowItemTooltip. While it is
    /// non-null, HideIfShould keeps the panel open. ShowTooltip and Hide reset it to null.
    /// </summary>
    object selectedObject;
    private Unit activeUnit;
    private Unit inspectedUnit;

    private Animator anim;
    /// <summary>
    /// Cached parameter hash. AddViewMode fires it as a trigger and Hide sets it false as a bool.
    /// </summary>
    private int hash_TooltipVisibile = Animator.StringToHash("TooltipVisible");
    public BattleActionsListener battleActions;
    BattleScreenUnits battleScreenUnits;
    /// <summary>
    /// Position in the status effect list of whichever unit the last trigger press used. Both
    /// triggers share it, so each resets it to -1 when its own highlight is not already active.
    /// </summary>
    int statusEffectIndex;

    const string k_TeamSkillNameKey = "SKILL/NAME/TEAMATTACK";
    const string k_TeamSkillDescKey = "SKILL/DESC/TEAMATTACK";

    /// <summary>
    /// Starts with every group emptied and the preview, quick tip and highlights switched off. The
    /// control messages and the six button hover listeners are wired here, before Start.
    /// </summary>
    private void Awake()
    {
        anim = GetComponentInParent<Animator>();
        ClearDescriptiveGroup();
        ClearActionPreviewGroup();
        ClearQuickTipGroup();
        quickTipGroup.SetActive(false);
        actionPreviewGroup.SetActive(false);
        leftEffectHighlight.SetActive(false);
        rightEffectHighlight.SetActive(false);

        // Trigger input is only listened to while the player has control. These two handlers add
        // and remove it.
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerControlEnabled, EnableStatusEffectsInput);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerControlDisabled, DisableStatusEffectsInput);

        optionsPointerListener.SelectEnter += ShowQuickTooltipForOptions;
        speedTogglePointerListener.SelectEnter += ShowQuickTooltipForSpeedToggle;
        guardPointerListener.SelectEnter += ShowQuickTooltipForGuard;
        movePointerListener.SelectEnter += ShowQuickTooltipForMove;
        itemsPointerListener.SelectEnter += ShowQuickTooltipForItems;
        endTurnPointerListener.SelectEnter += ShowQuickTooltipForEndTurn;

        // Every button shares the same exit handler. Leaving any of them drops the quick tip, and
        // also the whole panel if nothing is selected.
        optionsPointerListener.SelectExit += HideQuickTooltip;
        speedTogglePointerListener.SelectExit += HideQuickTooltip;
        guardPointerListener.SelectExit += HideQuickTooltip;
        movePointerListener.SelectExit += HideQuickTooltip;
        itemsPointerListener.SelectExit += HideQuickTooltip;
        endTurnPointerListener.SelectExit += HideQuickTooltip;
    }

    /// <summary>
    /// Start runs after the Awake calls of the loaded scene, so the BattleScreen lookup and these
    /// subscriptions happen once other components have initialized.
    /// </summary>
    private void Start()
    {
        battleScreenUnits = BattleScreen.Instance.screenUnits;

        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.ShowPauseMenu, Hide);
        AbstractMessenger<BattleMessages>.AddHandler<Unit>(BattleMessages.ActiveUnitChanged, SetActiveUnit);
        AbstractMessenger<BattleMessages>.AddHandler<Unit>(BattleMessages.InspectedUnitChanged, SetInspectedUnit);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerSelectedGuard, ShowTooltipForGuard);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerSelectedMovement, ShowTooltipForMove);
        AbstractMessenger<BattleMessages>.AddHandler<Consumable>(BattleMessages.PlayerSelectedItem, ShowItemTooltip);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerTurnEnded, Hide);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerStartedAction, Hide);
    }

    /// <summary>
    /// Removes every messenger handler added in Awake and Start, so the static messenger holds no
    /// reference to a destroyed component.
    /// </summary>
    void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.ShowPauseMenu, Hide);
        AbstractMessenger<BattleMessages>.RemoveHandler<Unit>(BattleMessages.ActiveUnitChanged, SetActiveUnit);
        AbstractMessenger<BattleMessages>.RemoveHandler<Unit>(BattleMessages.InspectedUnitChanged, SetInspectedUnit);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerSelectedGuard, ShowTooltipForGuard);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerSelectedMovement, ShowTooltipForMove);
        AbstractMessenger<BattleMessages>.RemoveHandler<Consumable>(BattleMessages.PlayerSelectedItem, ShowItemTooltip);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerTurnEnded, Hide);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerStartedAction, Hide);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerControlEnabled, EnableStatusEffectsInput);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerControlDisabled, DisableStatusEffectsInput);
    }

    /// <summary>
    /// Sets the animator flag false and empties the groups' text, but leaves the groups' active
    /// states alone, so the next AddViewMode decides what shows. It also hides the AP cost preview
    /// started by the skill and item tooltips.
    /// </summary>
    public void Hide()
    {
        selectedObject = null;
        anim.SetBool(hash_TooltipVisibile, false);
        leftEffectHighlight.SetActive(false);
        rightEffectHighlight.SetActive(false);
        BattleScreen.Instance.screenActions.HideAPConsumption();
        ClearDescriptiveGroup();
        ClearActionPreviewGroup();
        ClearQuickTipGroup();
    }

    /// <summary>
    /// Called on hover exits. A chosen skill or item keeps its tooltip up until Hide is called
    /// directly.
    /// </summary>
    public void HideIfShould()
    {
        if (selectedObject != null) return;
        Hide();
    }

    /// <summary>
    /// Cycles through the active unit's status effects. With three effects, the first press
    /// (highlight off) resets the index to -1 and shows effect 0. Later presses show 1, then 2,
    /// then wrap to 0. A missing unit or an empty list does nothing, so the modulo never divides by
    /// zero.
    /// </summary>
    void LeftTriggerPerformed()
    {
        if (activeUnit && activeUnit.statusEffects.Count > 0)
        {
            if (!leftEffectHighlight.activeSelf)
                statusEffectIndex = -1;

            leftEffectHighlight.SetActive(true);
            rightEffectHighlight.SetActive(false);
            statusEffectIndex = (statusEffectIndex + 1) % activeUnit.statusEffects.Count;

            // The highlight moves only when the screen returns a transform for that index. The
            // tooltip is shown either way.
            var statusTransform = battleScreenUnits.GetActiveUnitStatusTransform(statusEffectIndex);
            if (statusTransform) leftEffectHighlight.transform.position = statusTransform.transform.position;
            ShowStatusEffectTooltip(activeUnit.statusEffects[statusEffectIndex]);
        }
    }

    /// <summary>
    /// Same cycle for the inspected unit. Because the index is shared, pressing this after the left
    /// trigger finds its own highlight off and starts again from effect 0.
    /// </summary>
    void RightTriggerPerformed()
    {
        if (inspectedUnit && inspectedUnit.statusEffects.Count > 0)
        {
            if (!rightEffectHighlight.activeSelf)
                statusEffectIndex = -1;

            leftEffectHighlight.SetActive(false);
            rightEffectHighlight.SetActive(true);
            statusEffectIndex = (statusEffectIndex + 1) % inspectedUnit.statusEffects.Count;

            var statusTransform = battleScreenUnits.GetInspectedUnitStatusTransform(statusEffectIndex);
            if (statusTransform) rightEffectHighlight.transform.position = statusTransform.transform.position;
            ShowStatusEffectTooltip(inspectedUnit.statusEffects[statusEffectIndex]);
        }
    }

    void SetActiveUnit(Unit unit)
    {
        activeUnit = unit;
    }

    /// <summary>
    /// Obstacles get an immediate quick tip with their name and description. Other units only
    /// update the field the right trigger reads.
    /// </summary>
    void SetInspectedUnit(Unit unit)
    {
        inspectedUnit = unit;

        if (inspectedUnit is Obstacle)
        {
            ShowQuickTooltip(inspectedUnit.LocalizedName, inspectedUnit.LocalizedDescription);
        }
    }

    /// <summary>
    /// Removing before adding keeps exactly one subscription even if control is enabled twice in a
    /// row. Without it, a second += would make each trigger press advance the index twice.
    /// </summary>
    void EnableStatusEffectsInput()
    {
        if (battleActions == null) return;
        battleActions.OnShowActiveUnitStatus -= LeftTriggerPerformed;
        battleActions.OnShowSelectedUnitStatus -= RightTriggerPerformed;
        battleActions.OnShowActiveUnitStatus += LeftTriggerPerformed;
        battleActions.OnShowSelectedUnitStatus += RightTriggerPerformed;
    }

    void DisableStatusEffectsInput()
    {
        if (battleActions == null) return;
        battleActions.OnShowActiveUnitStatus -= LeftTriggerPerformed;
        battleActions.OnShowSelectedUnitStatus -= RightTriggerPerformed;
    }

    #region External accessible functions

    /// <summary>
    /// Takes unlocalized keys, which the localizers resolve. Clears selectedObject so that hover
    /// exits can hide this tooltip.
    /// </summary>
    public void ShowTooltip(string titleKey, string descriptionKey)
    {
        selectedObject = null;
        AddViewMode(TooltipMode.Tooltip);
        descriptiveTitleLocalizer.SetKey(titleKey);
        descriptiveDescriptionLocalizer.SetKey(descriptionKey);
    }

    /// <summary>
    /// Marks the item as selected and previews a cost of one action point. Only bombs fill the tag
    /// rows here.
    /// </summary>
    public void ShowItemTooltip(Consumable item)
    {
        selectedObject = item;
        AddViewMode(TooltipMode.Tooltip);
        descriptiveTitleLocalizer.SetText(item.LocalizedName);
        descriptiveDescriptionLocalizer.SetText(item.LocalizedDescription);

        if (item is Bomb)
        {
            TagsBuilder.BuildBombTags(item as Bomb, descriptiveTagGroups, descriptiveTagEffectLocalizers, descriptiveTagEffectValues);
        }

        BattleScreen.Instance.screenActions.ShowAPConsumption(1);
    }

    /// <summary>
    /// Leaves selectedObject unchanged, unlike the skill and item versions.
    /// </summary>
    public void ShowObstacleTooltip(Obstacle obstacle)
    {
        AddViewMode(TooltipMode.Tooltip);
        descriptiveTitleLocalizer.SetKey(obstacle.nameIdentifier);
        descriptiveDescriptionLocalizer.SetKey(obstacle.descriptionIdentifier);
    }

    /// <summary>
    /// Fills the descriptive group for a skill as seen by the active unit taken from
    /// SharedBattleData. It sets a cost subtitle coloured by resource, the title, a description
    /// built for that unit, the tag rows and an AP cost preview.
    /// </summary>
    public void ShowSkillTooltip(Skill skill)
    {
        selectedObject = skill;
        var unit = SharedBattleData.ActiveUnit;

        AddViewMode(TooltipMode.Tooltip);

        // Mana, health and focus costs show the numeric cost in that resource's colour.
        // Action-point skills blank the subtitle, while the AP preview below still shows their
        // cost. AllMana shows the localized word for "all" instead of a number.
        switch (skill.resourceType)
        {
            case ResourceType.Mana:
                descriptiveSubTitleLocalizer.SetKey(DCString.ManaCostKey);
                descriptiveSubTitleValue.text = skill.cost.ToString();
                descriptiveSubTitleValue.color = DCColors.manaColor;
                break;
            case ResourceType.Health:
                descriptiveSubTitleLocalizer.SetKey(DCString.HealthCostKey);
                descriptiveSubTitleValue.text = skill.cost.ToString();
                descriptiveSubTitleValue.color = DCColors.healthColor;
                break;
            case ResourceType.Focus:
                descriptiveSubTitleLocalizer.SetKey(DCString.FocusCostKey);
                descriptiveSubTitleValue.text = skill.cost.ToString();
                descriptiveSubTitleValue.color = DCColors.focusColor;
                break;
            case ResourceType.ActionPoints:
                descriptiveSubTitleLocalizer.TextComponent.text = string.Empty;
                descriptiveSubTitleValue.text = string.Empty;
                break;
            case ResourceType.AllMana:
                descriptiveSubTitleLocalizer.SetKey(DCString.ManaCostKey);
                descriptiveSubTitleValue.text = DCString.AllKey.Localized();
                break;
        }

        // When lesserSkill is set, the title comes from the greater-skill template with [NAME]
        // replaced by this skill's localized name.
        if (skill.lesserSkill)
            descriptiveTitleLocalizer.SetText(DCString.GreaterSkillKey.Localized().Replace("[NAME]", skill.LocalizedName));
        else
            descriptiveTitleLocalizer.SetText(skill.LocalizedName);

        descriptiveDescriptionLocalizer.SetText(skill.GetDescription(unit));
        TagsBuilder.BuildSkillTags(skill, unit, descriptiveTagGroups, descriptiveTagEffectLocalizers, descriptiveTagEffectValues);
        // Focus skills preview spending all of the unit's remaining action points, and other
        // skills preview their apCost. For example, a focus skill used with 2 AP left shows 2
        // whatever its apCost is.
        BattleScreen.Instance.screenActions.ShowAPConsumption(skill.isFocus ? unit.ActionPoints : skill.apCost);
    }

    /// <summary>
    /// Team attacks show no tags, so every tag row is switched off.
    /// </summary>
    public void ShowTeamSkillTooltip()
    {
        AddViewMode(TooltipMode.Tooltip);
        descriptiveTitleLocalizer.SetKey(k_TeamSkillNameKey);
        descriptiveDescriptionLocalizer.SetKey(k_TeamSkillDescKey);

        for (var i = 0; i < descriptiveTagGroups.Length; i++)
        {
            descriptiveTagGroups[i].SetActive(false);
        }
    }

    #endregion // External accesible functions

    #region ActionPreview

    public void SetActionPreviewNameKeys(string instigatorKey, string receiverKey)
    {
        actionPreviewInstigatorLocalizer.SetKey(instigatorKey);
        actionPreviewReceiverLocalizer.SetKey(receiverKey);
    }

    /// <summary>
    /// Each preview starts from the placeholder rows set by ClearActionPreviewGroup, so rows the
    /// builder does not fill keep their dashes in burntTextColor.
    /// </summary>
    public void ShowSkillPreview(Unit instigator, Unit receiver, Skill skill)
    {
        ClearActionPreviewGroup();
        AddViewMode(TooltipMode.ActionPreview);
        SetActionPreviewNameKeys(instigator.nameIdentifier, receiver.nameIdentifier);
        TagsBuilder.BuildSkillPreview(skill, instigator, receiver,
            actionPreviewEffectLabelLocalizers, actionPreviewEffectValues,
            actionPreviewResistanceLabelLocalizers, actionPreviewResistanceValues, actionPreviewGlanceValues);
    }

    /// <summary>
    /// The instigator label shows the team attack name instead of one unit's name, because a list
    /// of units acts.
    /// </summary>
    public void ShowTeamSkillPreview(List<Unit> units, Unit receiver, TeamSkill teamSkill)
    {
        ClearActionPreviewGroup();
        AddViewMode(TooltipMode.ActionPreview);
        SetActionPreviewNameKeys(k_TeamSkillNameKey, receiver.nameIdentifier);

        teamSkill.BuildTags(units, receiver, actionPreviewEffectLabelLocalizers, actionPreviewEffectValues, actionPreviewResistanceLabelLocalizers, actionPreviewResistanceValues, actionPreviewGlanceValues);
    }

    /// <summary>
    /// Only the receiver is passed on to the consumable. The instigator is used just for the name
    /// label.
    /// </summary>
    public void ShowItemPreview(Unit instigator, Unit receiver, Consumable consumable)
    {
        ClearActionPreviewGroup();
        AddViewMode(TooltipMode.ActionPreview);
        SetActionPreviewNameKeys(instigator.nameIdentifier, receiver.nameIdentifier);
        consumable.FillPreviewTooltip(this, receiver);
    }

    /// <summary>
    /// rowIndex indexes all five preview arrays, which must be at least that long. missChance is
    /// written as a percentage, so 15 gives "15%". The resistance label is replaced only when a key
    /// is given; otherwise it keeps its current text, which after ClearActionPreviewGroup is
    /// "------". The resistance value is always written, so passing null blanks it.
    /// </summary>
    public void SetActionRow(int rowIndex, string effectLabelKey, string effectValueText = null, int missChance = 0, string resistanceLabelKey = null, string resistanceValueText = null)
    {
        AddViewMode(TooltipMode.ActionPreview);
        actionPreviewEffectLabelLocalizers[rowIndex].SetKey(effectLabelKey);
        actionPreviewEffectValues[rowIndex].text = effectValueText;

        actionPreviewGlanceValues[rowIndex].text = $"{missChance}%";

        if (!string.IsNullOrEmpty(resistanceLabelKey))
        {
            actionPreviewResistanceLabelLocalizers[rowIndex].SetText(!string.IsNullOrEmpty(resistanceLabelKey) ? LocalizationManager.GetString(resistanceLabelKey) : "------");
        }
        actionPreviewResistanceValues[rowIndex].text = resistanceValueText;
    }

    #endregion // ActionPreview

    #region QuickTip

    /// <summary>
    /// The strings are localized here because the quick-tip fields take finished text, not keys.
    /// </summary>
    public void ShowAwarenessTooltip()
    {
        ShowQuickTooltip("UI/AWARENESSWARNINGNAME".Localized(), "UI/AWARENESSWARNINGDESC".Localized());
    }

    /// <summary>
    /// Takes already localized strings. With no subtitle, both subtitle fields are blanked and
    /// duration is ignored. With a subtitle, duration is printed as a number, so the default 0
    /// shows as "0".
    /// </summary>
    public void ShowQuickTooltip(string localizedText, string localizedDescription, string localizedSubTitle = null, int duration = 0)
    {
        AddViewMode(TooltipMode.QuickTip);
        quickTipTitleLocalizer.SetText(localizedText);
        quickTipDescriptionLocalizer.SetText(localizedDescription);

        if (string.IsNullOrEmpty(localizedSubTitle))
        {
            quickTipSubTitleLocalizer.SetText(string.Empty);
            quickTipSubTitleValue.text = string.Empty;
            return;
        }
        quickTipSubTitleLocalizer.SetText(localizedSubTitle);
        quickTipSubTitleValue.text = duration.ToString();
    }

    /// <summary>
    /// AddViewMode(Tooltip) activates the descriptive group and drops the other two, then
    /// ShowQuickTooltip reopens the quick tip with the effect's name and description. The subtitle
    /// is then overwritten. A non-permanent effect with duration 3 shows the duration key and "3"
    /// in white, while permanent or zero-duration effects show nothing.
    /// </summary>
    public void ShowStatusEffectTooltip(StatusEffect statusEffect)
    {
        AddViewMode(TooltipMode.Tooltip);
        ShowQuickTooltip(LocalizationManager.GetStatusEffectName(statusEffect.type), LocalizationManager.GetStatusEffectDescription(statusEffect.type));

        if (!statusEffect.permanent && statusEffect.duration > 0)
        {
            quickTipSubTitleLocalizer.SetKey(DCString.DurationKey);
            quickTipSubTitleValue.text = statusEffect.duration.ToString();
            quickTipSubTitleValue.color = Color.white;
        }
        else
        {
            quickTipSubTitleLocalizer.ClearText();
            quickTipSubTitleValue.text = string.Empty;
        }
    }

    /// <summary>
    /// Runs on every button hover exit. The quick tip group and highlights go off at once, and the
    /// rest of the panel hides only if no skill or item is selected.
    /// </summary>
    public void HideQuickTooltip()
    {
        leftEffectHighlight.SetActive(false);
        rightEffectHighlight.SetActive(false);
        quickTipGroup.SetActive(false);
        HideIfShould();
    }

    /// <summary>
    /// Reached through the PlayerSelectedMovement message and shows the same text as the hover
    /// version. [MOVEMENT] in the template is replaced with the active unit's DeltaMovement wrapped
    /// in a white colour tag.
    /// </summary>
    public void ShowTooltipForMove()
    {
        string finalMessage = DCString.MoveDescriptionString;
        finalMessage = finalMessage.Replace("[MOVEMENT]", DCString.Colorize(SharedBattleData.ActiveUnit.DeltaMovement, DCColors.whiteTag));
        ShowQuickTooltip(DCString.MoveString, finalMessage);
    }

    private void ShowQuickTooltipForMove()
    {
        string finalMessage = DCString.MoveDescriptionString;
        finalMessage = finalMessage.Replace("[MOVEMENT]", DCString.Colorize(SharedBattleData.ActiveUnit.DeltaMovement, DCColors.whiteTag));
        ShowQuickTooltip(DCString.MoveString, finalMessage);
    }

    /// <summary>
    /// Exactly 2 remaining action points choose the greater guard text, and any other count, such
    /// as 1 or 3, chooses the normal guard. It uses the full tooltip with keys, and activeUnit must
    /// already be set by an ActiveUnitChanged message.
    /// </summary>
    private void ShowTooltipForGuard()
    {
        if (activeUnit.ActionPoints == 2)
        {
            ShowTooltip(DCString.GreaterGuardKey, DCString.GreaterGuardDescriptionKey);
        }
        else
        {
            ShowTooltip(DCString.GuardKey, DCString.GuardDescriptionKey);
        }
    }

    private void ShowQuickTooltipForItems()
    {
        ShowQuickTooltip(DCString.ItemsKey.Localized(), DCString.ItemsDescriptionString);
    }

    /// <summary>
    /// Same 2-AP rule as ShowTooltipForGuard, but shown as a quick tip with the text localized
    /// here.
    /// </summary>
    private void ShowQuickTooltipForGuard()
    {
        if (activeUnit.ActionPoints == 2)
        {
            ShowQuickTooltip(DCString.GreaterGuardKey.Localized(), DCString.GreaterGuardDescriptionKey.Localized());
        }
        else
        {
            ShowQuickTooltip(DCString.GuardKey.Localized(), DCString.GuardDescriptionKey.Localized());
        }
    }

    private void ShowQuickTooltipForEndTurn()
    {
        ShowQuickTooltip(DCString.EndPhaseString, DCString.EndPhaseDescriptionString);
    }

    private void ShowQuickTooltipForOptions()
    {
        ShowQuickTooltip(DCString.OptionsString, DCString.OptionsDescriptionString);
    }

    private void ShowQuickTooltipForSpeedToggle()
    {
        ShowQuickTooltip(DCString.SpeedToggleString, DCString.SpeedToggleDescriptionString);
    }

    public void ShowQuickTileDescription(EnvironmentAction environmentAction)
    {
        ShowQuickTooltip(environmentAction.LocalizedName, environmentAction.LocalizedDescription);
    }

    public void ShowQuickTooltipForDelayedSkill(DelayedSkill delayedSkill)
    {
        ShowQuickTooltip(delayedSkill.skill.LocalizedName, delayedSkill.skill.GetDescription(delayedSkill.caster));
    }

    /// <summary>
    /// Only effects with a positive duration get the duration subtitle. For example, duration 2
    /// shows the localized duration label and "2".
    /// </summary>
    public void ShowQuickTooltipForTile(TileEffect effect)
    {
        if (effect.duration > 0)
            ShowQuickTooltip(effect.LocalizedName, effect.LocalizedDescription, DCString.DurationKey.Localized(), effect.duration);
        else
            ShowQuickTooltip(effect.LocalizedName, effect.LocalizedDescription);
    }

    #endregion // QuickTip

    #region Private functions

    /// <summary>
    /// Groups are layered by precedence: the descriptive tooltip hides both others, the action
    /// preview hides the quick tip, and the quick tip hides nothing. No mode turns the descriptive
    /// group off, so a quick tip can appear while a descriptive tooltip is already active.
    /// </summary>
    private void AddViewMode(TooltipMode tooltipMode)
    {
        // Fired on every call, including repeated row updates, so the panel becomes visible
        // whichever mode is added.
        anim.SetTriggerInstant(hash_TooltipVisibile);

        switch (tooltipMode)
        {
            case TooltipMode.Tooltip:
                {
                    descriptiveGroup.SetActive(true);
                    RemoveViewMode(TooltipMode.ActionPreview);
                    RemoveViewMode(TooltipMode.QuickTip);
                }
                break;
            case TooltipMode.ActionPreview:
                {
                    actionPreviewGroup.SetActive(true);
                    RemoveViewMode(TooltipMode.QuickTip);
                }
                break;
            case TooltipMode.QuickTip:
                {
                    quickTipGroup.SetActive(true);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// AddViewMode only ever removes ActionPreview and QuickTip. The Tooltip case logs an error and
    /// still turns the group off.
    /// </summary>
    private void RemoveViewMode(TooltipMode tooltipMode)
    {
        switch (tooltipMode)
        {
            case TooltipMode.Tooltip:
                Debug.LogError("Should never be trying to remove the description view mode!");
                descriptiveGroup.SetActive(false);
                break;
            case TooltipMode.ActionPreview:
                actionPreviewGroup.SetActive(false);
                break;
            case TooltipMode.QuickTip:
                quickTipGroup.SetActive(false);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Blanks the title, the subtitle and every tag row, indexing the tag value array in step with
    /// the localizer array. The description text is left as it is.
    /// </summary>
    private void ClearDescriptiveGroup()
    {
        descriptiveTitleLocalizer.ClearText();
        descriptiveSubTitleLocalizer.ClearText();
        descriptiveSubTitleValue.text = string.Empty;
        for (var i = 0; i < descriptiveTagEffectLocalizers.Length; i++)
        {
            descriptiveTagEffectLocalizers[i].SetText(string.Empty);
            descriptiveTagEffectValues[i].text = string.Empty;
        }
    }

    /// <summary>
    /// Resets each row to dash placeholders in burntTextColor. The loop length comes from the
    /// effect label array, so the other four arrays must be at least as long.
    /// </summary>
    private void ClearActionPreviewGroup()
    {
        for (var i = 0; i < actionPreviewEffectLabelLocalizers.Length; i++)
        {
            actionPreviewEffectLabelLocalizers[i].SetText("------");
            actionPreviewEffectValues[i].text = string.Empty;
            actionPreviewGlanceValues[i].text = "--";
            actionPreviewResistanceLabelLocalizers[i].SetText("------");
            actionPreviewResistanceValues[i].text = string.Empty;
            actionPreviewEffectLabelLocalizers[i].TextComponent.color = DCColors.burntTextColor;
            actionPreviewResistanceLabelLocalizers[i].TextComponent.color = DCColors.burntTextColor;
            actionPreviewGlanceValues[i].color = DCColors.burntTextColor;
            actionPreviewResistanceValues[i].color = DCColors.burntTextColor;
            actionPreviewEffectValues[i].color = DCColors.burntTextColor;
        }
    }

    /// <summary>
    /// The quick tip description is not cleared here; every ShowQuickTooltip call sets it.
    /// </summary>
    private void ClearQuickTipGroup()
    {
        quickTipTitleLocalizer.ClearText();
        quickTipSubTitleLocalizer.ClearText();
        quickTipSubTitleValue.text = string.Empty;
    }

    #endregion // Private functions
}
