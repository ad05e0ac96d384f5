/*
 * Turns player input during a grid battle into unit commands. Input events from the
 * BattleActionsListener and broadcast battle and system messages drive one controlled unit, one
 * cursor tile and one selected action. Hovering runs TileEnter to preview the action, leaving runs
 * TileExit to undo that preview, and confirming runs TileClick, which starts a coroutine on the
 * unit and calls ConfirmAction to lock input. When the coroutine reports back, ActionCompleted
 * spends action points and broadcasts PlayerActionCompleted. ContinueAfterAction then asks for
 * facings, resumes a unit that can still act, or ends the turn. Tile lists are shared by all these
 * paths and are recolored white before being cleared.
 */
using InControl;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Singleton MonoBehaviour. Awake writes itself into Instance, so the most recently awakened
/// controller is the one other scripts reach.
/// </summary>
public class PlayerController : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake.
    /// </summary>
    public static PlayerController Instance;

    [HideInInspector]
    public string mirrorMoveDirectionKey = "MirrorMoveDirection";

    /// <summary>
    /// Backing field for CanControl; every write except the property's own goes through CanControl
    /// so that enabling the listener and the broadcasts stay in step with this flag.
    /// </summary>
    private bool canControl;
    /// <summary>
    /// Set only by SelectTeamSkill and cleared by the other selection methods; ActionCompleted
    /// reads it to decide whether every unit in teamUnits pays a point or only the controlled unit
    /// pays the skill's cost.
    /// </summary>
    private bool isTeamSkill;
    /// <summary>
    /// While true, clicks in TileClick cannot switch control to another player unit; they inspect
    /// it instead.
    /// </summary>
    private bool isInTutorial;
    /// <summary>
    /// Becomes true only in ShowTeamSkillArrows when an adjacent enemy can be hit by more than one
    /// unit, and is reset each time a unit is taken over during the battle phase; SelectItem and
    /// SelectGuard use it to decide whether the team-skill icon stays visible.
    /// </summary>
    private bool canTeamSkill;
    /// <summary>
    /// Copied from the selected skill in SelectSkill; when true, the first valid click in TileClick
    /// only records firstSelectionTile and the skill is cast on the second click.
    /// </summary>
    private bool isDoubleSelection;
    /// <summary>
    /// When true, OnTileMove rotates each directional step by -90 degrees before walking the grid.
    /// </summary>
    public bool mirrorMoveDirection;

    /// <summary>
    /// Scratch ray and hit reused by RaycastForTile on every mouse move.
    /// </summary>
    private Ray ray;
    private RaycastHit raycastHit;

    [SerializeField]
    private AudioClip tileHoverAudio;
    [SerializeField]
    private AudioClip tileHoverActionAudio;
    [SerializeField]
    private AudioClip tileClickAudio;
    [SerializeField]
    private AudioClip tileClickSetupAudio;

    /// <summary>
    /// Tile the last confirmed skill or item was aimed at.
    /// </summary>
    private Tile targetTile;
    /// <summary>
    /// Cursor tile. Null means there is no cursor; OnConfirm then does nothing and OnTileMove
    /// restarts from the controlled unit's tile.
    /// </summary>
    private Tile hoveredTile;
    /// <summary>
    /// Tile of the first click on a move target; a second click on the same tile commits the move,
    /// a click elsewhere moves the candidate.
    /// </summary>
    private Tile moveCandidateTile;
    /// <summary>
    /// First tile chosen for a double-selection skill; it stays marked until the second click casts
    /// or the selection is cleared.
    /// </summary>
    private Tile firstSelectionTile;

    [SerializeField]
    private ParticleSystem.MinMaxGradient moveGradient = null;
    [SerializeField]
    private ParticleSystem.MinMaxGradient sprintGradient = null;
    [SerializeField]
    private GameObject moveCandidateHighlight;
    [SerializeField]
    private GameObject firstSelectionHighlight;
    [SerializeField]
    private GameObject secondSelectionHighlight;
    [SerializeField]
    private ParticleSystem moveCandidateParticleSys;

    /// <summary>
    /// Unit pinned by a click; while set, hovering other units does not change the inspected unit
    /// (see TryToInspectUnit).
    /// </summary>
    private Unit selectedUnit;
    /// <summary>
    /// Unit whose details are shown; write it through InspectedUnit so SharedBattleData sees the
    /// same value.
    /// </summary>
    private Unit inspectedUnit;
    /// <summary>
    /// Player unit that receives commands; most handlers dereference it without a null check, so
    /// they rely on a unit having been set first.
    /// </summary>
    private Unit controlledUnit;
    /// <summary>
    /// Path built in TileEnter for the hovered move tile; the committing click in TileClick reuses
    /// it, so the move follows the path of the last hover.
    /// </summary>
    private GridPath movePath;

    /// <summary>
    /// Tiles reachable for one point when the unit has two; during setup it holds the spawn tiles
    /// assigned in BattleChanged instead.
    /// </summary>
    public List<Tile> moveTiles = new List<Tile>(16);
    /// <summary>
    /// Tiles a selected skill, item or team skill can be aimed at.
    /// </summary>
    public List<Tile> rangeTiles = new List<Tile>(16);
    /// <summary>
    /// Tiles whose move uses up all remaining points; ActionCompleted sets points to 0 when the
    /// unit stops on one of them.
    /// </summary>
    public List<Tile> sprintTiles = new List<Tile>(16);

    /// <summary>
    /// Units taking part in a team skill; each carries a previewed point cost on its snapshot,
    /// which has to be reset with ResetAPConsumption before the list is used again.
    /// </summary>
    private List<Unit> teamUnits = new List<Unit>(4);
    /// <summary>
    /// Units that have spent all points but still choose a facing; ContinueAfterAction works
    /// through it from the end.
    /// </summary>
    private List<Unit> facingUnits = new List<Unit>(4);
    /// <summary>
    /// Area a skill or item would affect. For selection skills it follows the cursor; for automatic
    /// skills it is fixed when the skill is selected. It is passed as-is to UseSkill and UseItem.
    /// </summary>
    private List<Tile> effectTiles = new List<Tile>(16);
    /// <summary>
    /// Every tile the controlled unit can reach, used as the search area for
    /// Pathfinder.GetMovePath.
    /// </summary>
    private List<Tile> allMoveTiles = new List<Tile>(16);
    /// <summary>
    /// Tiles painted while an enemy is inspected: red for its moves, yellow for the awareness ring
    /// of an inactive enemy.
    /// </summary>
    private List<Tile> enemyMoveTiles = new List<Tile>(16);
    private List<Tile> enemyAwarenessTiles = new List<Tile>(16);
    /// <summary>
    /// Four sub-lists, one per direction, for linear and cone skills; hovering a tile in any of
    /// them selects that whole sub-list as the effect area.
    /// </summary>
    private List<List<Tile>> directionalTiles = new List<List<Tile>>(4) {
        new List<Tile>(),
        new List<Tile>(),
        new List<Tile>(),
        new List<Tile>()
    };

    private Camera gameCamera;
    private Inventory inventory;
    private PartyManager partyManager;
    private BattleScreen battleScreen;
    private BattleManager battleManager;
    private GridHighlighter highlighter;
    private CameraController cameraController;
    private FocusAnimations focusAnimations;

    /// <summary>
    /// Raised at the end of every TileClick, including clicks that were rejected and did nothing.
    /// </summary>
    public Action<Tile> OnTileClicked;

    /// <summary>
    /// Set by the GridChanged message and cleared on game load; OnTileMove needs it to walk
    /// coordinates.
    /// </summary>
    private Grid grid;

    public Skill SelectedSkill {
        get { return selectedSkill; }
    }
    private Skill selectedSkill;
    private Consumable selectedItem;
    private ActionType selectedAction;

    [SerializeField]
    private BattleActionsListener battleActions;
    [SerializeField]
    private TeamSkill teamSkill;
    [SerializeField]
    private LookDirectionArrows lookDirectionArrows;

    public BattleActionsListener BattleActions {
        get { return battleActions; }
    }
    /// <summary>
    /// False during Facing even though Facing shows the same direction arrows as Guard.
    /// </summary>
    public bool IsSelectingGuard {
        get { return selectedAction == ActionType.Guard; }
    }
    /// <summary>
    /// Reference comparison, so it is true only while the serialized teamSkill asset itself is the
    /// selected skill.
    /// </summary>
    public bool IsSelectingTeamSkill {
        get { return selectedSkill == teamSkill; }
    }

    /// <summary>
    /// The setter mirrors the value into SharedBattleData; code that writes the inspectedUnit field
    /// directly, as OnWillLoadGame does, leaves the shared copy untouched.
    /// </summary>
    private Unit InspectedUnit {
        get { return inspectedUnit; }
        set {
            inspectedUnit = value;
            SharedBattleData.InspectedUnit = value;
        }
    }

    #region Properties

    public ActionType SelectedAction {
        get { return selectedAction; }
        set { selectedAction = value; }
    }
    #region Can Control
    /// <summary>
    /// Acts only on a change of value: turning on enables the listener, broadcasts
    /// PlayerControlEnabled and puts the cursor on the controlled unit if there is none; turning
    /// off disables the listener, broadcasts PlayerControlDisabled and drops the cursor. Setting
    /// the same value again only rewrites the field.
    /// </summary>
    public bool CanControl {
        get { return canControl; }
        set {
            if (!canControl && value) {
                //  enable player input
                battleActions.EnableComponent();
                AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.PlayerControlEnabled);
                if (hoveredTile == null && controlledUnit) {
                    hoveredTile = controlledUnit.CurrentTile;
                }
            } else if (canControl && !value) {
                //  disable player input
                battleActions.DisableComponent();
                AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.PlayerControlDisabled);
                hoveredTile = null;
            }
            canControl = value;
        }
    }
    #endregion
    #endregion

    #region MonoBehaviour Methods

    /// <summary>
    /// Hooks the input events and the GridChanged handler here rather than in Start, so a grid
    /// broadcast that arrives between Awake and Start is still received. The serialized
    /// battleActions is overwritten by GetComponent, so the listener must sit on this GameObject.
    /// </summary>
    private void Awake() {
        Instance = this;

        battleActions = GetComponent<BattleActionsListener>();

        battleActions.OnConfirm += OnConfirm;
        battleActions.OnCancel += OnCancel;
        battleActions.OnMoveGrid += OnTileMove;
        battleActions.OnChangeUnit += OnChangeUnit;
        battleActions.OnMouseMove += OnMouseMove;

        moveCandidateHighlight.SetActive(false);
        firstSelectionHighlight.SetActive(false);
        secondSelectionHighlight.SetActive(false);

        AbstractMessenger<SystemMessages>.AddHandler<Grid>(SystemMessages.GridChanged, OnGridChanged);
    }

    /// <summary>
    /// Caches the other managers' Instance fields, so they must be set by the time this Start runs.
    /// RestartBattle gets two handlers, and both PlayerTurnContinue and QuickUnitSelected route
    /// into OnPlayerTurn. Each AddHandler here has a matching RemoveHandler in OnDestroy.
    /// </summary>
    private void Start() {
        inventory = Inventory.Instance;
        partyManager = PartyManager.Instance;
        battleScreen = BattleScreen.Instance;
        highlighter = GridHighlighter.Instance;
        battleManager = BattleManager.Instance;
        focusAnimations = FocusAnimations.Instance;
        cameraController = CameraController.Instance;
        gameCamera = cameraController.Camera;

        battleScreen.tooltip.battleActions = battleActions;

        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillLoadGame, OnWillLoadGame);
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.PauseGame, OnGamePaused);
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.ResumeGame, OnGameResumed);
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.BattleTutorialStarted, OnBattleTutorialStarted);
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.BattleTutorialEnded, OnBattleTutorialEnded);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.RestartBattle, OnWillRestartBattle);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.RestartBattle, battleActions.DisableAllActions);

        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.ActionsBarSelected, OnActionBarSelected);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.ActionsBarDeselected, OnActionsBarDeselected);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.OpenItemsWindow, OnItemsWindowOpened);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.ClosedItemsWindow, OnItemsWindowClosed);

        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerSelectedMovement, SelectMovement);
        AbstractMessenger<BattleMessages>.AddHandler<Skill>(BattleMessages.PlayerSelectedSkill, SelectSkill);
        AbstractMessenger<BattleMessages>.AddHandler<Consumable>(BattleMessages.PlayerSelectedItem, SelectItem);
        AbstractMessenger<BattleMessages>.AddHandler<LookDirection>(BattleMessages.ConfirmLookDirection, SetLookDirection);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerSelectedGuard, SelectGuard);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerStartFacing, SelectFacing);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerSelectedEndTurn, EndTurn);

        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.SetupAnimStarted, OnSetupAnimStart);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleAnimStart, OnBattleAnimStart);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PhaseAnimStart, OnTeamAnimStart);

        AbstractMessenger<BattleMessages>.AddHandler<Unit>(BattleMessages.PlayerTurnContinue, OnPlayerTurn);
        AbstractMessenger<BattleMessages>.AddHandler<Unit>(BattleMessages.QuickUnitSelected, OnPlayerTurn);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.SetupStarted, OnSetupStarted);
        AbstractMessenger<BattleMessages>.AddHandler<Battle>(BattleMessages.ActiveBattleChanged, BattleChanged);

        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleStarted, BattleStarted);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleEnded, BattleEnded);
    }

    /// <summary>
    /// Polled every frame whether or not CanControl is set.
    /// </summary>
    private void Update() {
        if (battleActions.ActionSet.uiToggleObjectives.WasPressed) {
            battleActions.OnUIToggleObjectives?.Invoke();
        }
        if (battleActions.ActionSet.uiToggleSpeed.WasPressed) {
            battleActions.OnUIToggleSpeed?.Invoke();
        }
    }

    /// <summary>
    /// Unregisters the handlers added in Awake and Start with the same delegates; a handler added
    /// there without a removal here would keep this destroyed component reachable from the
    /// messenger.
    /// </summary>
    private void OnDestroy() {
        #region Scene Transition Events
        AbstractMessenger<SystemMessages>.RemoveHandler<Grid>(SystemMessages.GridChanged, OnGridChanged);
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillLoadGame, OnWillLoadGame);
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.PauseGame, OnGamePaused);
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.ResumeGame, OnGameResumed);
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.BattleTutorialStarted, OnBattleTutorialStarted);
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.BattleTutorialEnded, OnBattleTutorialEnded);

        #endregion
        AbstractMessenger<BattleMessages>.RemoveHandler<LookDirection>(BattleMessages.ConfirmLookDirection, SetLookDirection);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.RestartBattle, OnWillRestartBattle);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.RestartBattle, battleActions.DisableAllActions);

        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.ActionsBarSelected, OnActionBarSelected);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.ActionsBarDeselected, OnActionsBarDeselected);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.OpenItemsWindow, OnItemsWindowOpened);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.ClosedItemsWindow, OnItemsWindowClosed);

        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerSelectedMovement, SelectMovement);
        AbstractMessenger<BattleMessages>.RemoveHandler<Skill>(BattleMessages.PlayerSelectedSkill, SelectSkill);
        AbstractMessenger<BattleMessages>.RemoveHandler<Consumable>(BattleMessages.PlayerSelectedItem, SelectItem);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerSelectedGuard, SelectGuard);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerStartFacing, SelectFacing);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerSelectedEndTurn, EndTurn);

        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.SetupAnimStarted, OnSetupAnimStart);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleAnimStart, OnBattleAnimStart);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PhaseAnimStart, OnTeamAnimStart);

        AbstractMessenger<BattleMessages>.RemoveHandler<Unit>(BattleMessages.PlayerTurnContinue, OnPlayerTurn);
        AbstractMessenger<BattleMessages>.RemoveHandler<Unit>(BattleMessages.QuickUnitSelected, OnPlayerTurn);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.SetupStarted, OnSetupStarted);
        AbstractMessenger<BattleMessages>.RemoveHandler<Battle>(BattleMessages.ActiveBattleChanged, BattleChanged);

        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleStarted, BattleStarted);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleEnded, BattleEnded);
    }

    /// <summary>
    /// Drops the cursor so a re-enabled controller does not act on a stale hovered tile.
    /// </summary>
    private void OnDisable() {
        hoveredTile = null;
    }

    #endregion

    #region Private Methods

    #region Controlled Unit
    /// <summary>
    /// Switches control to a player unit and rebuilds everything that depends on it: clears the
    /// previous selection and highlights, publishes the new active unit, recomputes movement ranges
    /// in the battle phase, picks Move or None as the action, refreshes team-skill arrows and
    /// finally replays TileEnter on the unit's tile.
    /// </summary>
    private void SetControlledUnit(Unit unit) {
        // only allow setting player units
        if (!SharedBattleData.PlayerUnits.Contains(unit)) {
            return;
        }

        // during setup, make previous unit half-transparent
        if (selectedAction == ActionType.Setup && controlledUnit) {
            // During setup only the controlled unit is fully opaque; the one being left is dimmed
            // back to half alpha.
            controlledUnit?.SetAlpha(0.5f);
        }
        controlledUnit = unit;

        if (!controlledUnit) {
            return;
        }

        // during setup, make controlled unit bright
        if (selectedAction == ActionType.Setup) {
            controlledUnit.SetAlpha(1f);
        }

        // deselect any selected actions
        isTeamSkill = false;
        selectedItem = null;
        selectedSkill = null;

        // position cursor on unit
        hoveredTile = unit.CurrentTile;

        // Old highlights are whitened before the lists are cleared; reversing the order would
        // leave colored tiles with no list to reset them.
        RemoveAllTileHighlights();
        ClearSkillTiles();
        highlighter.HideTeamSkill();
        highlighter.HighlightUnit(unit, UnitHighlightMode.MouseOver);
        SharedBattleData.ActiveUnit = controlledUnit;
        AbstractMessenger<BattleMessages>.Broadcast<Unit>(BattleMessages.PlayerUnitChanged, unit);

        // select movement if can
        if (SharedBattleData.BattlePhase == BattleStates.Battle) {
            // With two points the unit gets a one-point ring (moveTiles) and an outer sprint ring;
            // with one point every reachable tile goes into sprintTiles, so any move spends the
            // last point.
            if (unit.ActionPoints == 2) {   //>  both available
                RangeFinder.GetMoveTilesForUnit(unit, moveTiles, sprintTiles, allMoveTiles);
            } else if (unit.ActionPoints == 1) {
                sprintTiles = RangeFinder.GetMoveTilesForUnit(unit, allMoveTiles);
            }

            // Units that cannot move stay on action None, which leaves the cursor in plain inspect
            // mode.
            if (unit.CanPerformMovement && unit.CanMoveOrAttack) {
                SelectMovement();
            } else {
                SelectedAction = ActionType.None;
            }

            // The team-skill icon and toggle are hidden first; ShowTeamSkillArrows turns them back
            // on only if an adjacent enemy qualifies.
            battleScreen.screenActions.HideTeamSkillIcon();
            battleScreen.screenActions.DisableTeamSkillToggle();
            canTeamSkill = false;

            if (controlledUnit.CanPerformAction) {
                ShowTeamSkillArrows();
            }
        }

        // highlight tile under cursor
        TileEnter(hoveredTile);
    }
    #endregion
    #region Callbacks
    /// <summary>
    /// Leaves the setup action behind and opens the main, action-bar and speed inputs for the
    /// battle phase.
    /// </summary>
    private void BattleStarted() {
        SelectedAction = ActionType.None;
        battleActions.EnableSpeedToggle();
        battleActions.EnableMainActions();
        battleActions.EnableActionBarActions();
    }
    /// <summary>
    /// Reuses the load-game reset to wipe tiles, units and coroutines once the battle is over.
    /// </summary>
    private void BattleEnded() {
        battleActions.DisableSpeedToggle();
        battleActions.DisableAllActions();
        OnWillLoadGame();
        //  disable input
        CanControl = false;
    }
    /// <summary>
    /// While the action bar has focus, grid inputs are off but switching units still works.
    /// </summary>
    private void OnActionBarSelected() {
        battleActions.DisableMainActions();
        battleActions.EnableChangeUnitAction();
    }
    /// <summary>
    /// Returning from the action bar goes back to the movement preview and re-highlights the cursor
    /// tile, but only when the unit can still move.
    /// </summary>
    private void OnActionsBarDeselected() {
        battleActions.EnableMainActions();

        if (controlledUnit.CanPerformMovement && controlledUnit.CanMoveOrAttack) {
            SelectMovement();
            if (hoveredTile) {
                TileEnter(hoveredTile);
            }
        }
    }
    /// <summary>
    /// While the items window is open only its close action stays enabled.
    /// </summary>
    private void OnItemsWindowOpened() {
        battleActions.DisableAllActions();
        battleActions.EnableCloseItems();
    }
    /// <summary>
    /// On a gamepad, focus returns to the action bar and the main grid actions stay disabled; with
    /// a mouse the grid is re-enabled and movement is reselected.
    /// </summary>
    private void OnItemsWindowClosed() {
        battleActions.DisableCloseItems();
        battleActions.EnableActionBarActions();

        if (InputManager.IsGamepad) {
            battleScreen.screenActions.SelectActionsBar();
            return;
        }
        battleActions.EnableMainActions();

        if (controlledUnit.CanPerformAction && controlledUnit.CanMoveOrAttack) {
            SelectMovement();
        }
    }
    /// <summary>
    /// Pausing toggles only the listener and leaves canControl as it was, so resuming restores
    /// input only if the player had control before.
    /// </summary>
    private void OnGamePaused() {
        if (CanControl)
            battleActions.DisableComponent();
    }
    private void OnGameResumed() {
        if (CanControl)
            battleActions.EnableComponent();
    }
    private void OnBattleTutorialStarted() {
        isInTutorial = true;
    }
    private void OnBattleTutorialEnded() {
        isInTutorial = false;
    }
    private void OnWillRestartBattle() {
        selectedAction = ActionType.None;
    }
    /// <summary>
    /// Full reset before another game is loaded. StopAllCoroutines stops the move and skill
    /// coroutines started from this component, so their ActionCompleted callbacks do not run on the
    /// cleared state. Tiles are only removed from the lists here, not recolored.
    /// </summary>
    private void OnWillLoadGame() {
        battleActions.DisableComponent();
        //  force disable player input
        CanControl = false;
        //  reset field
        targetTile = null;
        hoveredTile = null;
        moveCandidateTile = null;
        firstSelectionTile = null;
        inspectedUnit = null;
        controlledUnit = null;
        selectedUnit = null;
        grid = null;
        selectedSkill = null;
        selectedItem = null;
        selectedAction = ActionType.None;
        //  reset collections
        moveTiles.Clear();
        rangeTiles.Clear();
        sprintTiles.Clear();
        teamUnits.Clear();
        facingUnits.Clear();
        effectTiles.Clear();
        allMoveTiles.Clear();
        enemyMoveTiles.Clear();
        enemyAwarenessTiles.Clear();
        directionalTiles.ClearSubTiles();
        lookDirectionArrows.Hide();
        if (movePath != null) {
            movePath.tiles.Clear();
        }
        StopAllCoroutines();
    }

    #endregion
    #region Input Methods
    /// <summary>
    /// Previews the hovered tile for the current action. The tile is stored even when control is
    /// off, so the cursor position survives until control returns. Tooltips for vision, effects,
    /// delayed skills and descriptions are shown first; the switch then adds action-specific
    /// highlights and previews.
    /// </summary>
    private void TileEnter(Tile tile) {
        hoveredTile = tile;

        if (hoveredTile == null || !CanControl) {
            return;
        }

        Unit unit = tile.unit;

        // The enemy awareness warning only matters while choosing where to move or where to place
        // a unit.
        if (selectedAction == ActionType.Move || selectedAction == ActionType.Setup) {
            if (tile.IsInEnemyVision) {
                battleScreen.tooltip.ShowAwarenessTooltip();
            }
        }
        if (tile.effect) {
            battleScreen.tooltip.ShowQuickTooltipForTile(tile.effect);
        }
        if (tile.HasDelayedSkills) {
            battleScreen.tooltip.ShowQuickTooltipForDelayedSkill(tile.DelayedSkill);
        }
        if (tile.HasDescription) {
            battleScreen.tooltip.ShowQuickTileDescription(tile.environmentAction);
        }

        switch (SelectedAction) {

            // Plain browsing: default highlight and inspection of any unit other than the
            // controlled one.
            case ActionType.None:
                AudioManager.PlayClip(tileHoverAudio);
                highlighter.HighlightTileDefault(tile);
                if (unit != controlledUnit) {
                    TryToInspectUnit(unit);
                }
                break;
            case ActionType.Setup:
                AudioManager.PlayClip(tileHoverAudio);

                // Spawn tiles are repainted blue on every hover because TileExit and clicks may
                // recolor them.
                moveTiles.SetColors(DCColors.tileBlue);
                if (moveTiles.Contains(tile)) {
                    highlighter.HighlightTile(tile, TileHighlightMode.Movement);
                } else {
                    highlighter.HighlightTileDefault(tile);
                }
                if (unit != controlledUnit) {
                    TryToInspectUnit(unit);
                }
                break;
            case ActionType.Move:
                AudioManager.PlayClip(tileHoverAudio);

                // An occupied tile is inspected rather than previewed as a move target; units
                // never move onto occupied tiles.
                if (unit) {
                    if (unit != controlledUnit) {
                        TryToInspectUnit(unit);
                    }
                    highlighter.HighlightTileDefault(tile);
                } else if (moveTiles.Contains(tile) || sprintTiles.Contains(tile)) {
                    // The path is searched only within allMoveTiles. HighlightPath receives
                    // DeltaMovement only when the unit still has two points, and 0 otherwise.
                    movePath = Pathfinder.GetMovePath(controlledUnit, tile, allMoveTiles);
                    highlighter.HighlightPath(movePath.tiles, controlledUnit.ActionPoints == 2 ? controlledUnit.DeltaMovement : 0);
                    // The displayed cost is 2 for a sprint tile and 1 otherwise; for a one-point
                    // unit every tile is a sprint tile, so it shows 2 but the sprint flag on the
                    // next line stays false.
                    battleScreen.screenActions.ShowAPConsumption(sprintTiles.Contains(tile) ? 2 : 1);
                    battleScreen.screenActions.SetSprintingAPCost(sprintTiles.Contains(tile) && controlledUnit.ActionPoints == 2);
                    if (tile.StopsMovement) {
                        highlighter.HighlightTile(tile, TileHighlightMode.TileEffect);
                    } else {
                        highlighter.HighlightTile(tile, sprintTiles.Contains(tile) ? TileHighlightMode.Sprint : TileHighlightMode.Movement);
                    }
                } else {
                    highlighter.HighlightTileDefault(tile);
                }

                break;
            case ActionType.UseSkill:
                AudioManager.PlayClip(tileHoverActionAudio);
                // The inspected unit is set directly, even to null for an empty tile, without
                // TryToInspectUnit, so no enemy range is painted while aiming.
                InspectedUnit = unit;

                if (InspectedUnit) {
                    // For the team skill the preview lists every joining unit, charging the
                    // controlled unit 2 points and each helper 1; TileExit resets these previewed
                    // costs.
                    if (selectedSkill == teamSkill) {
                        if (rangeTiles.Contains(tile)) {
                            teamUnits = RangeFinder.GetTeamSkillUnits(tile, controlledUnit);
                            teamUnits.ForEach(u => u.snapshot.SetAPCost(u == controlledUnit? 2 : 1));
                            battleScreen.tooltip.ShowTeamSkillPreview(teamUnits, InspectedUnit, teamSkill);
                        } else {
                            battleScreen.tooltip.ShowSkillTooltip(selectedSkill);
                        }
                    } else {
                        battleScreen.tooltip.ShowSkillPreview(controlledUnit, InspectedUnit, selectedSkill);
                    }
                } else {
                    battleScreen.tooltip.ShowSkillTooltip(selectedSkill);
                }

                switch (selectedSkill.castMode) {
                    case CastMode.Selection:
                        switch (selectedSkill.areaSpreadMode) {
                            case AreaSpreadMode.Spread:
                                if (rangeTiles.Contains(tile)) {
                                    // Spread skills recompute the affected area around the hovered
                                    // tile each time the cursor enters a tile within range.
                                    effectTiles = RangeFinder.GetSpreadTilesForSkill(controlledUnit, selectedSkill, tile, false);
                                    effectTiles.SetColors(DCColors.tileGreen);
                                    highlighter.HighlightTile(tile, TileHighlightMode.AreaOfEffect);
                                    if (selectedSkill == teamSkill) {
                                        teamUnits = RangeFinder.GetTeamSkillUnits(tile, controlledUnit);
                                    }
                                    if (selectedSkill.HasForcedMovement) {
                                        highlighter.ShowMoveDirection(hoveredTile, controlledUnit, selectedSkill, effectTiles);
                                    }
                                    // Until the first click, the first marker follows the cursor;
                                    // afterwards the second marker shows on any other in-range
                                    // tile.
                                    if (selectedSkill.doubleSelection) {
                                        if (firstSelectionTile == null) {
                                            ShowFirstSelectionOnTile(tile);
                                        } else if (firstSelectionTile != tile) {
                                            ShowSecondSelectionOnTile(tile);
                                        }
                                    }
                                } else {
                                    highlighter.HighlightTileDefault(tile);
                                }
                                break;
                            case AreaSpreadMode.Linear:
                            case AreaSpreadMode.Cone:
                                if (directionalTiles.ContainsTile(tile)) {
                                    // Copied so that recoloring or clearing effectTiles later does
                                    // not empty the directional sub-list it came from.
                                    effectTiles = new List<Tile>(directionalTiles.GetTiles(tile));
                                    effectTiles.SetColors(DCColors.tileGreen);
                                    highlighter.HighlightTile(tile, TileHighlightMode.AreaOfEffect);
                                    if (selectedSkill.HasForcedMovement) {
                                        highlighter.ShowMoveDirection(hoveredTile, controlledUnit, selectedSkill, effectTiles);
                                    }
                                } else {
                                    highlighter.HighlightTileDefault(tile);
                                }
                                break;
                        }
                        break;
                    case CastMode.Automatic:
                        // Automatic skills keep the area computed in SelectSkill; hovering only
                        // adds the tile highlight when the cursor is inside it.
                        if (effectTiles.Contains(tile)) {
                            effectTiles.SetColors(DCColors.tileGreen);
                            highlighter.HighlightTile(tile, TileHighlightMode.AreaOfEffect);
                            if (selectedSkill.HasForcedMovement) {
                                highlighter.ShowMoveDirection(hoveredTile, controlledUnit, selectedSkill, effectTiles);
                            }
                        } else {
                            highlighter.HighlightTileDefault(tile);
                        }
                        break;
                }
                break;
            case ActionType.UseItem:
                AudioManager.PlayClip(tileHoverActionAudio);
                // Items use the unit on the tile as the preview target, or the generic tooltip
                // when the tile is empty.
                InspectedUnit = tile.unit;

                if (InspectedUnit) {
                    battleScreen.tooltip.ShowItemPreview(controlledUnit, InspectedUnit, selectedItem);
                } else {
                    battleScreen.tooltip.ShowItemTooltip(selectedItem);
                }

                if (rangeTiles.Contains(tile)) {
                    // The area is every tile within areaOfEffect of the hovered tile.
                    effectTiles = RangeFinder.GetTilesAroundTarget(tile, 0, selectedItem.areaOfEffect, true, true);
                    effectTiles.SetColors(DCColors.tileGreen);
                    highlighter.HighlightTile(tile, TileHighlightMode.AreaOfEffect);
                    // show movement direction if the skill has forced movement
                    Bomb bomb = selectedItem as Bomb;
                    if (bomb && bomb.HasForcedMovement) {
                        // Starts at index 1, skipping the first returned tile, and draws a push
                        // arrow from the hovered tile toward each other tile in the area.
                        for (int i = 1; i < effectTiles.Count; i++) {
                            highlighter.ShowMoveDirection(tile, tile.GetDirection(effectTiles[i]));
                        }
                    }
                } else {
                    highlighter.HighlightTileDefault(tile);
                }

                break;
        }
    }

    /// <summary>
    /// Decides who acts next after an action finishes. Dead units leave facingUnits; the last-added
    /// unit with zero points that may still turn gets control and the facing arrows, and the method
    /// returns. The facing confirmation leads back here. Example: a team attack by three units puts
    /// all three in facingUnits, so three facings are asked in turn before play continues.
    /// Otherwise the controlled unit keeps acting, or the first living player unit that can act
    /// takes over, or the turn ends.
    /// </summary>
    public void ContinueAfterAction() {
        facingUnits.RemoveAll(u => u.IsAlive == false);

        if (facingUnits.Count > 0) {
            for (int i = facingUnits.Count - 1; i >= 0; i--) {
                Unit unit = facingUnits[i];

                if (unit.ActionPoints == 0 && unit.CanSelectFacingDirection) {
                    controlledUnit = unit;
                    SharedBattleData.ActiveUnit = unit;
                    CanControl = true;
                    SelectFacing();
                    return;
                }
            }
            // None of the remaining units may choose a facing, so the list is emptied and play
            // goes on.
            facingUnits.Clear();
        }

        if (controlledUnit.IsAlive && controlledUnit.CanMoveOrAttack) {
            OnPlayerTurn(controlledUnit);
        } else {
            Unit nextUnit = battleManager.playerUnits.Find(u => u.CanMoveOrAttack && u.IsAlive);
            if (nextUnit) {
                battleManager.ActiveUnit = nextUnit;
                OnPlayerTurn(nextUnit);
            } else {
                EndTurn();
            }
        }
    }

    /// <summary>
    /// Carries out a click on the tile for the current action. Rejected clicks break out of the
    /// switch without confirming, so control stays with the player; accepted actions start a
    /// coroutine that calls ActionCompleted and then call ConfirmAction to lock input while it
    /// plays.
    /// </summary>
    private void TileClick(Tile tile) {
        Unit unit = tile.unit;

        switch (SelectedAction) {
            // Clicking the controlled unit reselects movement, another player unit takes control
            // outside tutorials, and any other unit is pinned for inspection; an empty tile
            // unpins.
            case ActionType.None:
                AudioManager.PlayClip(tileClickAudio);

                if (unit) {
                    if (unit == controlledUnit && controlledUnit.CanPerformMovement) {
                        SelectMovement();
                    } else if (SharedBattleData.PlayerUnits.Contains(unit) && !isInTutorial) {
                        SetControlledUnit(unit);
                    } else {
                        TryToInspectUnit(unit, true);
                    }
                } else {
                    StopInspectingUnit(true);
                }
                break;
            case ActionType.Setup:
                AudioManager.PlayClip(tileClickSetupAudio);

                StopInspectingUnit(true);
                // During setup, clicking an empty spawn tile moves the controlled unit there at
                // once, with no action points involved.
                moveTiles.SetColorsForMovables(DCColors.tileBlue);

                if (unit) {
                    if (SharedBattleData.PlayerUnits.Contains(tile.unit) && !isInTutorial) {
                        SetControlledUnit(tile.unit);
                    } else {
                        TryToInspectUnit(unit, true);
                    }
                } else if (moveTiles.Contains(tile)) {
                    controlledUnit.SetOnTile(tile);
                    cameraController.WorldLookAt(controlledUnit.UnitCenter);
                    highlighter.HighlightUnit(controlledUnit, UnitHighlightMode.Active);
                }
                break;
            case ActionType.Move:
                AudioManager.PlayClip(tileClickAudio);

                StopInspectingUnit(true);

                // Assigned inside the condition below; because of short-circuit evaluation it
                // becomes true only when the tile is not in moveTiles, so a tile in both lists
                // counts as a normal move.
                bool tileIsSprintMove = false;
                if (unit) {
                    moveCandidateTile = null;
                    moveCandidateHighlight.SetActive(false);
                    // Clicking a player unit switches to it, and clicking the controlled unit does
                    // nothing; clicking an enemy drops the move action and pins the enemy for
                    // inspection.
                    if (SharedBattleData.PlayerUnits.Contains(unit)) {
                        if (unit != controlledUnit && !isInTutorial) {
                            allMoveTiles.SetColors(DCColors.tileWhite);
                            SetControlledUnit(unit);
                        }
                    } else {
                        allMoveTiles.SetColors(DCColors.tileWhite);
                        SelectedAction = ActionType.None;
                        battleScreen.tooltip.Hide();
                        TryToInspectUnit(unit, true);
                    }
                } else if (moveTiles.Contains(tile) || (tileIsSprintMove = sprintTiles.Contains(tile))) {
                    // The second click on the same tile commits the move; the first click only
                    // places the candidate marker.
                    if (moveCandidateTile == tile) {
                        // Each inactive enemy within 6 tiles of any tile on the path queues one
                        // brain activation; the inner break stops after the first qualifying tile
                        // so an enemy is queued only once.
                        foreach (Unit enemy in battleManager.enemyUnits) {
                            if (!enemy.Brain.Active) {
                                foreach (Tile pathTile in movePath.tiles) {
                                    //  enemy activates sooner if the player gets within an arbitrary range of it
                                    if (pathTile.DistanceTo(enemy.CurrentTile) <= 6) {
                                        battleManager.AddReaction(enemy.Brain.ActivateUnitBrainGroup());
                                        break;
                                    }
                                }
                            }
                        }
                        // ConfirmAction runs right after the coroutine starts, so input is locked
                        // while the unit walks.
                        StartCoroutine(controlledUnit.Motor.MoveToTile(tile, movePath.tiles, ActionCompleted)); // move unit
                        ConfirmAction();
                    } else {
                        moveCandidateTile = tile;
                        var col = moveCandidateParticleSys.colorOverLifetime;
                        col.color = tileIsSprintMove ? sprintGradient : moveGradient;
                        moveCandidateHighlight.transform.position = tile.transform.position;
                        moveCandidateHighlight.SetActive(true);
                    }
                }
                break;
            case ActionType.UseSkill:
                AudioManager.PlayClip(tileClickAudio);
                // Selection skills must target a range tile or a directional tile; automatic
                // skills accept the caster's own tile or any tile inside the fixed effect area.
                if (selectedSkill.castMode == CastMode.Selection) {
                    if (!rangeTiles.Contains(tile) && !directionalTiles.ContainsTile(tile)) {
                        break;
                    }
                } else if (selectedSkill.castMode == CastMode.Automatic) {
                    if (tile != controlledUnit.CurrentTile) {
                        if (!effectTiles.Contains(tile)) {
                            break;
                        }
                    }
                }
                // Skills with a range filter other than Empty need at least one unit in the effect
                // area unless they are allowed on empty tiles.
                if (selectedSkill.rangeFilter != TargetFilter.Empty) {
                    if (effectTiles.GetUnits().Count == 0 && !selectedSkill.canBeUsedOnEmptyTile) {
                        break;
                    }
                }
                //  set target tile
                targetTile = tile;
                //  center camera between unit and target
                Vector3 lookat = controlledUnit.UnitCenter;
                lookat += unit ? unit.UnitCenter : targetTile.LookPosition;
                lookat *= 0.5f;
                cameraController.WorldLookAt(lookat);
                //  use skill
                if (selectedSkill == teamSkill) {
                    // The team skill uses the teamUnits gathered during the last hover of this
                    // tile.
                    CheckForTeamAttackObjectiveCompletion();
                    StartCoroutine(teamSkill.Cast(teamUnits, targetTile, ActionCompleted));
                } else if (selectedSkill.isFocus) {
                    // Focus skills play their focus animation first and start the skill coroutine
                    // from its completion callback.
                    StartCoroutine(focusAnimations.Play(controlledUnit, () => {
                        StartCoroutine(controlledUnit.Actions.UseSkill(selectedSkill, targetTile, effectTiles, ActionCompleted)); //  perform action
                    }));
                } else {
                    // The first valid click stores the tile and breaks out before ConfirmAction,
                    // keeping control for the second pick. On the second click targetTile is the
                    // second tile, and the effect list becomes exactly the hovered and first
                    // tiles.
                    if (isDoubleSelection) {
                        if (firstSelectionTile) {
                            //  the preview for double selection is a line between both tiles that is
                            //  stored in the effectTiles list, so we must reset it
                            effectTiles.Clear();
                            effectTiles.Add(hoveredTile);
                            effectTiles.Add(firstSelectionTile);
                            StartCoroutine(controlledUnit.Actions.UseSkill(selectedSkill, targetTile, effectTiles, ActionCompleted)); //  perform action
                        } else {
                            //  mark the first tile selected and wait for second selection
                            firstSelectionTile = targetTile;
                            ShowSkillTiles();
                            break;
                        }
                    } else {
                        StartCoroutine(controlledUnit.Actions.UseSkill(selectedSkill, targetTile, effectTiles, ActionCompleted)); //  perform action
                    }
                }
                battleScreen.screenActions.HideTeamSkillIcon();
                //  update UI
                ConfirmAction();
                break;
            case ActionType.UseItem:
                AudioManager.PlayClip(tileClickAudio);

                // Items must target a range tile. If requiresTarget is set, the effect area must
                // contain a unit; if targetsAllies is set, a tile holding a non-player unit is
                // rejected, while empty tiles pass.
                if (rangeTiles.Contains(tile)) {
                    if (selectedItem.requiresTarget && effectTiles.GetUnits().Count == 0) {
                        break;
                    }
                    if (selectedItem.targetsAllies && tile.unit && tile.unit.team != Team.Player) {
                        break;
                    }
                    //  set target tile
                    targetTile = tile;
                    //  center camera between unit and target
                    Vector3 lookat2 = controlledUnit.UnitCenter;
                    lookat2 += unit ? unit.UnitCenter : targetTile.LookPosition;
                    lookat2 *= 0.5f;
                    cameraController.WorldLookAt(lookat2);
                    //  use item
                    inventory.RemoveItem(selectedItem, 1);
                    battleScreen.itemsWindow.PrepareItemButtons();
                    StartCoroutine(controlledUnit.Actions.UseItem(selectedItem, targetTile, effectTiles, ActionCompleted)); //  perform action
                    //  update UI
                    ConfirmAction();
                }
                break;
            default:
                break;
        }

        OnTileClicked?.Invoke(tile);
    }

    /// <summary>
    /// Undoes the preview TileEnter made. Inspection ends unless a unit is pinned, and team preview
    /// costs are reset. Each action cleans up its own highlights, and the cursor is cleared at the
    /// end. OnMouseMove, OnTileMove and others call TileEnter after this, which sets the cursor
    /// again.
    /// </summary>
    private void TileExit(Tile tile) {
        if (selectedUnit == null) {
            StopInspectingUnit();
        }
        highlighter.HideMoveDirections();
        teamUnits.ForEach(u => u.snapshot.ResetAPConsumption());

        switch (SelectedAction) {

            case ActionType.None:
                battleScreen.tooltip.Hide();
                break;
            case ActionType.Setup:
                moveTiles.SetColors(DCColors.tileBlue);
                battleScreen.tooltip.Hide();
                break;
            case ActionType.Move:
                battleScreen.tooltip.Hide();
                battleScreen.screenActions.HideAPConsumption();
                battleScreen.screenActions.SetSprintingAPCost(false);
                highlighter.HidePath();
                // Repaints the movement rings so the blue and yellow colors return after the path
                // preview.
                ShowMovement();
                break;
            default:
                // The effect preview is dropped only when leaving a targeting tile; for automatic
                // skills both targeting lists are empty, so their fixed area in effectTiles
                // survives the exit.
                if (rangeTiles.Contains(tile) || directionalTiles.ContainsTile(tile)) {
                    effectTiles.SetColors(DCColors.tileWhite);
                    effectTiles.Clear();
                }
                firstSelectionHighlight.SetActive(false);
                secondSelectionHighlight.SetActive(false);
                ShowSkillTiles();
                if (SelectedAction == ActionType.UseItem) {
                    battleScreen.tooltip.ShowItemTooltip(selectedItem);
                } else if (SelectedAction == ActionType.UseSkill) {
                    battleScreen.tooltip.ShowSkillTooltip(selectedSkill);
                }
                break;
        }
        hoveredTile = null;
        highlighter.HideMouseOverParticles();
    }
    #endregion

    #region GameSave Callbacks
    /// <summary>
    /// Completes the team-attack objective, if the current objectives include one, when a team
    /// skill is cast.
    /// </summary>
    private void CheckForTeamAttackObjectiveCompletion() {
        if (Objectives.TryGetObjective(ObjectiveType.PerformATeamAttack, out Objective objective)) {
            Objectives.TryToCompleteObjective(objective, true);
        }
    }
    #endregion

    #region Grid Callbacks
    private void OnGridChanged(Grid grid) {
        this.grid = grid;
    }
    #endregion

    #region Battle Callbacks
    /// <summary>
    /// Control is switched on before SetControlledUnit so its closing TileEnter passes the
    /// CanControl check; range and effect tiles are cleared afterwards so no leftover skill preview
    /// remains.
    /// </summary>
    private void OnPlayerTurn(Unit activeUnit) {
        CanControl = true;
        battleActions.EnableMainActions();
        SetControlledUnit(activeUnit);
        rangeTiles.Clear();
        effectTiles.Clear();
    }
    /// <summary>
    /// Replaces moveTiles with the new battle's player spawn tiles, which the setup phase uses as
    /// placement tiles.
    /// </summary>
    private void BattleChanged(Battle battle) {
        moveTiles.Clear();
        rangeTiles.Clear();
        effectTiles.Clear();
        sprintTiles.Clear();
        moveTiles = battle.playerSpawns.GetTiles();
    }
    #endregion

    #region Setup Callbacks
    /// <summary>
    /// Starts placement with the first player unit, so SharedBattleData.PlayerUnits must not be
    /// empty. Every party unit is dimmed and then only the controlled one is made opaque. Hotkey
    /// actions stay disabled during setup.
    /// </summary>
    private void OnSetupStarted() {
        CanControl = true;
        SelectedAction = ActionType.Setup;
        battleActions.EnableSpeedToggle();
        battleActions.EnableMainActions();
        battleActions.DisableHotkeyActions();
        SetControlledUnit(SharedBattleData.PlayerUnits[0]);
        partyManager.units.ForEach(u => u.SetAlpha(0.5f));
        controlledUnit.SetAlpha(1f);
        moveTiles.SetColors(DCColors.tileBlue);
    }
    private void OnSetupAnimStart() {
        CanControl = false;
        SelectedAction = ActionType.Setup;
    }
    #endregion

    #region Animation Callbacks
    /// <summary>
    /// Drops input and pinned inspection when the battle intro starts, and whitens the spawn tiles.
    /// </summary>
    private void OnBattleAnimStart() {
        CanControl = false;
        StopInspectingUnit(true);
        moveTiles.SetColors(DCColors.tileWhite);
    }
    private void OnTeamAnimStart() {
        CanControl = false;
    }
    #endregion

    #region ActionCompleted
    /// <summary>
    /// Callback for every action coroutine, and also called directly by SetLookDirection; it spends
    /// points according to the action, then clears the selection and broadcasts
    /// PlayerActionCompleted. A move ending on a sprint tile leaves 0 points and queues a facing;
    /// any other move leaves 1. Example: a two-point unit stepping into moveTiles keeps 1 point.
    /// </summary>
    private void ActionCompleted() {
        InspectedUnit = null;
        switch (SelectedAction) {
            case ActionType.None:
                Debug.LogError("Continue After Action should never be called after a None action!");
                break;
            case ActionType.Move:
                if (controlledUnit.IsAlive) {
                    moveTiles.Clear();
                    if (sprintTiles.Contains(controlledUnit.CurrentTile)) {
                        controlledUnit.ActionPoints = 0;
                        facingUnits.Add(controlledUnit);
                    } else {
                        controlledUnit.ActionPoints = 1;
                    }
                }
                break;
            case ActionType.UseSkill:
                // A team skill with at least two units costs each unit one point and then sets the
                // caster to 0; the whole team replaces facingUnits so every member picks a facing.
                if (isTeamSkill && teamUnits.Count > 1) {
                    teamUnits.ForEach(u => u.ActionPoints--);
                    controlledUnit.ActionPoints = 0;
                    facingUnits.Clear();
                    facingUnits.AddRange(teamUnits);
                } else {
                    teamUnits.Clear();
                    controlledUnit.ActionPoints -= selectedSkill.apCost;
                    if (controlledUnit.ActionPoints == 0) {
                        facingUnits.Add(controlledUnit);
                    }
                }
                break;
            case ActionType.UseItem:
                controlledUnit.ActionPoints--;
                if (controlledUnit.ActionPoints == 0) {
                    facingUnits.Add(controlledUnit);
                }
                break;
            case ActionType.Guard:
                controlledUnit.ActionPoints = 0;
                break;
            // A confirmed facing removes the unit from both lists and hands the active-unit marker
            // to the next unit still waiting to face.
            case ActionType.Facing:
                teamUnits.Remove(controlledUnit);
                facingUnits.Remove(controlledUnit);
                var unitToSwitchTo = facingUnits.Find(u => u.ActionPoints == 0);
                if (unitToSwitchTo) {
                    SharedBattleData.ActiveUnit = unitToSwitchTo;
                }
                break;
            default:
                break;
        }
        selectedItem = null;
        selectedSkill = null;
        SelectedAction = ActionType.None;
        AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.PlayerActionCompleted);
    }
    #endregion

    /// <summary>
    /// Maps a screen point to a tile. It returns null while the pointer is over UI, tries tile
    /// colliders first, then falls back to a hit unit's current tile, so clicking a unit's body
    /// targets the tile it stands on.
    /// </summary>
    private Tile RaycastForTile(Vector2 screenPosition) {
        if (GameManager.EventSystem.IsPointerOverGameObject()) {
            return null;
        }
        Tile nextTile = null;
        ray = gameCamera.ScreenPointToRay(screenPosition);

        if (Physics.Raycast(ray, out raycastHit, float.MaxValue, Layers.TileMask)) {
            nextTile = raycastHit.collider.GetComponent<Tile>();
        } else if (Physics.Raycast(ray, out raycastHit, float.MaxValue, Layers.UnitMask)) {
            nextTile = raycastHit.collider.GetComponent<Unit>().CurrentTile;
        }

        return nextTile;
    }
    #endregion

    #region LookDirections
    /// <summary>
    /// Called when a direction is confirmed for Guard or Facing. Guard adds GreaterGuard when the
    /// unit still had two points and Guard otherwise; Facing only turns the unit. Points drop to 0
    /// and the action completes at once, since no coroutine is involved.
    /// </summary>
    public void SetLookDirection(LookDirection direction) {
        lookDirectionArrows.Hide();
        controlledUnit.LookInDirection(direction);
        if (selectedAction == ActionType.Guard) {
            DamageManager.AddEffect(controlledUnit, controlledUnit.ActionPoints == 2 ? StatusEffectType.GreaterGuard : StatusEffectType.Guard);
        }
        controlledUnit.canSelectDirection = false;
        controlledUnit.ActionPoints = 0;
        battleActions.EnableMainActions();
        ConfirmAction();
        ActionCompleted();
    }
    #endregion

    #region Controller Methods
    #region SelectingActions
    /// <summary>
    /// With two points, one-point tiles are blue and sprint tiles yellow. With one point moveTiles
    /// is emptied and every reachable tile shows yellow. With zero points nothing is colored.
    /// </summary>
    private void ShowMovement() {
        battleScreen.screenActions.HighlightMoveButton();
        if (controlledUnit.ActionPoints == 2) {
            moveTiles.SetColorsForMovables(DCColors.tileBlue);
            sprintTiles.SetColorsForMovables(DCColors.tileYellow);
        } else if (controlledUnit.ActionPoints == 1) {
            moveTiles.Clear();
            sprintTiles.SetColorsForMovables(DCColors.tileYellow);
        }
    }
    /// <summary>
    /// Switches to the move preview. Leaving Guard re-enables the main actions that SelectGuard
    /// disabled. A restrained unit gets its highlights and skill tiles cleared but keeps its
    /// previous action, so no move tiles appear.
    /// </summary>
    private void SelectMovement() {
        if (!controlledUnit.CanPerformMovement || !controlledUnit.CanMoveOrAttack) {
            return;
        }
        if (selectedAction == ActionType.Guard) {
            battleActions.EnableMainActions();
        }
        selectedItem = null;
        selectedSkill = null;
        teamUnits.ForEach(u => u.snapshot.ResetAPConsumption());
        RemoveAllTileHighlights();
        ClearSkillTiles();
        if (controlledUnit.HasStatusEffect(StatusEffectType.Restrain))
            return;
        SelectedAction = ActionType.Move;
        ShowMovement();
    }
    /// <summary>
    /// Selects the team skill. Its targets are adjacent enemies that more than one unit can attack
    /// together, the same test ShowTeamSkillArrows uses. The hovered tile is replayed so the
    /// preview appears without moving the cursor.
    /// </summary>
    public void SelectTeamSkill() {
        if (selectedAction == ActionType.Guard) {
            battleActions.EnableMainActions();
        }

        isTeamSkill = true;
        selectedItem = null;
        firstSelectionTile = null;
        isDoubleSelection = false;
        selectedSkill = teamSkill;
        SelectedAction = ActionType.UseSkill;

        teamUnits.ForEach(u => u.snapshot.ResetAPConsumption());

        RemoveAllTileHighlights();
        ClearSkillTiles();

        foreach (Tile neighbour in controlledUnit.CurrentTile.neighbours) {
            Unit unit = neighbour.unit;
            if (unit) {
                if (unit.team == Team.Enemy) {
                    if (RangeFinder.GetTeamSkillUnits(neighbour, controlledUnit).Count > 1) {
                        // only highlight neighbours when there's more than one adjacent unit
                        rangeTiles.Add(neighbour);
                    }
                }
            }
        }
        battleScreen.tooltip.ShowTeamSkillTooltip();
        battleScreen.screenActions.ShowAPConsumption(teamSkill.apCost);
        ShowSkillTiles();
        ShowTeamSkillArrows();
        if (hoveredTile) {
            TileEnter(hoveredTile);
        }
    }
    /// <summary>
    /// Builds the targeting lists for a skill from the caster's tile. Selection skills fill
    /// rangeTiles (spread) or directionalTiles (linear, cone) and get their effect area per hover.
    /// Automatic skills fill effectTiles once, flattening directional results into one list. These
    /// calls replace the list objects held in the fields.
    /// </summary>
    private void SelectSkill(Skill skill) {
        if (selectedAction == ActionType.Guard) {
            battleActions.EnableMainActions();
        }
        selectedItem = null;
        SelectedAction = ActionType.UseSkill;
        teamUnits.ForEach(u => u.snapshot.ResetAPConsumption());
        RemoveAllTileHighlights();
        ClearSkillTiles();
        firstSelectionTile = null;
        isDoubleSelection = skill.doubleSelection;
        selectedSkill = skill;
        isTeamSkill = false;

        battleScreen.tooltip.ShowSkillTooltip(selectedSkill);

        switch (skill.castMode) {
            case CastMode.Selection:
                switch (skill.areaSpreadMode) {
                    case AreaSpreadMode.Spread:
                        rangeTiles = RangeFinder.GetSpreadTilesForSkill(controlledUnit, skill, controlledUnit.CurrentTile, true);
                        break;
                    case AreaSpreadMode.Linear:
                        directionalTiles = RangeFinder.GetLinearTilesForSkill(controlledUnit, skill, controlledUnit.CurrentTile);
                        break;
                    case AreaSpreadMode.Cone:
                        directionalTiles = RangeFinder.GetConeTilesForSkill(controlledUnit, skill, controlledUnit.CurrentTile, true, true);
                        break;
                    default:
                        break;
                }
                break;
            case CastMode.Automatic:
                switch (skill.areaSpreadMode) {
                    case AreaSpreadMode.Spread:
                        effectTiles = RangeFinder.GetSpreadTilesForSkill(controlledUnit, skill, controlledUnit.CurrentTile, false);
                        break;
                    case AreaSpreadMode.Linear:
                        effectTiles = RangeFinder.GetLinearTilesForSkill(controlledUnit, skill, controlledUnit.CurrentTile).ToSingleList();
                        break;
                    case AreaSpreadMode.Cone:
                        effectTiles = RangeFinder.GetConeTilesForSkill(controlledUnit, skill, controlledUnit.CurrentTile, true, true).ToSingleList();
                        break;
                    default:
                        break;
                }
                break;
            default:
                break;
        }

        battleScreen.screenActions.ShowAPConsumption(skill.apCost);
        ShowSkillTiles();
        if (hoveredTile) {
            TileEnter(hoveredTile);
        }
    }
    /// <summary>
    /// Selects an item. Main actions are re-enabled because the items window disabled them. Valid
    /// targets are the tiles between the item's minimum and maximum throw range. TileEnter is
    /// called even with no cursor, which simply returns in that case.
    /// </summary>
    private void SelectItem(Consumable item) {
        battleActions.EnableMainActions();
        RemoveAllTileHighlights();
        ClearSkillTiles();
        teamUnits.ForEach(u => u.snapshot.ResetAPConsumption());
        isTeamSkill = false;
        if (canTeamSkill) {
            battleScreen.screenActions.ShowTeamSkillIcon();
        } else {
            battleScreen.screenActions.HideTeamSkillIcon();
        }
        SelectedAction = ActionType.UseItem;
        selectedSkill = null;
        selectedItem = item;
        rangeTiles = RangeFinder.GetTilesAroundTarget(controlledUnit.CurrentTile, item.minThrowRange, item.maxThrowRange, true, item.requiresTarget);
        battleScreen.screenActions.ShowAPConsumption(1);
        battleScreen.tooltip.ShowItemTooltip(item);
        ShowSkillTiles();
        TileEnter(hoveredTile);
    }
    /// <summary>
    /// Shows the direction arrows for guarding and disables the main grid actions until
    /// SetLookDirection or OnCancel re-enables them.
    /// </summary>
    private void SelectGuard() {
        RemoveAllTileHighlights();
        ClearSkillTiles();
        selectedSkill = null;
        selectedItem = null;
        teamUnits.ForEach(u => u.snapshot.ResetAPConsumption());
        isTeamSkill = false;
        if (canTeamSkill) {
            battleScreen.screenActions.ShowTeamSkillIcon();
        } else {
            battleScreen.screenActions.HideTeamSkillIcon();
        }
        SelectedAction = ActionType.Guard;
        battleActions.DisableMainActions();

        lookDirectionArrows.Show(controlledUnit.transform.position);
        cameraController.WorldLookAt(controlledUnit.UnitCenter);
    }
    /// <summary>
    /// Reuses the guard arrows but writes the field directly to Facing, which OnCancel refuses to
    /// cancel and SetLookDirection applies without a guard effect.
    /// </summary>
    private void SelectFacing() {
        SelectGuard();
        selectedAction = ActionType.Facing;
    }
    #endregion

    /// <summary>
    /// Locks input as soon as an action is committed and wipes every highlight; the camera follows
    /// the unit only for moves.
    /// </summary>
    private void ConfirmAction() {
        CanControl = false;
        teamUnits.ForEach(u => u.snapshot.ResetAPConsumption());
        controlledUnit.OnUnitAction?.Invoke();
        battleScreen.screenActions.NavigatingBar = false;
        if (selectedAction == ActionType.Move) {
            cameraController.FollowUnit(controlledUnit);
        }
        RemoveAllTileHighlights();
        AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.PlayerStartedAction);
    }

    /// <summary>
    /// Gives up control, clears the selection and highlights, and broadcasts PlayerTurnEnded.
    /// </summary>
    private void EndTurn() {
        CanControl = false;
        SelectedAction = ActionType.None;
        InspectedUnit = null;
        selectedSkill = null;
        RemoveAllTileHighlights();
        ClearSkillTiles();
        AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.PlayerTurnEnded);
    }

    #region Input Events
    /// <summary>
    /// Steps through battleManager.playerUnits in the sign of value and wraps at both ends. Example
    /// with three units: index 2 plus 1 wraps to 0, and index 0 minus 1 wraps to 2.
    /// SetControlledUnit still rejects any unit not in SharedBattleData.PlayerUnits.
    /// </summary>
    private void OnChangeUnit(float value) {
        List<Unit> units = battleManager.playerUnits;

        int next = units.IndexOf(controlledUnit);

        next += (int)value;

        if (next < 0) {
            next = units.Count - 1;
        } else if (next >= units.Count) {
            next = 0;
        }

        Unit newUnit = units[next];

        if (newUnit != controlledUnit) {
            SetControlledUnit(newUnit);
        }
    }
    /// <summary>
    /// Ignores value and raycasts Input.mousePosition. The old tile is exited before the new one is
    /// entered; moving onto UI yields null, so only the exit runs.
    /// </summary>
    public void OnMouseMove(Vector2 value) {
        Tile nextTile = RaycastForTile(Input.mousePosition);
        if (nextTile != hoveredTile) {
            if (hoveredTile) {
                TileExit(hoveredTile);
            }
            if (nextTile) {
                TileEnter(nextTile);
            }
        }
    }
    /// <summary>
    /// Moves the cursor one walkable tile in a direction. The first press only places it on the
    /// controlled unit. Directions that are not multiples of 90 degrees from up are mapped to grid
    /// space. Missing or unwalkable tiles are skipped, and nothing happens if the edge is reached.
    /// </summary>
    public void OnTileMove(Vector2 moveDirection) {
        if (selectedAction == ActionType.Guard)
            return;

        if (hoveredTile == null) {
            hoveredTile = controlledUnit.CurrentTile;
            TileEnter(hoveredTile);
            return;
        }

        if (Vector2.Angle(moveDirection, Vector2.up) % 90 != 0) {
            moveDirection = moveDirection.TranslateToGridSpace();
        }
        if (mirrorMoveDirection) {
            // Rotating by -90 degrees turns (0,1) into (1,0); rounding removes the tiny
            // floating-point residue so the step stays a whole coordinate.
            moveDirection = Quaternion.AngleAxis(-90f, Vector3.forward) * moveDirection;
            moveDirection.x = Mathf.Round(moveDirection.x);
            moveDirection.y = Mathf.Round(moveDirection.y);
        }
        Vector2 coordinates = hoveredTile.Coordinates;
        while (grid.AreCoordinatesInBounds(coordinates += moveDirection)) {
            if (grid.tiles.TryGetValue(coordinates, out Tile tile) && tile.walkable) {
                cameraController.WorldLookAt(tile.transform.position);
                if (tile != hoveredTile && hoveredTile) {
                    TileExit(hoveredTile);
                }
                TileEnter(tile);
                break;
            }
        }
    }
    /// <summary>
    /// Confirm clicks the cursor tile, and does nothing while there is none.
    /// </summary>
    public void OnConfirm() {
        if (hoveredTile == null) {
            return;
        }
        teamUnits.ForEach(u => u.snapshot.ResetAPConsumption());
        TileClick(hoveredTile);
    }
    /// <summary>
    /// Cancels back one step; Facing cannot be cancelled, so every facing must be chosen.
    /// Highlights and skill tiles are wiped and PlayerCancelledAction is broadcast before the
    /// switch, which still reads the action being cancelled.
    /// </summary>
    public void OnCancel() {
        if (selectedAction == ActionType.Facing)
            return;

        teamUnits.ForEach(u => u.snapshot.ResetAPConsumption());
        StopInspectingUnit(true);
        RemoveAllTileHighlights();
        ClearSkillTiles();
        AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.PlayerCancelledAction);

        switch (SelectedAction) {
            case ActionType.None:
                // With no action selected, cancel returns to the move preview if the unit can
                // still move.
                if (controlledUnit.CanPerformMovement && controlledUnit.CanMoveOrAttack) {
                    SelectMovement();
                }
                break;
            case ActionType.Setup:
                moveTiles.SetColors(DCColors.tileBlue);
                break;
            case ActionType.Move:
                SelectMovement();
                break;
            case ActionType.UseSkill:
            case ActionType.UseItem:
                // Cancelling a skill or item whitens and empties every targeting list, forgets the
                // first double-selection tile and falls back to movement when possible.
                selectedItem = null;
                selectedSkill = null;
                battleScreen.tooltip.Hide();
                battleScreen.screenActions.HideAPConsumption();
                rangeTiles.SetColors(DCColors.tileWhite);
                effectTiles.SetColors(DCColors.tileWhite);
                directionalTiles.SetColors(DCColors.tileWhite);
                rangeTiles.Clear();
                effectTiles.Clear();
                directionalTiles.ClearSubTiles();
                firstSelectionTile = null;
                if (InputManager.IsGamepad) {
                    SelectedAction = ActionType.None;
                    if (controlledUnit.CanPerformMovement && controlledUnit.CanMoveOrAttack) {
                        SelectMovement();
                    }
                } else {
                    SelectedAction = ActionType.None;
                    if (controlledUnit.CanPerformMovement && controlledUnit.CanMoveOrAttack) {
                        SelectMovement();
                    }
                }
                break;
            case ActionType.Guard:
                // Cancelling a guard hides the arrows and re-enables main actions; a gamepad
                // toggles the action bar instead of reselecting movement.
                lookDirectionArrows.Hide();
                selectedAction = ActionType.None;
                battleActions.EnableMainActions();
                if (InputManager.IsGamepad) {
                    battleScreen.screenActions.ActionsBarToggle();
                } else if (controlledUnit.CanPerformMovement && controlledUnit.CanMoveOrAttack) {
                    SelectMovement();
                }
                break;
        }
        // Replays the cursor tile so its preview matches the action just restored.
        if (hoveredTile) {
            TileEnter(hoveredTile);
        }
    }
    #endregion

    #region Additional Info
    /// <summary>
    /// With setSelected the unit becomes the pinned one, ending the hover on the previously pinned
    /// unit. The inspected unit changes only when nothing is pinned or the pinned unit is this one.
    /// Enemy ranges are redrawn for whichever unit ends up inspected.
    /// </summary>
    private void TryToInspectUnit(Unit unit, bool setSelected = false) {
        if (setSelected) {
            if (selectedUnit) {
                selectedUnit.OnHoverEnd();
            }
            selectedUnit = unit;
        }
        if (selectedUnit == null || selectedUnit == unit) {
            InspectedUnit = unit;
        }
        HideEnemyRange();
        if (inspectedUnit) {
            TryToShowEnemyRange(inspectedUnit);
            inspectedUnit.OnHoverStart();
        }
    }
    /// <summary>
    /// Ends the hover effect and enemy ranges of the inspected unit; with clearSelected the pinned
    /// unit is released too.
    /// </summary>
    private void StopInspectingUnit(bool clearSelected = false) {
        if (inspectedUnit == null)
            return;

        inspectedUnit.OnHoverEnd();
        InspectedUnit = null;

        HideEnemyRange();

        if (clearSelected) {
            selectedUnit = null;
        }
    }
    /// <summary>
    /// Only enemies show ranges. An inactive enemy gets a yellow ring 1 to 6 tiles around it, then
    /// its move tiles are painted red, so red wins where they overlap.
    /// </summary>
    private void TryToShowEnemyRange(Unit unit) {
        if (unit.team != Team.Enemy) {
            return;
        }
        allMoveTiles.SetColors(DCColors.tileWhite);
        if (unit.Brain && !unit.Brain.Active) {
            enemyAwarenessTiles = RangeFinder.GetTilesAroundTarget(unit.CurrentTile, 1, 6, true, true);
            enemyAwarenessTiles.SetColors(DCColors.tileYellow);
        }
        enemyMoveTiles = RangeFinder.GetMoveTilesForUnit(InspectedUnit);
        enemyMoveTiles.SetColors(DCColors.tileRed);
    }
    /// <summary>
    /// Whitens before clearing so no tile keeps an enemy color after the lists are emptied.
    /// </summary>
    private void HideEnemyRange() {
        enemyMoveTiles.SetColors(DCColors.tileWhite);
        enemyAwarenessTiles.SetColors(DCColors.tileWhite);
        enemyMoveTiles.Clear();
        enemyAwarenessTiles.Clear();
    }
    #endregion

    #region Tile Selection
    /// <summary>
    /// Range and directional tiles are painted red before the effect area is painted green, so
    /// green wins on overlap; the first double-selection tile keeps its marker and green color.
    /// </summary>
    private void ShowSkillTiles() {
        rangeTiles.SetColors(DCColors.tileRed);
        directionalTiles.SetColors(DCColors.tileRed);
        effectTiles.SetColors(DCColors.tileGreen);
        if (firstSelectionTile) {
            ShowFirstSelectionOnTile(firstSelectionTile);
            firstSelectionTile.SetColor(DCColors.tileGreen);
        }
    }

    private void ShowFirstSelectionOnTile(Tile tile) {
        firstSelectionHighlight.SetActive(true);
        firstSelectionHighlight.transform.position = tile.LookPosition + Vector3.up;
    }
    private void ShowSecondSelectionOnTile(Tile tile) {
        secondSelectionHighlight.SetActive(true);
        secondSelectionHighlight.transform.position = tile.LookPosition + Vector3.up;
    }
    #endregion

    #region Team Skill
    /// <summary>
    /// For each adjacent enemy that more than one unit can attack together, shows the team-skill
    /// arrows and icon; the toggle is enabled only if the unit can still act.
    /// </summary>
    private void ShowTeamSkillArrows() {
        foreach (Tile neighbour in controlledUnit.CurrentTile.neighbours) {
            Unit unit = neighbour.unit;
            if (unit) {
                if (unit.team == Team.Enemy) {
                    List<Unit> teamUnits = RangeFinder.GetTeamSkillUnits(neighbour, controlledUnit);
                    if (teamUnits.Count > 1) {
                        // only highlight neighbours when there's more than one adjacent unit
                        canTeamSkill = true;
                        highlighter.ShowTeamSkill(neighbour, teamUnits);
                        battleScreen.screenActions.ShowTeamSkillIcon();
                        if (controlledUnit.CanPerformAction) {
                            battleScreen.screenActions.EnableTeamSkillToggle();
                        }
                    }
                }
            }
        }
    }
    #endregion

    #region RemoveHighlights
    /// <summary>
    /// Only empties the lists and the first selection. Callers run RemoveAllTileHighlights first,
    /// since tiles left out of the lists can no longer be whitened.
    /// </summary>
    private void ClearSkillTiles() {
        firstSelectionTile = null;
        rangeTiles.Clear();
        effectTiles.Clear();
        directionalTiles.ClearSubTiles();
    }
    /// <summary>
    /// Whitens every tile list and hides all markers and particles but keeps the lists' contents,
    /// except that the move candidate is forgotten.
    /// </summary>
    private void RemoveAllTileHighlights() {
        //  remove action tiles
        moveTiles.SetColors(DCColors.tileWhite);
        rangeTiles.SetColors(DCColors.tileWhite);
        effectTiles.SetColors(DCColors.tileWhite);
        sprintTiles.SetColors(DCColors.tileWhite);
        allMoveTiles.SetColors(DCColors.tileWhite);
        directionalTiles.SetColors(DCColors.tileWhite);
        moveCandidateTile = null;
        moveCandidateHighlight.SetActive(false);
        //  remove inspected unit tiles
        enemyMoveTiles.SetColors(DCColors.tileWhite);
        enemyAwarenessTiles.SetColors(DCColors.tileWhite);
        //  remove first skill selection
        if (firstSelectionTile) {
            firstSelectionTile.SetColor(DCColors.tileWhite);
        }
        //  hide other markers
        highlighter.HideTeamSkill();
        highlighter.HideAllParticles();
        highlighter.HideMoveDirections();
        highlighter.HidePath();
        lookDirectionArrows.Hide();
        firstSelectionHighlight.SetActive(false);
        secondSelectionHighlight.SetActive(false);
    }
    #endregion
    #endregion

    #region Public Methods
    /// <summary>
    /// Public reset of highlights, cursor and every tile list; the controlled unit and the selected
    /// action are left as they are.
    /// </summary>
    public void ClearController() {
        RemoveAllTileHighlights();
        targetTile = null;
        hoveredTile = null;
        firstSelectionTile = null;
        moveTiles.Clear();
        rangeTiles.Clear();
        sprintTiles.Clear();
        teamUnits.Clear();
        facingUnits.Clear();
        effectTiles.Clear();
        allMoveTiles.Clear();
        enemyMoveTiles.Clear();
        enemyAwarenessTiles.Clear();
        directionalTiles.ClearSubTiles();
    }
    #endregion
}
