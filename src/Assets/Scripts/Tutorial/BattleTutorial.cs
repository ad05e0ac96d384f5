/*
 * Runs the scripted battle tutorial as a list of step lambdas that PrepareTutorial stores in the
 * inherited steps array. SceneLoadPrep must run first: it caches the scene singletons and sets up
 * the party. StartTutorial then registers tile-click and messenger handlers, stocks the inventory,
 * picks three fixed grid tiles and calls Continue. After that, the "next" popups, one-shot
 * callbacks and battle messages (turn start, action completed, turn ended) call Continue to move
 * on, and the tutorialStep field decides which tile clicks and started actions count. UnhookEvents
 * undoes the buttons and handlers, either when the scene changes, when a game loads, or from
 * ContinueAfterTutorial at the final step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleTutorial : TutorialBase
{
    /// <summary>
    /// Set in AwakeInitialization, so it holds the most recently awakened instance.
    /// </summary>
    public static BattleTutorial Instance;

    public Camera battleCamera;
    public BoonTile manaTilePrefab;
    public CanvasGroup actionBarCanvasGroup;
    public GameObject manaTileSpawnVFX;
    public Button startBattleButton;

    [Header("Anchors")]
    public Transform centerAnchor;
    public Transform actionPointsAnchor;
    public Transform attackButtonAnchor;
    public Transform skillButtonAnchor;
    public Transform startBattleAnchor;
    public Transform consumablesAnchor;
    public Transform endTurnButtonAnchor;

    [Header("Bounds")]
    public RectTransform actionPointsBounds;
    public RectTransform actionsBarBounds;

    [Header("Buttons")]
    public SkillActionButton attackButton;
    public SkillActionButton skillButton0;
    public SkillActionButton skillButton1;
    public SkillActionButton skillButton2;
    public Button consumablesButton;
    public Button closeConsumablesButton;
    public Button guardButton;
    public Button moveButton;
    public Button endTurnButton;

    public CanvasGroup unitActionsGroup;

    /// <summary>
    /// Current interactive phase. OnTileClickedCallback, PlayerStartedAction and
    /// OnActionCompletedCallback switch on it, and None has no case in those switches, so clicks
    /// and started actions are ignored between phases.
    /// </summary>
    private TutorialStep tutorialStep = TutorialStep.None;

    /// <summary>
    /// ScaleTile adds deltaTime times this to its timer and feeds it to PingPong with length 1. At
    /// 5, a tile grows from scale 1 to 1.2 in 0.2 s and shrinks back in another 0.2 s, a 0.4 s
    /// pulse.
    /// </summary>
    private float tileScaleSpeed = 5f;
    private Vector3 tileMaxScale = new Vector3(1.2f, 1.2f, 1.2f);

    private Unit activeUnit;
    /// <summary>
    /// The change event fires before the field is stored, so a listener that reads ActiveUnit
    /// inside the callback still sees the previous unit. Setting the same unit again does not fire
    /// it.
    /// </summary>
    public Unit ActiveUnit
    {
        get { return activeUnit; }
        set
        {
            if (activeUnit != value)
            {
                OnActiveUnitChanged?.Invoke(value);
            }
            activeUnit = value;
        }
    }

    private Unit inspectedUnit;
    /// <summary>
    /// Same ordering as ActiveUnit: OnInspectedUnitChanged gets the new value while the field still
    /// holds the old one. OnTileClickedCallback sets this to null during the move phase.
    /// </summary>
    public Unit InspectedUnit
    {
        get { return inspectedUnit; }
        set
        {
            if (inspectedUnit != value)
            {
                OnInspectedUnitChanged?.Invoke(value);
            }
            inspectedUnit = value;
        }
    }

    /// <summary>
    /// Filled by PrepareUnits from the first three party slots. UnhookEvents touches aurora, so
    /// PrepareUnits must have run before the tutorial can be unhooked.
    /// </summary>
    private Unit aurora;
    private Unit brigandine;
    private Unit fren;
    /// <summary>
    /// Element i of each list is equipped into skill slot i of the matching unit, so list order is
    /// slot order.
    /// </summary>
    [SerializeField] private List<Skill> auroraSkills = new List<Skill>();
    [SerializeField] private List<Skill> brigandineSkills = new List<Skill>();
    [SerializeField] private List<Skill> frenSkills = new List<Skill>();

    /// <summary>
    /// Looked up in StartTutorial from fixed grid coordinates. They are the only tiles the setup,
    /// move and skill phases accept.
    /// </summary>
    private Tile auroraSetupTile;
    private Tile auroraMoveTile;
    private Tile skillTile;

    public System.Action<Unit> OnActiveUnitChanged;
    public System.Action<Unit> OnInspectedUnitChanged;

    public Dialogue dialogue;

    public GameObject optionsButton;

    /// <summary>
    /// Keys handed to manager.ShowMessage as title and body. The step lambdas pair one title key
    /// with one or more message keys.
    /// </summary>
    private string keyTitleBattleTutorial = "TUTORIAL/TITLE/BATTLETUTORIAL";
    private string keyTitleSetupPhase = "TUTORIAL/TITLE/SETUPPHASE";
    private string keyTitleTurns = "TUTORIAL/TITLE/TURNS";
    private string keyTitleFacingDirection = "TUTORIAL/TITLE/FACINGDIRECTION";
    private string keyTitleActionPoints = "TUTORIAL/TITLE/ACTIONPOINTS";
    private string keyTitleMovement = "TUTORIAL/TITLE/MOVEMENT";
    private string keyTitleSkills = "TUTORIAL/TITLE/SKILLS";
    private string keyTitleEndTurn = "TUTORIAL/TITLE/ENDTURN";
    private string keyMessageBattleTutorial_0 = "TUTORIAL/MESSAGE/BATTLETUTORIAL/0";
    private string keyMessageBattleTutorial_1 = "TUTORIAL/MESSAGE/BATTLETUTORIAL/1";
    private string keyMessageSetupPhase_0 = "TUTORIAL/MESSAGE/SETUPPHASE/0";
    private string keyMessageSetupPhase_1 = "TUTORIAL/MESSAGE/SETUPPHASE/1";
    private string keyMessageSetupPhase_2 = "TUTORIAL/MESSAGE/SETUPPHASE/2";
    private string keyMessageBattlePhase_0 = "TUTORIAL/MESSAGE/BATTLEPHASE/0";
    private string keyMessageBattlePhase_1 = "TUTORIAL/MESSAGE/BATTLEPHASE/1";
    private string keyMessageTurns_0 = "TUTORIAL/MESSAGE/TURNS/0";
    private string keyMessageActionPoints_0 = "TUTORIAL/MESSAGE/ACTIONPOINTS/0";
    private string keyMessageActionPoints_1 = "TUTORIAL/MESSAGE/ACTIONPOINTS/1";
    private string keyMessageMovement_0 = "TUTORIAL/MESSAGE/MOVEMENT/0";
    private string keyMessageMovement_1 = "TUTORIAL/MESSAGE/MOVEMENT/1";
    private string keyFacingDirection_0 = "TUTORIAL/MESSAGE/FACINGDIRECTION/0";
    private string keyMessageSkills_1 = "TUTORIAL/MESSAGE/BATTLESKILLS/1";
    private string keyMessageSkills_2 = "TUTORIAL/MESSAGE/BATTLESKILLS/2";
    private string keyMessageSkills_3 = "TUTORIAL/MESSAGE/BATTLESKILLS/3";
    private string keyMessageEndTurn = "TUTORIAL/MESSAGE/ENDTURN";
    private string keyMessageTryToWin = "TUTORIAL/MESSAGE/TRYTOWIN";
    private string keyMessageGoodLuck = "TUTORIAL/MESSAGE/GOODLUCK";

    /// <summary>
    /// Phases that gate player input. The step lambdas and callbacks assign them, and the input
    /// callbacks read them.
    /// </summary>
    private enum TutorialStep
    {
        None = 0,
        Setup = 1,
        Move = 2,
        Attack = 3,
        Facing = 4,
        GetShard = 5,
        UseSkill = 6,
    }

    /// <summary>
    /// Calls the base first, then publishes this instance through the static Instance field.
    /// </summary>
    protected override void AwakeInitialization()
    {
        base.AwakeInitialization();
        Instance = this;
    }

    [SerializeField] private Item potionItem;
    [SerializeField] private Item etherItem;
    [SerializeField] private Item fireBombItem;
    [SerializeField] private Inventory inventory;

    private BattleIntro battleIntro;
    private PartyManager partyManager;
    private BattleManager battleManager;
    private PlayerController playerController;
    private BattleActionsListener battleActions;
    private CameraController mainCamera;

    /// <summary>
    /// Must be called before StartTutorial, which uses battleActions, playerController and
    /// mainCamera. battleActions is read off PlayerController.Instance, so that singleton has to
    /// exist when this runs.
    /// </summary>
    public void SceneLoadPrep()
    {
        battleIntro = BattleIntro.Instance;
        partyManager = PartyManager.Instance;
        battleManager = BattleManager.Instance;
        mainCamera = CameraController.Instance;
        playerController = PlayerController.Instance;
        battleActions = playerController.BattleActions;

        PrepareUnits();
    }

    protected override void PrepareTutorial()
    {
        // Each lambda is one tutorial beat. Beats either show a message or open a phase that a
        // callback (tile click, skill selection, action completed, turn start or turn end) later
        // closes by calling Continue.
        steps = new System.Action[]
            {
                () =>
                {
                    // Passes Continue as the fade callback, so the first message beat follows the
                    // overlay fade without player input.
                    manager.FadeOverlay(true, Continue);
                },
                () =>
                {
                    manager.ShowMessage(keyTitleBattleTutorial, keyMessageBattleTutorial_0, TutorialPopUpStyle.Default, true, centerAnchor.position, false);
                },
                () =>
                {
                    manager.ShowMessage(keyTitleBattleTutorial, keyMessageBattleTutorial_1, TutorialPopUpStyle.Default, true, centerAnchor.position, false);
                },
                () =>
                {
                    manager.ShowMessage(keyTitleSetupPhase, keyMessageSetupPhase_0, TutorialPopUpStyle.Default, true, centerAnchor.position, false);
                },
                () =>
                {
                    manager.ShowMessage(keyTitleSetupPhase, keyMessageSetupPhase_1, TutorialPopUpStyle.Default, true, centerAnchor.position, false);
                },
                () =>
                {
                    // Hides the popup and next button and fades the overlay out, continuing
                    // through the fade callback so the setup animation beat follows.
                    manager.HidePopup();
                    manager.SetNextButtonActive(false);
                    manager.FadeOverlay(false, Continue);
                },
                () =>
                {
                    // No Continue here. The SetupAnimEnded message is hooked to PlayerTurnStart,
                    // which calls Continue and opens the setup phase.
                    battleIntro.PlaySetupAnim();
                },
                () =>
                {
                    // Grid input is enabled now and again one frame later through ExecuteEvent, so
                    // the enabled state is reapplied after the current frame.
                    tutorialStep = TutorialStep.Setup;
                    mainCamera.EnableControl();
                    EnableGridMovementAndConfirm();
                    StartCoroutine(ExecuteEvent(EnableGridMovementAndConfirm));
                    battleIntro.ShowStartBattleButton(false);
                    manager.SetInputBlockerActive(false);

                    // Makes auroraSetupTile the only highlighted move target and starts its pulse.
                    // A click on it in the Setup phase calls Continue, which reaches the next
                    // beat.
                    playerController.moveTiles.Add(auroraSetupTile);
                    auroraSetupTile.SetColor(DCColors.tileBlue);
                    StartCoroutine(ScaleTile(auroraSetupTile));
                },
                () =>
                {
                    // StopAllCoroutines freezes the pulse at whatever scale it had, so the scale
                    // is reset by hand. Setting None makes further tile clicks do nothing until
                    // the move phase.
                    StopAllCoroutines();
                    auroraSetupTile.transform.localScale = Vector3.one;
                    tutorialStep = TutorialStep.None;
                    mainCamera.DisableControl();
    
                    // OnTileClickedCallback calls Continue before battleIntro.EnableBattleStart,
                    // so this beat runs first. Starting the battle fires BattleAnimStart, which
                    // hides this popup. The following PhaseAnimEnded runs PlayerTurnStart, which
                    // continues.
                    battleIntro.ShowStartBattleButton(true);
                    DisableGridMovementAndConfirm();
                    battleActions.ActionSet.uiStartBattle.Enabled = true;
                    manager.SetInputBlockerActive(false);
                    manager.ShowMessage(keyTitleSetupPhase, keyMessageSetupPhase_2, TutorialPopUpStyle.UpArrow, false, startBattleAnchor.position, false);
                },
                () =>
                {
                    mainCamera.DisableControl();
                    manager.ShowMessage(keyTitleTurns, keyMessageBattlePhase_0, TutorialPopUpStyle.Default, true, centerAnchor.position, false);
                },
                () =>
                {
                    manager.ShowMessage(keyTitleTurns, keyMessageBattlePhase_1, TutorialPopUpStyle.Default, true, centerAnchor.position, false);
                },
                () =>
                {
                    manager.ShowMessage(keyTitleTurns, keyMessageTurns_0, TutorialPopUpStyle.Default, true, centerAnchor.position, false);
                },
                () =>
                {
                    // The bounds live in the battle camera's space, so their position is converted
                    // to screen coordinates before the highlight is drawn.
                    manager.HighlightBounds(GetScreenPosition(actionPointsBounds.position), actionPointsBounds.sizeDelta);
                    manager.ShowMessage(keyTitleActionPoints, keyMessageActionPoints_0, TutorialPopUpStyle.DownArrow, true, actionPointsAnchor.position, false);
                },
                () =>
                {
                    manager.ShowMessage(keyTitleActionPoints, keyMessageActionPoints_1, TutorialPopUpStyle.DownArrow, true, actionPointsAnchor.position, false);
                },
                () =>
                {
                    manager.HideHighlight();
                    manager.ShowMessage(keyTitleMovement, keyMessageMovement_0, TutorialPopUpStyle.Default, true, centerAnchor.position, false);
                },
                () =>
                {
                    manager.HideHighlight();
                    manager.ShowMessage(keyTitleMovement, keyMessageMovement_1, TutorialPopUpStyle.Default, true, centerAnchor.position, false);
                },
                () =>
                {
                    // Move phase. Skills are locked so only movement is possible.
                    // PlayerStartedAction ends the phase, and completing the move reaches the next
                    // beat through OnActionCompletedCallback's else branch, because tutorialStep
                    // is None by then.
                    tutorialStep = TutorialStep.Move;
                    manager.HidePopup();
                    manager.SetNextButtonActive(false);
                    manager.SetInputBlockerActive(false);
                    mainCamera.EnableControl();
                    EnableGridMovementAndConfirm();
                    StartCoroutine(ExecuteEvent(EnableGridMovementAndConfirm));

                    skillButton0.interactable = false;
                    skillButton1.interactable = false;
                    skillButton2.interactable = false;

                    playerController.moveTiles.Add(auroraMoveTile);
                    StartCoroutine(ScaleTile(auroraMoveTile));
                    auroraMoveTile.SetColor(DCColors.tileBlue);
                },
                () =>
                {
                    // Clears the sprint highlight, since its tiles stay tinted white-reset only if
                    // their colours are set before the list is emptied.
                    mainCamera.DisableControl();
                    DisableGridMovementAndConfirm();
                    playerController.sprintTiles.SetColors(DCColors.tileWhite);
                    playerController.sprintTiles.Clear();

                    attackButton.interactable = false;
                    endTurnButton.interactable = false;

                    manager.HighlightBounds(GetScreenPosition(actionsBarBounds.transform.position), actionsBarBounds.sizeDelta);
                    manager.ShowMessage(keyTitleSkills, keyMessageSkills_1, TutorialPopUpStyle.DownArrow, true, skillButtonAnchor.position, false);
                },
                () =>
                {
                    attackButton.interactable = false;
                    manager.ShowMessage(keyTitleSkills, keyMessageSkills_2, TutorialPopUpStyle.DownArrow, true, skillButtonAnchor.position, false);
                },
                () =>
                {
                    // Highlights skill slot 0 and leaves only that button usable. The next beat
                    // comes from OnSkillSelected, registered below, rather than from a next
                    // button.
                    manager.HighlightBounds(GetScreenPosition(skillButton0.transform.position), (skillButton0.transform as RectTransform).sizeDelta);
                    manager.ShowMessage(keyTitleSkills, keyMessageSkills_3, TutorialPopUpStyle.DownArrow, false, skillButtonAnchor.position, false);

                    // Also stops any pending ExecuteEvent or pulse coroutine started by the
                    // earlier phases.
                    StopAllCoroutines();
                    attackButton.interactable = false;
                    skillButton0.interactable = true;
                    skillButton1.interactable = false;
                    skillButton2.interactable = false;
                    guardButton.interactable = false;
                    moveButton.interactable = false;
                    consumablesButton.interactable = false;
                    actionBarCanvasGroup.blocksRaycasts = true;
                    endTurnButton.interactable = false;
                    EnableBarNavigation();
                    mainCamera.EnableControl();
                    AbstractMessenger<BattleMessages>.AddHandler<Skill>(BattleMessages.PlayerSelectedSkill, OnSkillSelected);
                    actionBarCanvasGroup.blocksRaycasts = true;
                    manager.SetInputBlockerActive(false);
                },
                () =>
                {
                    // UseSkill phase: skillTile is already the only range tile, set by
                    // OnSkillSelected. Clicking it grants one action point. The completed action
                    // then switches to Facing instead of continuing.
                    tutorialStep = TutorialStep.UseSkill;
                    DisableBarNavigation();
                    EnableGridMovementAndConfirm();
                    StartCoroutine(ExecuteEvent(EnableGridMovementAndConfirm));

                    skillTile.SetColor(DCColors.tileRed);
                    StartCoroutine(ScaleTile(skillTile));

                    attackButton.interactable = false;
                    guardButton.interactable = false;
                    moveButton.interactable = false;
                    consumablesButton.interactable = false;
                    actionBarCanvasGroup.blocksRaycasts = true;
                    endTurnButton.interactable = false;

                    manager.HidePopup();
                    manager.HideHighlight();
                    manager.SetNextButtonActive(false);
                    manager.SetInputBlockerActive(false);

                    mainCamera.WorldLookAt(skillTile.LookPosition);
                },
                () =>
                {
                    // Reached through OnPlayerTurnEnded once the player ends the turn after
                    // choosing a facing. It blocks input and continues one frame later through
                    // DelayedContinue.
                    manager.HidePopup();
                    manager.HideHighlight();

                    mainCamera.DisableControl();
                    manager.SetInputBlockerActive(true);
                    DisableGridMovementAndConfirm();
                    StartCoroutine(DelayedContinue());
                },
                () =>
                {
                    mainCamera.DisableControl();
                    DisableGridMovementAndConfirm();
                    manager.ShowMessage(keyTitleBattleTutorial, keyMessageTryToWin, TutorialPopUpStyle.Default, true, centerAnchor.position, false);
                },

                () =>
                {
                    manager.HighlightBounds(GetScreenPosition(endTurnButton.transform.position), (endTurnButton.transform as RectTransform).sizeDelta);
                    // The popup anchor is moved half a world unit left of the end-turn anchor.
                    manager.ShowMessage(keyTitleEndTurn, keyMessageEndTurn, TutorialPopUpStyle.DownArrow, true, endTurnButtonAnchor.transform.position + Vector3.left * 0.5f, false);
                },
                () =>
                {
                    manager.HideHighlight();
                    manager.ShowMessage(keyTitleBattleTutorial, keyMessageGoodLuck, TutorialPopUpStyle.Default, true, centerAnchor.position, false);
                },
                () =>
                {
                    // Final beat: ends the base tutorial, then unhooks handlers and re-enables
                    // normal battle input.
                    EndTutorial();
                    ContinueAfterTutorial();
                },
            };
    }

    /// <summary>
    /// Waits one frame before calling Continue, so the next beat does not run inside the current
    /// one.
    /// </summary>
    private IEnumerator DelayedContinue()
    {
        yield return null;
        Continue();
    }

    /// <summary>
    /// Repeats DisableControl a frame later. The facing phase calls it right after an immediate
    /// disable, so camera control stays off after that frame.
    /// </summary>
    private IEnumerator DelayedCameraDisable()
    {
        yield return null;
        mainCamera.DisableControl();
    }

    /// <summary>
    /// Base start runs first, then the step is reset. The final Continue starts the first beat, so
    /// every handler, tile and button state below must be ready before it.
    /// </summary>
    public override void StartTutorial()
    {
        base.StartTutorial();
        tutorialStep = TutorialStep.None;
        Grid.Show();
        unitActionsGroup.interactable = false;
        battleActions.OnTutorialStarted();

        // Removed only in UnhookEvents. Because WillChangeScene and WillLoadGame also route to
        // UnhookEvents, leaving the scene mid-tutorial still detaches it.
        playerController.OnTileClicked += OnTileClickedCallback;
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.BattleTutorialStarted);

        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillChangeScene, UnhookEvents);
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillLoadGame, UnhookEvents);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerStartedAction, PlayerStartedAction);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerActionCompleted, OnActionCompletedCallback);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerTurnEnded, OnPlayerTurnEnded);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.SetupStarted, OnSetupPhaseStartedCallback);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleAnimStart, OnBattleAnimStartCallback);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.SetupAnimEnded, PlayerTurnStart);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PhaseAnimEnded, PlayerTurnStart);
        manager.SetFilterCamera(battleCamera);

        mainCamera.DisableControl();

        // The inventory is emptied and stocked with exactly one potion, one ether and one fire
        // bomb, whatever it held before.
        inventory.items.Clear();
        inventory.AddItem(potionItem, 1);
        inventory.AddItem(etherItem, 1);
        inventory.AddItem(fireBombItem, 1);

        // Fixed grid coordinates for the setup target, the move target and the skill target used
        // by the three interactive phases.
        auroraSetupTile = Grid.GetTile(new Vector2(13,7));
        auroraMoveTile  = Grid.GetTile(new Vector2(12,8));
        skillTile       = Grid.GetTile(new Vector2(8, 9));

        attackButton.interactable = false;
        skillButton0.interactable = false;
        skillButton1.interactable = false;
        skillButton2.interactable = false;

        consumablesButton.interactable = false;
        moveButton.interactable = false;
        endTurnButton.interactable = false;

        // PrepareEnemies only changes enemies in story mode. In other modes they keep their stats.
        PrepareEnemies();
        Continue();
    }

    /// <summary>
    /// Needs at least three entries in partyManager.activeUnits. The first three become aurora,
    /// brigandine and fren in that order.
    /// </summary>
    private void PrepareUnits()
    {
        aurora      = partyManager.activeUnits[0];
        brigandine  = partyManager.activeUnits[1];
        fren        = partyManager.activeUnits[2];

        for(int i = 0; i < auroraSkills.Count; i++)
        {
            aurora.EquipSkill(auroraSkills[i], i);
        }

        for (int i = 0; i < brigandineSkills.Count; i++)
        {
            brigandine.EquipSkill(brigandineSkills[i], i);
        }

        for (int i = 0; i < frenSkills.Count; i++)
        {
            fren.EquipSkill(frenSkills[i], i);
        }


        // Every active unit, not just the first three, is levelled one LevelUp at a time until it
        // reaches level 10. Units already at 10 or higher are left alone.
        foreach(var unit in partyManager.activeUnits)
        {
            //Level them up
            while(unit.level < 10)
            {
                unit.LevelUp();
            }
        }

        // Resources start below full. For example, with MaxHealth 50: aurora gets 40, brigandine
        // 35, and fren gets 37.5, which Mathf.RoundToInt rounds to the even value 38.
        aurora.Health      = Mathf.RoundToInt(aurora.MaxHealth * 0.8f);
        aurora.Mana        = Mathf.RoundToInt(aurora.MaxMana * 0.8f);
        brigandine.Health  = Mathf.RoundToInt(brigandine.MaxHealth * 0.7f);
        brigandine.Mana    = Mathf.RoundToInt(brigandine.MaxMana * 0.8f);
        fren.Health        = Mathf.RoundToInt(fren.MaxHealth * 0.75f);
        fren.Mana          = Mathf.RoundToInt(fren.MaxMana * 0.8f);

        // These fixed stats are assigned after levelling, so they replace whatever the level-ups
        // produced.
        aurora.Might = 4;
        aurora.Finesse = 10;
        aurora.Armor = 3;

        brigandine.Might = 9;
        brigandine.Finesse = 3;
        brigandine.Armor = 5;

        fren.Might = 10;
        fren.Finesse = 5;
        fren.Armor = 2;
    }

    /// <summary>
    /// In story mode each enemy's max health is scaled by 1.5 and rounded up, and current health is
    /// set to the new max. For example, 25 becomes 37.5, which rounds to 38, so enemies start at
    /// full health.
    /// </summary>
    private void PrepareEnemies()
    {
        if(GameManager.IsStoryMode)
        {
            battleManager.enemyUnits.ForEach(u =>
            {
                //Increasing Health
                u.Health = u.MaxHealth = Mathf.CeilToInt(u.MaxHealth * 1.5f);

                //Increasing player's odds
                u.Might   += 5;
                u.Finesse += 4;
            });
        }
    }

    /// <summary>
    /// UnhookEvents ends by calling DisableAllActions, so the re-enabling here must come after it
    /// or the player would be left without input.
    /// </summary>
    private void ContinueAfterTutorial()
    {
        UnhookEvents();
        mainCamera.EnableControl();
        battleActions.EnableMainActions();
        battleActions.EnableActionBarActions();
        EnableGridMovementAndConfirm();
        EnableBarNavigation();
    }

    /// <summary>
    /// Shared teardown for normal completion, scene changes and game loads. It stops coroutines,
    /// makes every button usable again, restores aurora's movement and the options button, then
    /// detaches every handler added by StartTutorial and the skill phase.
    /// </summary>
    private void UnhookEvents()
    {
        StopAllCoroutines();

        attackButton.interactable = true;
        skillButton0.interactable = true;
        skillButton1.interactable = true;
        skillButton2.interactable = true;
        consumablesButton.interactable = true;
        closeConsumablesButton.interactable = true;
        endTurnButton.interactable = true;
        moveButton.interactable = true;
        guardButton.interactable = true;
        endTurnButton.interactable = true;


        aurora.CanPerformMovement = true;

        optionsButton.SetActive(true);

        unitActionsGroup.interactable = true;
        battleActions.OnTutorialEnded();
        battleActions.EnableAllActions();
        battleActions.DisableAllActions();
        playerController.OnTileClicked -= OnTileClickedCallback;
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.BattleTutorialEnded);
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillChangeScene, UnhookEvents);
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillLoadGame, UnhookEvents);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleAnimStart, OnBattleAnimStartCallback);
        AbstractMessenger<BattleMessages>.RemoveHandler<Skill>(BattleMessages.PlayerSelectedSkill, OnSkillSelected);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerStartedAction, PlayerStartedAction);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerActionCompleted, OnActionCompletedCallback);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerTurnEnded, OnPlayerTurnEnded);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.SetupStarted, OnSetupPhaseStartedCallback);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleAnimStart, OnBattleAnimStartCallback);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.SetupAnimEnded, PlayerTurnStart);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PhaseAnimEnded, PlayerTurnStart);
	}

    /// <summary>
    /// Only the move phase reacts. The first action the player starts ends the phase, stops the
    /// pulse, resets the target tile's scale and colour, and sets None so later clicks are ignored.
    /// </summary>
    private void PlayerStartedAction()
    {
        switch (tutorialStep)
        {
            case TutorialStep.Move:
            case TutorialStep.GetShard:
                tutorialStep = TutorialStep.None;
                StopAllCoroutines();
                auroraMoveTile.transform.localScale = Vector3.one;
                auroraMoveTile.SetColor(DCColors.tileWhite);
                break;
        }
    }

    /// <summary>
    /// Ending the player turn always advances one beat. In the shown flow this moves from the
    /// facing phase to the post-turn beat.
    /// </summary>
    private void OnPlayerTurnEnded()
    {
        Continue();
    }

    /// <summary>
    /// One-shot: it removes its own handler, so only the first battle start after registration
    /// hides the setup popup and turns off the start-battle input.
    /// </summary>
    private void OnBattleAnimStartCallback()
    {
        manager.HidePopup();
        manager.SetNextButtonActive(false);
        battleActions.ActionSet.uiStartBattle.Enabled = false;
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleAnimStart, OnBattleAnimStartCallback);
    }

    /// <summary>
    /// One-shot: it removes its own handler so a second skill selection does not advance again. It
    /// locks every button and replaces the range highlight with skillTile alone, making it the only
    /// red target before the UseSkill beat runs.
    /// </summary>
    private void OnSkillSelected(Skill skill)
    {
        AbstractMessenger<BattleMessages>.RemoveHandler<Skill>(BattleMessages.PlayerSelectedSkill, OnSkillSelected);

        attackButton.interactable = false;
        skillButton0.interactable = false;
        skillButton1.interactable = false;
        skillButton2.interactable = false;

        consumablesButton.interactable = false;
        moveButton.interactable = false;
        endTurnButton.interactable = false;

        playerController.rangeTiles.SetColors(DCColors.tileWhite);
        playerController.rangeTiles.Clear();
        playerController.rangeTiles.Add(skillTile);
        playerController.rangeTiles.SetColors(DCColors.tileRed);


        Continue();
    }
    /// <summary>
    /// Setup accepts only auroraSetupTile. In the move phases, a click on any other tile re-selects
    /// Move and re-adds the target tile, with AddUnique preventing duplicates, so the player cannot
    /// drift off the scripted move. A click on auroraMoveTile itself is left to the normal move
    /// flow. In the skill phases only skillTile counts.
    /// </summary>
    private void OnTileClickedCallback(Tile tile)
    {
        switch (tutorialStep)
        {
            case TutorialStep.Setup:
                if (tile != auroraSetupTile)
                    break;
                Continue();
                battleIntro.EnableBattleStart();
                break;
            case TutorialStep.Move:
            case TutorialStep.GetShard:
                if (tile == auroraMoveTile)
                    break;
                InspectedUnit = null;
                playerController.SelectedAction = ActionType.Move;
                playerController.moveTiles.AddUnique(auroraMoveTile);
                auroraMoveTile.SetColor(DCColors.tileBlue);
                break;
            case TutorialStep.Attack:
            case TutorialStep.UseSkill:
                if (tile != skillTile)
                    break;
                StopAllCoroutines();
                skillTile.transform.localScale = Vector3.one;
                skillTile.SetColor(DCColors.tileWhite);
                // Gives aurora exactly one action point with movement locked, so the skill on this
                // tile is the only thing left to do this turn.
                aurora.CanPerformAction = true;
                aurora.CanPerformMovement = false;
                aurora.ActionPoints = 1;
                break;
            case TutorialStep.Facing:
                break;
        }
    }
    /// <summary>
    /// Start is turned off when setup begins. It is turned back on only after the setup tile click
    /// in OnTileClickedCallback.
    /// </summary>
    private void OnSetupPhaseStartedCallback()
    {
        battleIntro.DisableBattleStart();
    }

    /// <summary>
    /// Runs after every completed player action and relocks all buttons. After the scripted skill
    /// it opens the Facing phase without calling Continue, waiting instead for the turn to end. Any
    /// other completion, such as the move, advances one beat.
    /// </summary>
    private void OnActionCompletedCallback()
    {
        attackButton.interactable = false;
        skillButton0.interactable = false;
        skillButton1.interactable = false;
        skillButton2.interactable = false;
        guardButton.interactable = false;
        moveButton.interactable = false;
        consumablesButton.interactable = false;
        actionBarCanvasGroup.blocksRaycasts = true;
        endTurnButton.interactable = false;

        if (tutorialStep == TutorialStep.UseSkill)
        {
            tutorialStep = TutorialStep.Facing;

            manager.ShowMessage(keyTitleFacingDirection, keyFacingDirection_0, TutorialPopUpStyle.UpArrow, false, centerAnchor.position - Vector3.up, false);
            // Hides the facing popup when the turn ends. The handler removes itself, and OnDestroy
            // removes it too in case the turn never ended.
            AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.TurnEnded, HidePopUpHandler);

            EnableDirectionSelection();
            mainCamera.WorldLookAt(aurora.UnitCenter);
            mainCamera.DisableControl();
            StartCoroutine(DelayedCameraDisable());
        }
        else
            Continue();
    }

    /// <summary>
    /// One-shot handler for TurnEnded that removes itself after hiding the popup.
    /// </summary>
    private void HidePopUpHandler()
    {
        manager.HidePopup();
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.TurnEnded, HidePopUpHandler);
    }

    /// <summary>
    /// Removes the facing-popup handler before base cleanup, because UnhookEvents does not remove
    /// it.
    /// </summary>
    protected override void OnDestroy()
    {
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.TurnEnded, HidePopUpHandler);
        base.OnDestroy();
    }

    /// <summary>
    /// Called on both SetupAnimEnded and PhaseAnimEnded. Tile colours are reset before the lists
    /// are cleared, otherwise the tiles would keep their highlight after leaving the lists.
    /// </summary>
    private void PlayerTurnStart()
    {
        attackButton.interactable = false;
        guardButton.interactable = false;
        moveButton.interactable = false;
        consumablesButton.interactable = false;
        actionBarCanvasGroup.blocksRaycasts = true;
        endTurnButton.interactable = false;

        playerController.moveTiles.SetColors(DCColors.tileWhite);
        playerController.sprintTiles.SetColors(DCColors.tileWhite);
        playerController.moveTiles.Clear();
        playerController.sprintTiles.Clear();

        mainCamera.DisableControl();

        Continue();
    }

    /// <summary>
    /// Loops forever and ends only through StopAllCoroutines. Callers reset localScale to
    /// Vector3.one afterwards because the loop can stop at any point between 1 and 1.2.
    /// </summary>
    private IEnumerator ScaleTile(Tile tile)
    {
        float t = 0;
        while (true)
        {
            t += Time.deltaTime * tileScaleSpeed;
            tile.transform.localScale = Vector3.Lerp(Vector3.one, tileMaxScale, Mathf.PingPong(t, 1f));
            yield return null;
        }
    }

    /// <summary>
    /// Uses the battle camera, not the main camera controller, because HighlightBounds expects
    /// screen coordinates of UI placed for that camera.
    /// </summary>
    private Vector3 GetScreenPosition(Vector3 battleCamPosition)
    {
        return battleCamera.WorldToScreenPoint(battleCamPosition);
    }

    #region Input enable/Disable
    /// <summary>
    /// Turns on cursor movement in all four directions through both the mouse and grid bindings,
    /// plus confirm. DisableGridMovementAndConfirm turns off the same nine actions.
    /// </summary>
    private void EnableGridMovementAndConfirm()
    {
        battleActions.ActionSet.mouseMove.Left.Enabled = true;
        battleActions.ActionSet.mouseMove.Right.Enabled = true;
        battleActions.ActionSet.mouseMove.Up.Enabled = true;
        battleActions.ActionSet.mouseMove.Down.Enabled = true;

        battleActions.ActionSet.gridLeft.Enabled = true;
        battleActions.ActionSet.gridRight.Enabled = true;
        battleActions.ActionSet.gridUp.Enabled = true;
        battleActions.ActionSet.gridDown.Enabled = true;
        battleActions.ActionSet.confirm.Enabled = true;
    }

    /// <summary>
    /// Defers the action by one frame and skips it when null. Used to reapply input enabling after
    /// the frame in which a phase opens.
    /// </summary>
    private IEnumerator ExecuteEvent(System.Action action)
    {
        yield return null;
        if (action != null)
        {
            action();
        }
    }
    private void EnableBarNavigation()
    {
        battleActions.ActionSet.uiActionBarSelect.Enabled = true;
    }

    private void DisableGridMovementAndConfirm()
    {
        battleActions.ActionSet.mouseMove.Left.Enabled = false;
        battleActions.ActionSet.mouseMove.Right.Enabled = false;
        battleActions.ActionSet.mouseMove.Up.Enabled = false;
        battleActions.ActionSet.mouseMove.Down.Enabled = false;

        battleActions.ActionSet.gridLeft.Enabled  = false;
        battleActions.ActionSet.gridRight.Enabled = false;
        battleActions.ActionSet.gridUp.Enabled    = false;
        battleActions.ActionSet.gridDown.Enabled  = false;
        battleActions.ActionSet.confirm.Enabled   = false;
    }

    private void DisableBarNavigation()
    {
        battleActions.ActionSet.uiActionBarSelect.Enabled = false;
    }

    /// <summary>
    /// Used only by the facing phase, after the skill completes, so the player can pick and confirm
    /// a direction.
    /// </summary>
    private void EnableDirectionSelection()
    {
        battleActions.ActionSet.confirmDirection.Enabled = true;
        battleActions.ActionSet.leftDirection.Enabled = true;
        battleActions.ActionSet.rightDirection.Enabled = true;
        battleActions.ActionSet.upDirection.Enabled = true;
        battleActions.ActionSet.downDirection.Enabled = true;
    }

    private void DisableDirectionSelection()
    {
        battleActions.ActionSet.confirmDirection.Enabled = false;
        battleActions.ActionSet.selectDirection.Left.Enabled = false;
        battleActions.ActionSet.selectDirection.Right.Enabled = false;
        battleActions.ActionSet.selectDirection.Up.Enabled = false;
        battleActions.ActionSet.selectDirection.Down.Enabled = false;
    }
    #endregion
}
