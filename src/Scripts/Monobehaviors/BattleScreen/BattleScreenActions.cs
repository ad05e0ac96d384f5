/*
 * Drives the battle action bar: attack, focus, three skill slots, guard, move, items and end turn.
 * Awake wires the button clicks and messenger handlers. Start fetches the singletons and points
 * the BattleActionsListener shortcut callbacks at the same handlers. SetUnit follows the current
 * player unit and rebuilds the skill buttons whenever that unit's status changes. A selection is
 * refused unless canClick is set or the player controller is choosing a guard; it then ends
 * controller navigation, moves the highlight onto the chosen button and broadcasts a message.
 * selectedButton remembers the last chosen button so controller focus can return to it, and
 * isTeamSkill switches the attack button to a team skill.
 */
using System.Collections.Generic;
using InControl;
using UnityEngine;
using UnityEngine.UI;

public class BattleScreenActions : MonoBehaviour
{
    private BattleScreen battleScreen;
    private BattleTooltip battleTooltip;
    private PlayerController playerController;

    /// <summary>
    /// canClick gates every selection; navigatingBar is true while a controller has focus inside
    /// the bar; isTeamSkill marks the attack button as showing the team skill.
    /// </summary>
    [SerializeField] private bool canClick = false;
    [SerializeField] private bool navigatingBar = false;
    [SerializeField] private bool isTeamSkill = false;

    [SerializeField] private Sprite teamSkillIcon;

    [SerializeField] private GameObject actionBarOutline;
    [SerializeField] private GameObject teamSkillParticle;
    [SerializeField] private GameObject teamSkillToggleObject;

    [SerializeField] private Button itemsButton;
    [SerializeField] private Button guardButton;
    [SerializeField] private Button moveButton;
    [SerializeField] private Button endTurnButton;

    public Button EndTurnButtonComponent => endTurnButton;
    [SerializeField] private AudioClip clickClip;

    [SerializeField] private SkillActionButton attackButton;
    [SerializeField] private SkillActionButton focusButton;

    [SerializeField] private Unit activeUnit;

    /// <summary>
    /// Button that gets controller focus when the bar is reopened. Deselection and loss of control
    /// clear it, so any path that doesn't set it again falls back to the attack button.
    /// </summary>
    [SerializeField] private GameObject selectedButton;
    [SerializeField] private GameObject skipBattleButtons;
    [SerializeField] private GameObject selectedHighlightObject;

    [SerializeField] private CanvasGroup actionsBarCanvasGroup;
        
    [SerializeField] private InputManager inputManager;
    [SerializeField] private BattleManager battleManager;
    [SerializeField] private ResourcesLibrary resourcesLibrary;
    [SerializeField] private LookDirectionArrows lookDirectionArrows;

    [SerializeField] private Image[] moveAPIcons;
    [SerializeField] private Image[] focusAPIcons;
    [SerializeField] private Image[] guardAPIcons;
    [SerializeField] private Image[] consumptionAPIcons;

    [SerializeField] private List<Selectable> buttons;
    public bool NavigatingBar
    {
        get => navigatingBar;
        set => navigatingBar = value;
    }

    [SerializeField] private List<SkillActionButton> skillButtons;
        
    private BattleActionsListener battleActions;
        
    private void Awake()
    {
        moveButton.onClick.AddListener(MoveButton);
        guardButton.onClick.AddListener(GuardButton);
        itemsButton.onClick.AddListener(ItemsButton);
        endTurnButton.onClick.AddListener(EndTurnButton);
        
        // Skip buttons start hidden and are hidden again each time control is enabled or disabled.
        skipBattleButtons.SetActive(false);
        
        buttons.PrepareNavigation(Navigation.Mode.Horizontal, true);
            
        AbstractMessenger<SystemMessages>.AddHandler<InputDeviceType>(SystemMessages.InputDeviceTypeChanged, OnInputDeviceChanged);
            
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerControlEnabled, EnableControl);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleEnded, DisableControl);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerControlDisabled, DisableControl);
        // Three handlers share PlayerControlDisabled: clicks are blocked, AP preview icons are
        // cleared and the selection highlight is hidden.
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerControlDisabled, HideAPConsumption);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerControlDisabled, HideActionHighlight);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerCancelledAction, OnPlayerCancelledAction);

        AbstractMessenger<BattleMessages>.AddHandler<Unit>(BattleMessages.PlayerUnitChanged, SetUnit);
        AbstractMessenger<BattleMessages>.AddHandler<Consumable>(BattleMessages.PlayerSelectedItem, OnItemSelected);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerTurnEnded, DeselectActionsBar);
        
        // The bar starts with no outline, highlight or AP preview until a controller selects it or
        // an action is chosen.
        actionBarOutline.SetActive(false);

        HideActionHighlight();
        HideAPConsumption();
    }

    private void Start()
    {
        battleScreen = BattleScreen.Instance;
            
        battleTooltip = BattleScreen.Instance.tooltip;
        battleManager = BattleManager.Instance;
        inputManager = InputManager.Instance;
        playerController = PlayerController.Instance;
        resourcesLibrary = ResourcesLibrary.Instance;

        lookDirectionArrows = LookDirectionArrows.Instance;

        battleActions = battleScreen.BattleActions;

        // Plain assignment, so each callback replaces whatever the listener held before;
        // battleActions is only available once battleScreen has been fetched above.
        battleActions.OnSelectAttack = SelectAttackClick;
        battleActions.OnSelectSkill0 = SelectSkill0Click;
        battleActions.OnSelectSkill1 = SelectSkill1Click;
        battleActions.OnSelectSkill2 = SelectSkill2Click;
        battleActions.OnSelectFocus = SelectFocusClick;

        battleActions.OnSelectGuard = GuardButton;
        battleActions.OnSelectMovement = MoveButton;
        battleActions.OnSelectItems = ItemsButton;
        battleActions.OnSelectEndTurn = EndTurnButton;
    }
        
    private void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler<InputDeviceType>(SystemMessages.InputDeviceTypeChanged, OnInputDeviceChanged);
            
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleEnded, DisableControl);
            
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerControlEnabled, EnableControl);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerControlDisabled, DisableControl);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerControlDisabled, HideAPConsumption);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerControlDisabled, HideActionHighlight);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerCancelledAction, OnPlayerCancelledAction);

        AbstractMessenger<BattleMessages>.RemoveHandler<Unit>(BattleMessages.PlayerUnitChanged, SetUnit);
        AbstractMessenger<BattleMessages>.RemoveHandler<Consumable>(BattleMessages.PlayerSelectedItem, OnItemSelected);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerTurnEnded, DeselectActionsBar);
    }

    private void OnInputDeviceChanged(InputDeviceType device)
    {
        switch (device)
        {
            // Switching to the mouse ends controller navigation and sets every button's navigation
            // to None. Controller types restore Explicit navigation, and any other device type
            // leaves navigation unchanged.
            case InputDeviceType.Mouse:
                if (navigatingBar)
                    DeselectActionsBar();

                buttons.ForEach(bt =>
                {
                    var nav = bt.navigation;
                    nav.mode = Navigation.Mode.None;
                    bt.navigation = nav;
                });
                break;
            case InputDeviceType.Xbox:
            case InputDeviceType.Playstation:
            case InputDeviceType.Joycon:
                buttons.ForEach(bt =>
                {
                    var nav = bt.navigation;
                    nav.mode = Navigation.Mode.Explicit;
                    bt.navigation = nav;
                });
                break;
        }
    }
    
    private void EnableControl()
    {
        canClick = true;
        skipBattleButtons.SetActive(false);
        // canClick and blocksRaycasts together open the bar to clicks and shortcuts;
        // DisableControl closes both and forgets the remembered button.
        actionsBarCanvasGroup.blocksRaycasts = true;
    }

    private void DisableControl()
    {
        canClick = false;
        selectedButton = null;
        skipBattleButtons.SetActive(false);
        actionsBarCanvasGroup.blocksRaycasts = false;
    }
        
    private void SetUnit(Unit newUnit)
    {
        // Unsubscribes the previous unit so its status changes stop refreshing the bar. A null
        // newUnit unsubscribes the old unit but leaves activeUnit pointing at it.
        if (activeUnit && activeUnit != newUnit)
        {
            activeUnit.OnUnitStatusChanged -= UpdateSkillBar;
        }
            
        if (newUnit && newUnit != activeUnit)
        {
            activeUnit = newUnit;
            activeUnit.OnUnitStatusChanged += UpdateSkillBar;
                
            UpdateSkillBar(activeUnit);

            // A new unit makes the remembered button meaningless, so controller navigation is
            // closed.
            if (NavigatingBar)
            {
                DeselectActionsBar();
            }
        }
    }
    public void ActionsBarToggle()
    {
        // Ignored during the setup phase, while the items window is open, or while the look
        // direction arrows are shown.
        if(battleManager.IsSetupPhase || battleScreen.itemsWindow.isOpen || lookDirectionArrows.gameObject.activeSelf)
            return;
                
        if(!NavigatingBar)
            SelectActionsBar();
        else
            DeselectActionsBar();
    }
        
    public void SelectActionsBar()
    {
        // Mouse users never enter bar navigation; the outline and focus only apply to controllers.
        if(inputManager.deviceType == InputDeviceType.Mouse)
            return;

        navigatingBar = true;
        actionBarOutline.SetActive(true);
        selectedHighlightObject.SetActive(false);
        // Returns focus to the last chosen button, or to the attack button when none is
        // remembered.
        GameManager.EventSystem.SetSelectedGameObject(selectedButton ? selectedButton : attackButton.gameObject);
            
        AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.ActionsBarSelected);
    }

    public void DeselectActionsBar()
    {
        // Returns early so ActionsBarDeselected is broadcast only when navigation actually ends.
        if (!navigatingBar)
            return;
        
        navigatingBar = false;
        selectedButton = null;
        actionBarOutline.SetActive(false);
        selectedHighlightObject.SetActive(false);
        GameManager.EventSystem.SetSelectedGameObject(null);
            
        AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.ActionsBarDeselected);
    }

    private void OnItemSelected(Consumable item)
    {
        // Choosing an item hides the outline but leaves navigatingBar unchanged.
        actionBarOutline.SetActive(false);
    }
        
    private void OnPlayerCancelledAction()
    {
        selectedHighlightObject.SetActive(false);
    }
        
    private void HideActionHighlight()
    {
        selectedHighlightObject.SetActive(false);
    }

    public void UpdateSkillBar(Unit unit)
    {
        // With a full focus gauge the button shows the focus skill, otherwise its lesser skill.
        if(unit.focusSkill)
            focusButton.SetSkill(unit, unit.FocusIsFull ? unit.focusSkill : unit.focusSkill.lesserSkill,
                SkillButtonEnter, SkillButtonClick, SkillButtonExit);
        else
            focusButton.Disable();
            
        for (int i = 0; i < 3; i++)
        {
            // Slots beyond the unit's skill list, or holding null, are disabled; skillButtons
            // needs at least three entries.
            if (unit.skills.Count <= i || unit.skills[i] == null )
            {
                skillButtons[i].Disable();
                continue;
            }

            var skill = unit.skills[i];

            // A two-AP skill with one AP left falls back to its lesser skill when it has one. With
            // apCost 2 and ActionPoints 1 the lesser skill is shown; with no lesser skill the full
            // skill is shown.
            if (skill.apCost == 2 && unit.ActionPoints == 1 &&
                skill.lesserSkill)
            {
                skill = skill.lesserSkill;
            }
            
            skillButtons[i].SetSkill(unit, skill,
                SkillButtonEnter, SkillButtonClick, SkillButtonExit);
        }

        if (resourcesLibrary)
        {
            // Each pass also assigns focusAPIcons[1], so it keeps the last pass's value and is
            // full only with two or more action points. guardAPIcons[0] is full with one or more
            // points, guardAPIcons[1] with two or more.
            for (var i = 0; i < 2; i++)
            {
                guardAPIcons[i].sprite = focusAPIcons[1].sprite = (i < unit.ActionPoints) ? resourcesLibrary.actionPointSprite : resourcesLibrary.blankActionPointSprite;
            }

            // Reset to blank here; SetSprintingAPCost fills it in while sprinting.
            moveAPIcons[1].sprite = resourcesLibrary.blankActionPointSprite;
        }

        var attackSkill = unit.attackSkill;

        // The full attack shows only at exactly two action points. Any other count uses the lesser
        // attack when one exists, so one AP shows the lesser attack.
        if (unit.ActionPoints != 2 && attackSkill.lesserSkill)
        {
            attackSkill = attackSkill.lesserSkill;
        }
            
        attackButton.SetSkill(unit, attackSkill, SkillButtonEnter, SkillButtonClick, SkillButtonExit);

        // Guard and items need an action to be available and move needs movement to be available;
        // all three also need CanMoveOrAttack.
        guardButton.interactable = itemsButton.interactable = unit.CanMoveOrAttack && unit.CanPerformAction;
        moveButton.interactable = unit.CanMoveOrAttack && unit.CanPerformMovement;
    }
        
    
    public void EnableTeamSkillToggle()
    {
        teamSkillToggleObject.SetActive(true);
    }

    public void DisableTeamSkillToggle()
    {
        teamSkillToggleObject.SetActive(false);
    }

    public void ShowTeamSkillIcon()
    {
        isTeamSkill = true;
        // The particle only plays when the unit can still act.
        teamSkillParticle.SetActive(activeUnit.CanPerformAction);
        attackButton.SkillIcon.sprite = teamSkillIcon;
    }
        
    public void HideTeamSkillIcon()
    {
        isTeamSkill = false;
        teamSkillParticle.SetActive(false);
        // Restores the attack skill's own icon, so activeUnit must already be set.
        attackButton.SkillIcon.sprite = activeUnit.attackSkill.BattleIcon;
    }
        
    public void ToggleTeamAttack()
    {
        // Same guards as ActionsBarToggle, plus the team toggle must be visible.
        if(battleManager.IsSetupPhase || battleScreen.itemsWindow.isOpen || lookDirectionArrows.gameObject.activeSelf || !teamSkillToggleObject.activeSelf)
            return;
            
        AudioManager.PlayClip(clickClip, true, 1f);
        
        // Leaving team mode selects the normal attack again. isTeamSkill is already false when
        // SkillButtonClick runs, so it broadcasts PlayerSelectedSkill with the attack skill.
        if (isTeamSkill)
        {
            HideTeamSkillIcon();
            SkillButtonClick(attackButton);
        }
        else
        {
            playerController.SelectTeamSkill();
            ShowTeamSkillIcon();
        }
    }

    public void ShowAPConsumption(int amount)
    {
        activeUnit?.snapshot.SetAPCost(amount);

        // Lights the first amount consumption icons among the unit's current points. With two
        // points and amount 1, icon 0 is lit and icon 1 cleared. consumptionAPIcons needs at least
        // as many entries as the unit has points.
        for (var i = 0; i < activeUnit.ActionPoints; i++)
        {
            consumptionAPIcons[i].enabled = (amount > i);
        }
    }
        
    public void HideAPConsumption()
    {
        activeUnit?.snapshot.ResetAPConsumption();
            
        // Clears every consumption icon, whatever the unit's current points.
        for (int i = 0; i < consumptionAPIcons.Length; i++)
        {
            consumptionAPIcons[i].enabled = false;
        }
    }

    public void HighlightMoveButton()
    {
        selectedHighlightObject.SetActive(true);
        selectedHighlightObject.transform.position = moveButton.transform.position;
    }

    public void SetSprintingAPCost(bool sprinting)
    {
        if(resourcesLibrary)
            moveAPIcons[1].sprite =
                (sprinting) ? resourcesLibrary.actionPointSprite : resourcesLibrary.blankActionPointSprite;
    }

    private void SkillButtonEnter(SkillActionButton skillActionButton)
    {
        var skill = skillActionButton.Skill;
        if (!skill)
            return;
            
        // Hovering marks the skill and its lesser skill as seen.
        skill.seen = true;
        if (skill.lesserSkill)
        {
            skill.lesserSkill.seen = true;
        }

        // In team mode a team-attack skill shows the team skill tooltip instead of its own.
        if (skill.causesTeamAttack && isTeamSkill)
            battleTooltip.ShowTeamSkillTooltip();
        else
            battleTooltip.ShowSkillTooltip(skill);
    }

    private void SkillButtonClick(SkillActionButton skillActionButton)
    {
        var skill = skillActionButton.Skill;
        // The skill, its usability and the unit's state are checked before canClick.
        if (!skill || !skill.CanBeUsed(activeUnit) || !activeUnit.CanMoveOrAttack)
            return;
            
        if(!canClick)
            return;

        // Order matters here. DeselectActionsBar clears selectedButton and hides the highlight, so
        // both are set again after it.
        DeselectActionsBar();
            
        // In team mode a team-attack skill goes straight to the player controller and no
        // PlayerSelectedSkill message is sent.
        if(skill.causesTeamAttack && isTeamSkill)
            playerController.SelectTeamSkill();
        else
            AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.PlayerSelectedSkill, skill);
            
        selectedHighlightObject.SetActive(true);
        selectedHighlightObject.transform.position = skillActionButton.transform.position;
        selectedButton = skillActionButton.gameObject;
    }
        
    private void SkillButtonExit(SkillActionButton skillActionButton)
    {
        if (!skillActionButton.Skill)
            return;
                
        battleTooltip.Hide();
    }

    private void SelectAttackClick()
    {
        // Shortcuts work while control is enabled or while the player controller is choosing a
        // guard. OnPointerClick(null) then follows the same click path as the mouse.
        if (!canClick && !playerController.IsSelectingGuard)
            return;
            
        if( attackButton.interactable)
        {
            // With team attack available, pressing attack while the attack is already selected, or
            // while a team skill is being chosen, toggles team mode instead of selecting the
            // attack again.
            if (teamSkillToggleObject.activeSelf)
            {
                if (playerController.SelectedSkill == attackButton.Skill || playerController.IsSelectingTeamSkill)
                    ToggleTeamAttack();
                else
                    attackButton.OnPointerClick(null);
            }
            else
                attackButton.OnPointerClick(null);
        }
    }
        
    private void SelectSkill0Click()
    {
        if (!canClick && !playerController.IsSelectingGuard)
            return;
            
        if(skillButtons[0].interactable)
            skillButtons[0].OnPointerClick(null);
    }
        
    private void SelectSkill1Click()
    {
        if (!canClick && !playerController.IsSelectingGuard)
            return;
            
        if(skillButtons[1].interactable)
            skillButtons[1].OnPointerClick(null);
    }
    private void SelectSkill2Click()
    {
        if (!canClick && !playerController.IsSelectingGuard)
            return;
        
        if(skillButtons[2].interactable)
            skillButtons[2].OnPointerClick(null);
    }
        
    private void SelectFocusClick()
    {
        if (!canClick && !playerController.IsSelectingGuard)
            return;
            
        if(focusButton.interactable)
            focusButton.OnPointerClick(null);
    }

    private void GuardButton()
    {
        if (!canClick && !playerController.IsSelectingGuard)
            return;
        
        if (!guardButton.interactable)
            return;

        DeselectActionsBar();
        
        selectedHighlightObject.SetActive(true);
        // Remembered so controller focus returns to the guard button when the bar is reopened.
        selectedButton = guardButton.gameObject;
        selectedHighlightObject.transform.position = guardButton.transform.position;
            
        AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.PlayerSelectedGuard);
    }

    private void MoveButton()
    {
        if (!canClick && !playerController.IsSelectingGuard)
            return;
        
        if (!moveButton.interactable)
            return;

        // Move does not set selectedButton, so reopening the bar afterwards focuses the attack
        // button.
        DeselectActionsBar();
            
        selectedHighlightObject.SetActive(true);
        selectedHighlightObject.transform.position = moveButton.transform.position;
            
        AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.PlayerSelectedMovement);
    }

    private void ItemsButton()
    {
        if (!canClick && !playerController.IsSelectingGuard)
            return;
        
        if (!itemsButton.interactable)
            return;

        DeselectActionsBar();

        // Set after DeselectActionsBar, which would otherwise clear it.
        selectedButton = itemsButton.gameObject;
        selectedHighlightObject.SetActive(true);
        selectedHighlightObject.transform.position = itemsButton.transform.position;
            
        AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.OpenItemsWindow);
    }

    private void EndTurnButton()
    {
        if (!canClick && !playerController.IsSelectingGuard)
            return;
        
        if (!endTurnButton.interactable)
            return;

        DeselectActionsBar();
        // End turn leaves no button highlighted and no button remembered.
        selectedHighlightObject.SetActive(false);

        AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.PlayerSelectedEndTurn);
    }

}
