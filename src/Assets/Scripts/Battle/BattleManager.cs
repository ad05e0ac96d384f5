/*
 * Runs the turn-based battle loop and keeps the per-battle lists of units, tile effects, delayed
 * skills, queued reactions and environment elements. Messenger broadcasts drive it: setup and
 * battle intros start the phases, and each team's turn runs PrePhaseRoutine, then StartActivePhase
 * when PhaseAnimEnded arrives, then per-action reaction handling, then EndTurn and
 * PosPhaseRoutine, which hands the turn to the other team. The Judge is asked after each stage
 * whether the battle is decided, and victory or defeat then runs its own routine. Unit deaths and
 * tile triggers feed quest objectives and the counters reported as achievements when rewards are
 * applied.
 */
using System.Collections;
using System.Collections.Generic;
using LastPrincess.Tutorial;
using UnityEngine;
using System;

public class BattleManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake only; later instances leave it and the static Judge and Setup
    /// untouched.
    /// </summary>
    public static BattleManager Instance = null;
    public static BattleSetup Setup;
    public static BattleJudge Judge;
    public Rewards rewards;

    private Inventory inventory;

    public BattleStates battlePhase;
    private EventCollection victoryEvents;
    private EventCollection preVictoryEvents;
    private EventCollection defeatEvents;

    /// <summary>
    /// Index into enemyUnits of the enemy acting now during the enemy phase; reset to 0 in
    /// StartActivePhase and can drop below 0 when an earlier enemy dies.
    /// </summary>
    private int unitTurn = 0;

    /// <summary>
    /// Per-battle counters, reset in StartBattle and reported or checked against objective amounts.
    /// </summary>
    private int objectiveItemsAcquired = 0;
    private int enemiesKilled = 0;
    private int obstaclesDestroyed = 0;
    private int objectiveObstaclesDestroyed = 0;

    /// <summary>
    /// Starts true; StartSetupPhase and StartActivePhase overwrite it.
    /// </summary>
    private bool isBusy = true;
    private bool isSpeeding = false;
    private bool isInBattle = false;  // used to do stuff while inside battles, outside them it is false

    public Team playingTeam = Team.Neutral;  // used to check which turn it is, player or enemy

    private Unit activeUnit;
    private Battle activeBattle;

    private BattleIntro battleIntro;
    private CameraController cameraController;
    private PlayerController playerController;

    // fields for battle start tutorial
    [SerializeField] private Boolean showBombTutorial = null;
    [SerializeField] private AudioClip defeatAudioClip = null;
    [SerializeField] private TutorialAsset bombTutorial = null;



    public List<Unit> allUnits = new List<Unit>();  // list of all units on that battle
    public List<Unit> playerUnits = new List<Unit>();  // lists of units from Player team and from Enemy team
    public List<Unit> enemyUnits = new List<Unit>();
    public List<Unit> neutralUnits = new List<Unit>();
    public List<TileEffect> tileEffects = new List<TileEffect>();  // list of all tile effect tiles on that battle
    private List<DelayedSkill> delayedSkills = new List<DelayedSkill>();  // list of all delayed skills
    /// <summary>
    /// Queued coroutines run one at a time, oldest first, by ActionReactionsRoutine after each
    /// action or delayed skill.
    /// </summary>
    private List<IEnumerator> reactions = new List<IEnumerator>();
    /// <summary>
    /// Run in reverse order before and after each player turn.
    /// </summary>
    private List<EnvironmentAction> environmentElements = new List<EnvironmentAction>();

    // statuses with done with the whole unit, not with chunks of body like limbs
    private readonly List<StatusEffectType> lookAtStatusEffects = new List<StatusEffectType>()
    {
        StatusEffectType.Chill,
        StatusEffectType.Regen,
        StatusEffectType.Bleed,
        StatusEffectType.Burn,
        StatusEffectType.Poison,
    };

    #region GETTERS & SETTERS
    public int UnitTurn
    {
        get { return unitTurn; }
        set { unitTurn = value; }
    }
    public bool IsInBattle
    {
        get
        {
            return isInBattle;
        }
        set
        {
            // Broadcasts only on a real change, so repeated assignments of the same value do not
            // push or pop the Battle game state twice.
            if (value != isInBattle)
            {
                AbstractMessenger<SystemMessages>.Broadcast(value ? SystemMessages.AddGameState : SystemMessages.RemoveGameState, GameState.Battle);
            }
            isInBattle = value;
        }
    }
    public bool IsPlayerPhase
    {
        get
        {
            return playingTeam == Team.Player;
        }
    }
    public bool IsEnemyPhase
    {
        get
        {
            return playingTeam == Team.Enemy;
        }
    }
    public bool Busy
    {
        get { return isBusy; }
        set { isBusy = value; }
    }
    public bool Speeding
    {
        get
        {
            return isSpeeding;
        }
        set
        {
            isSpeeding = value;
        }
    }
    public Battle ActiveBattle
    {
        get
        {
            return activeBattle;
        }
        set
        {
            // Assigning null only stores the null; the event collections, playingTeam and
            // SharedBattleData keep their previous values.
            activeBattle = value;
            if (activeBattle)
            {
                // An ambush battle gives the enemy the first phase.
                playingTeam = activeBattle.isAmbush ? Team.Enemy : Team.Player;
                victoryEvents = activeBattle.VictoryEventCollection;
                preVictoryEvents = activeBattle.PreVictoryEventCollection;
                defeatEvents = activeBattle.DefeatEventCollection;

                // SharedBattleData receives the same list instances, so later Add and Remove calls
                // here are seen through it without reassigning.
                SharedBattleData.AllUnits = AllUnits;
                SharedBattleData.PlayerUnits = playerUnits;
                SharedBattleData.EnemyUnits = enemyUnits;
                SharedBattleData.ActiveBattle = activeBattle;


            }
        }
    }
    public List<Unit> AllUnits { get { return allUnits; } set { allUnits = value; } }
    public Unit ActiveUnit
    {
        get
        {
            return activeUnit;
        }
        set
        {
            activeUnit = value;
            // Routing through this setter keeps SharedBattleData.ActiveUnit in step; writing the
            // field directly does not.
            SharedBattleData.ActiveUnit = value;
        }
    }
    public BattleStates BattlePhase
    {
        get
        {
            return battlePhase;
        }
        set
        {
            battlePhase = value;
            // Mirrors the phase into SharedBattleData on every assignment.
            SharedBattleData.BattlePhase = battlePhase;
        }
    }
    public bool IsSetupPhase
    {
        get
        {
            return battlePhase == BattleStates.Setup;
        }
    }

    #endregion

    void Awake()
    {
        // A second manager returns before touching any static reference.
        if (Instance != null) return;
        Instance = this;

        rewards = new Rewards();

        // The true argument includes inactive children, so Judge and Setup are found even when
        // their objects are disabled.
        Judge = GetComponentInChildren<BattleJudge>(true);
        Setup = GetComponentInChildren<BattleSetup>(true);
    }

    void Start()
    {
        battleIntro = BattleIntro.Instance;
        cameraController = CameraController.Instance;
        playerController = PlayerController.Instance;
        inventory = Inventory.Instance;

        // WillChangeScene has two handlers: running coroutines are stopped and all battle lists
        // are emptied. Each registration here has a matching removal in OnDestroy.
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillLoadGame, StopAllCoroutines);
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillChangeScene, StopAllCoroutines);
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillChangeScene, ClearBattleManager);

        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.BattleTutorialStarted, OnBattleTutorialStarted);
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.BattleTutorialEnded, OnBattleTutorialEnded);

        AbstractMessenger<BattleMessages>.AddHandler<bool>(BattleMessages.ChangeBattleSpeed, OnBattleSpeedChanged);

        AbstractMessenger<BattleMessages>.AddHandler<Unit>(BattleMessages.PlayerUnitChanged, OnPlayerUnitChanged);


        AbstractMessenger<BattleMessages>.AddHandler<TileEffect, Unit>(BattleMessages.TileEffectTriggered, TileEffectTriggered);

        // Phase entry points: SetupAnimEnded starts setup, BattleAnimEnded starts combat,
        // PhaseAnimEnded hands control to the team whose turn PrePhaseRoutine prepared.
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleAnimEnded, StartBattle);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.SetupAnimEnded, StartSetupPhase);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PhaseAnimEnded, StartActivePhase);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.AIActionCompleted, OnAIActionCompleted);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerActionCompleted, OnPlayerActionCompleted);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerTurnEnded, EndTurn);

        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerVictory, OnPlayerVictory);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerDefeat, OnPlayerDefeat);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.CloseBattle, ClearBattleManager);
    }

    private void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillLoadGame, StopAllCoroutines);
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillChangeScene, StopAllCoroutines);
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillChangeScene, ClearBattleManager);

        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.BattleTutorialStarted, OnBattleTutorialStarted);
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.BattleTutorialEnded, OnBattleTutorialEnded);

        AbstractMessenger<BattleMessages>.RemoveHandler<bool>(BattleMessages.ChangeBattleSpeed, OnBattleSpeedChanged);

        AbstractMessenger<BattleMessages>.RemoveHandler<Unit>(BattleMessages.PlayerUnitChanged, OnPlayerUnitChanged);


        AbstractMessenger<BattleMessages>.RemoveHandler<TileEffect, Unit>(BattleMessages.TileEffectTriggered, TileEffectTriggered);

        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleAnimEnded, StartBattle);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.SetupAnimEnded, StartSetupPhase);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PhaseAnimEnded, StartActivePhase);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.AIActionCompleted, OnAIActionCompleted);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerActionCompleted, OnPlayerActionCompleted);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerTurnEnded, EndTurn);

        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerVictory, OnPlayerVictory);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerDefeat, OnPlayerDefeat);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.CloseBattle, ClearBattleManager);
    }

    public void ForceVictory()
    {
        // Ends the battle through the Judge, then removes player control and broadcasts
        // PlayerStartedAction.
        Judge.EndBattle(true);

        PlayerController.Instance.CanControl = false;

        AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.PlayerStartedAction);
    }

    public void ForceDefeat()
    {
        Judge.EndBattle(false);

        PlayerController.Instance.CanControl = false;

        AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.PlayerStartedAction);
    }

    private void OnBattleTutorialStarted()
    {
        // While a tutorial runs, the tutorial manager receives PlayerTurnEnded instead of EndTurn;
        // OnBattleTutorialEnded registers EndTurn again.
        IsInBattle = true;

        // remove PlayerTurnEnded handler as its being handled by the tutorial manager
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerTurnEnded, EndTurn);
    }

    private void OnBattleTutorialEnded()
    {
        // add PlayerTurnEnded handler back as the tutorial has ended
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerTurnEnded, EndTurn);
    }

    /// <summary>
    /// Feeds treasure-chest objectives each time a tile effect is triggered by a unit.
    /// </summary>
    private void TileEffectTriggered(TileEffect tile, Unit unit)
    {
        // Quest Objectives - Hazard By Tile
        if (tile is TreasureChest)
        {
            // The single-chest objective succeeds when a player unit opens it and fails when any
            // other team does.
            if (Objectives.TryGetObjective(ObjectiveType.CollectTheTreasureChest, out Objective td))
                Objectives.TryToCompleteObjective(td, unit.team == Team.Player);
            // An enemy opening any chest fails the all-chests objective; a player opening one
            // succeeds only if tileEffects already holds no TreasureChest at this point.
            if (Objectives.TryGetObjective(ObjectiveType.CollectAllTreasureChests, out Objective tc))
            {
                if (unit.team == Team.Enemy) Objectives.TryToCompleteObjective(tc, false);
                else if (tileEffects.Find(t => t is TreasureChest) == null)
                    Objectives.TryToCompleteObjective(tc, true);
            }
        }
    }

    /// <summary>
    /// Begins the combat phase after the battle intro animation. It can run twice when the bomb
    /// tutorial is shown, because the tutorial receives StartBattle as its completion callback; the
    /// flag is cleared first so the second run continues past it.
    /// </summary>
    void StartBattle()
    {
        Busy = true;
        IsInBattle = true;

        // Counters are reset here, so ApplyBattleRewards reports only the current battle.
        enemiesKilled = 0;
        obstaclesDestroyed = 0;
        objectiveItemsAcquired = 0;
        objectiveObstaclesDestroyed = 0;

        // refresh action points
        allUnits.ForEach(u => u.ActionPoints = 2);

        if (showBombTutorial.isTrue)
        {
            showBombTutorial.isTrue = false;
            AbstractMessenger<SystemMessages>.Broadcast<TutorialAsset, Action>(SystemMessages.ShowTutorial, bombTutorial, StartBattle);
            return;
        }

        // Awareness tiles must exist before objectives load and the first PrePhaseRoutine runs
        // enemy brain checks.
        SetupAwarenessTiles();

        BattlePhase = BattleStates.Battle;

        // Show the objectives for the player
        Objectives.LoadObjectivesFromBattle(activeBattle);

        AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.BattleStarted);
        StartCoroutine(PrePhaseRoutine());
    }

    /// <summary>
    /// Unlike StartBattle this does not reset counters or start a phase routine; it only prepares
    /// units and broadcasts SetupStarted.
    /// </summary>
    void StartSetupPhase()
    {
        Busy = false;  // always start as free until it is decided who should be busy on PrePhaseRoutine
        IsInBattle = true;

        // refresh action points
        allUnits.ForEach(u => u.ActionPoints = 2);

        SetupAwarenessTiles();

        BattlePhase = BattleStates.Setup;

        AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.SetupStarted);
    }

    /// <summary>
    /// Builds the tile set each enemy group watches. Distinct groups are collected first, then
    /// every tile RangeFinder returns around each member is linked both ways: added to group.tiles
    /// and given the group through AddEnemyGroup.
    /// </summary>
    void SetupAwarenessTiles()
    {
        // generate awareness tiles for enemies in groups
        List<EnemyGroup> groups = new List<EnemyGroup>();
        for (int i = 0; i < enemyUnits.Count; i++)
        {
            AIBrainBase brain = enemyUnits[i].Brain;
            if (brain && brain.group != null && !groups.Contains(brain.group))
            {
                groups.Add(brain.group);
            }
        }

        // setup enemy awareness tiles
        for (int i = 0; i < groups.Count; i++)
        {
            EnemyGroup group = groups[i];
            foreach (Unit unit in group.units)
            {
                foreach (Tile tile in RangeFinder.GetTilesAroundTarget(unit.CurrentTile, 1, 6, true, true))
                {
                    // Members with overlapping surroundings would otherwise add the same tile to
                    // the group more than once.
                    if (tile.enemyGroups.Contains(group)) continue;

                    group.tiles.Add(tile);
                    tile.AddEnemyGroup(group);
                }
            }
        }
    }

    /// <summary>
    /// Runs on WillChangeScene and CloseBattle.
    /// </summary>
    void ClearBattleManager()
    {
        IsInBattle = false;

        ActiveUnit = null;
        // Because the ActiveBattle setter ignores null, the event collections and SharedBattleData
        // keep the old battle's references until the next assignment.
        ActiveBattle = null;

        delayedSkills.Clear();

        rewards.Clear();

        // clear all statuses to free the memory
        allUnits.ForEach(u => u.ClearAllStatusEffects());

        allUnits.Clear();
        playerUnits.Clear();
        enemyUnits.Clear();
        neutralUnits.Clear();
        tileEffects.Clear();
        reactions.Clear();
        environmentElements.Clear();

        playerController.ClearController();

        Resources.UnloadUnusedAssets();
    }

    public void AddReaction(IEnumerator reaction)
    {
        reactions.Add(reaction);
    }

    public void RemoveReaction(IEnumerator reaction)
    {
        reactions.Remove(reaction);
    }

    public void AddEnvironmentElement(EnvironmentAction action)
    {
        environmentElements.Add(action);
    }

    public void RemoveEnvironmentElement(EnvironmentAction action)
    {
        environmentElements.Remove(action);
    }

    /// <summary>
    /// Every addition and removal redraws all delayed-skill highlights from the full list.
    /// </summary>
    public void AddDelayedSkill(Unit caster, Skill skill, Tile targetTile, List<Tile> affectedTiles)
    {
        delayedSkills.Add(new DelayedSkill(caster, skill, targetTile, affectedTiles));
        GridHighlighter.Instance.HighlightDelayedSkills(delayedSkills);
    }

    public void RemoveDelayedSkill(Unit caster, Skill skill)
    {
        // Only the first entry matching both caster and skill is removed.
        DelayedSkill dSkill = delayedSkills.Find(ds => ds.caster == caster && ds.skill == skill);
        if (dSkill != null)
        {
            delayedSkills.Remove(dSkill);
            GridHighlighter.Instance.HighlightDelayedSkills(delayedSkills);
        }
    }

    /// <summary>
    /// Starts the acting team's turn. In the player phase the first player unit able to act becomes
    /// active and the two turn messages are sent; if none can act nothing is broadcast. In the
    /// enemy phase ActiveUnit and UnitTurn were already set by PrePhaseRoutine.
    /// </summary>
    void StartActivePhase()
    {
        // refresh value
        UnitTurn = 0;

        // True in the player phase and false in the enemy phase.
        Busy = IsPlayerPhase;

        if (IsPlayerPhase)
        {
            ActiveUnit = playerUnits.Find(u => u.CanPerformAction);
            if (ActiveUnit)
            {
                AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.PlayerTurnStarted);
                AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.PlayerTurnContinue, ActiveUnit);
            }
        }
        else
        {
            AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.AITurnStarted, ActiveUnit);
        }
    }

    /// <summary>
    /// Called from PlayerTurnEnded or when the AI runs out of units. Action points are refreshed
    /// for every unit before the post-phase routine runs.
    /// </summary>
    private void EndTurn()
    {
        // Walks backwards so RemoveAt on a null entry does not shift indices still to be visited.
        for (int i = allUnits.Count - 1; i >= 0; i--)
        {
            if (allUnits[i] == null)
            {
                Debug.LogError("Why is there a null unit here?");
                allUnits.RemoveAt(i);
                continue;
            }
            // Chill limits a unit to 1 action point instead of 2.
            allUnits[i].ActionPoints = allUnits[i].HasStatusEffect(StatusEffectType.Chill) ? 1 : 2;
        }

        AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.TurnEnded);
        StartCoroutine(PosPhaseRoutine());
    }

    private void OnPlayerUnitChanged(Unit unit)
    {
        // Writes the field directly, so SharedBattleData.ActiveUnit is not updated here.
        activeUnit = unit;
    }

    private void OnPlayerActionCompleted()
    {
        // Queued reactions finish before the turn continues or a winner is checked.
        StartCoroutine(ActionReactionsRoutine(OnPlayerActionEnded));
    }

    private void OnAIActionCompleted()
    {
        StartCoroutine(ActionReactionsRoutine(OnAIActionEnded));
    }

    /// <summary>
    /// Stops when the Judge reports a winner; otherwise the player controller resumes input.
    /// </summary>
    void OnPlayerActionEnded()
    {
        if (Judge.DeclareWinner()) return;
        playerController.ContinueAfterAction();
    }

    /// <summary>
    /// Advances to the next enemy that has an active brain and can move or attack, or ends the AI
    /// turn. Example: enemies [A, B, C] with UnitTurn 0; A dies during its own action, so
    /// OnUnitDeath lowers UnitTurn to -1 and removes A, leaving [B, C]; the increment here gives 0
    /// and B acts next.
    /// </summary>
    void OnAIActionEnded()
    {
        UnitTurn++;
        if (Judge.DeclareWinner()) return;

        if (UnitTurn >= enemyUnits.Count)
        {
            AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.AITurnEnded);
            EndTurn();
        }
        else
        {
            // The scan starts at the incremented index; enemies that cannot act are passed over,
            // and if none is found the turn ends just as in the branch above.
            for (int i = UnitTurn; i < enemyUnits.Count; i++)
            {
                Unit unit = enemyUnits[i];
                if (i < 0 || unit.Brain == null || !unit.Brain.Active || !unit.CanMoveOrAttack)
                    continue;

                UnitTurn = i;
                ActiveUnit = unit;

                AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.AITurnContinue, ActiveUnit);
                return;
            }
            AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.AITurnEnded);
            EndTurn();
        }
    }

    #region INTERRUPT ROUTINES
    /// <summary>
    /// Prepares the acting team's phase in a fixed order: degrade that team's tile effects, run
    /// start-of-turn work and pre-phase status effects for its living units, run environment
    /// actions before a player turn, resolve that team's delayed skills, and finally pick the first
    /// unit that can act. A winner check between stages stops the routine once the battle is
    /// decided.
    /// </summary>
    private IEnumerator PrePhaseRoutine()
    {
        List<Unit> listOfUnits = IsPlayerPhase ? playerUnits : enemyUnits;

        // tiles
        for (int i = tileEffects.Count - 1; i >= 0; i--)
        {
            TileEffect effect = tileEffects[i];
            if (effect.team != playingTeam) continue;

            effect.Degrade();
        }

        // units
        for (int i = listOfUnits.Count - 1; i >= 0; i--)
        {
            Unit unit = listOfUnits[i];
            if (!unit.IsAlive) continue;

            unit.StartTurnCall();
            // Action points are set to 2 here even for Chilled units; EndTurn applies the Chill
            // reduction for the coming turn.
            unit.ActionPoints = 2;
            unit.canSelectDirection = true;

            // The camera pauses on a unit half a second only when it carries one of the
            // lookAtStatusEffects, so their ticks are visible.
            if (ShouldLookAtUnitStatusEffects(unit))
            {
                cameraController.WorldLookAt(unit.UnitCenter);
                yield return YieldReturns.halfSecond;
            }

            yield return DamageManager.ProcessPrePhaseStatusEffects(unit);

            // Brain activation happens after status effects, so a unit that dies from them still
            // reaches this check.
            if (unit.Brain.WillActivate())
            {
                yield return unit.Brain.ActivateUnitBrainGroup();
            }
        }

        if (Judge.DeclareWinner()) yield break;

        // environment element specific actions
        if (IsPlayerPhase)
        {
            for (int i = environmentElements.Count - 1; i >= 0; i--)
            {
                yield return environmentElements[i].OnBeforePlayerTurn();
            }
        }

        if (Judge.DeclareWinner()) yield break;

        // delayed skills
        for (int i = delayedSkills.Count - 1; i >= 0; i--)
        {
            DelayedSkill delayedSkill = delayedSkills[i];
            if (playingTeam != delayedSkill.caster.team) continue;

            cameraController.WorldLookAt(delayedSkill.targetTile.LookPosition);
            yield return YieldReturns.oneSecond;

            yield return delayedSkill.Execute(this);

            delayedSkills.Remove(delayedSkill);

            GridHighlighter.Instance.HighlightDelayedSkills(delayedSkills);

            yield return YieldReturns.oneSecond;

            yield return ActionReactionsRoutine();
        }

        if (Judge.DeclareWinner()) yield break;

        // place arrow on first unit available
        for (int i = 0; i < listOfUnits.Count; i++)
        {
            Unit unit = listOfUnits[i];
            if (!unit.CanMoveOrAttack) continue;

            ActiveUnit = unit;

            // if it is enemy phase, also set the unit turn
            if (IsEnemyPhase)
            {
                if (!unit.Brain.Active) continue;
                UnitTurn = i;
            }

            // Ends the routine; the active phase itself starts in StartActivePhase.
            battleIntro.PlayPhaseChange(IsPlayerPhase);
            yield break;
        }

        // if no unit was available, go straight change turn
        EndTurn();
    }

    /// <summary>
    /// Drains the reaction queue oldest first. The count is checked again after each one, so
    /// reactions queued while another runs are also played before OnComplete. Each entry stays at
    /// index 0 until it finishes.
    /// </summary>
    public IEnumerator ActionReactionsRoutine(Action OnComplete = null)
    {
        while (reactions.Count > 0)
        {
            IEnumerator reaction = reactions[0];
            yield return reaction;

            reactions.RemoveAt(0);
        }

        OnComplete?.Invoke();
    }

    /// <summary>
    /// Applies end-of-turn status effects to the acting team's units, runs environment actions
    /// after a player turn, then switches playingTeam and starts the other team's PrePhaseRoutine.
    /// A winner check between stages stops the hand-over once the battle is decided.
    /// </summary>
    private IEnumerator PosPhaseRoutine()
    {
        List<Unit> units = IsPlayerPhase ? playerUnits : enemyUnits;

        for (int i = units.Count - 1; i >= 0; i--)
        {
            // Status processing can kill units and shrink the list during the yield, so the count
            // is checked again on every step.
            if (units.Count == 0) break;
            if (units[i] == null)
            {
                Debug.LogError("Why is there a null unit here?");
                units.RemoveAt(i);
                continue;
            }

            Unit unit = units[i];
            yield return DamageManager.ProcessPosPhaseStatusEffects(unit);

        }

        if (Judge.DeclareWinner()) yield break;

        // environment element specific actions
        if (IsPlayerPhase)
        {
            for (int i = environmentElements.Count - 1; i >= 0; i--)
            {
                yield return environmentElements[i].OnExecuteAfterPlayerTurn();
            }
        }

        if (Judge.DeclareWinner()) yield break;

        // The only place the acting team alternates; Neutral never gets a phase of its own.
        playingTeam = IsPlayerPhase ? Team.Enemy : Team.Player;
        StartCoroutine(PrePhaseRoutine());
    }
    #endregion

    /// <summary>
    /// Ignores a unit already in allUnits and puts it in allUnits plus exactly one team list. A
    /// team value outside the three cases is not added anywhere.
    /// </summary>
    public void AddUnit(Unit unit)
    {
        if (allUnits.Contains(unit)) return;

        switch (unit.team)
        {
            case Team.Player:
                allUnits.Add(unit);
                playerUnits.Add(unit);
                break;
            case Team.Enemy:
                allUnits.Add(unit);
                enemyUnits.Add(unit);
                break;
            case Team.Neutral:
                allUnits.Add(unit);
                neutralUnits.Add(unit);
                break;
        }
    }

    /// <summary>
    /// Registers a unit for all-unit queries without placing it in any team list.
    /// </summary>
    public void AddUnitToAll(Unit unit)
    {
        if (allUnits.Contains(unit)) return;

        allUnits.Add(unit);
    }

    public void RemoveUnit(Unit unit)
    {
        switch (unit.team)
        {
            case Team.Player:
                allUnits.Remove(unit);
                playerUnits.Remove(unit);
                break;
            case Team.Enemy:
                allUnits.Remove(unit);
                enemyUnits.Remove(unit);
                break;
            case Team.Neutral:
                // Note: the addition of Neutral units to allUnits is to keep AngelsForgive and the except/include conditions between the effects
                //       working correctly. Imho, this is not the optimized solution as it impacts on conjuring logic, where skills that
                //       affect neutral units are confirmed for units outside the board.
                neutralUnits.Remove(unit);
                break;
        }
    }

    /// <summary>
    /// Removes a dead unit from allUnits and its team list, then updates objectives and counters by
    /// team. Player deaths fail survival objectives and, when too few player units remain,
    /// team-attack objectives. Enemy deaths keep UnitTurn aligned and can complete kill objectives.
    /// Obstacle deaths can drop an item and drive obstacle objectives.
    /// </summary>
    public void OnUnitDeath(Unit unit)
    {
        allUnits.Remove(unit);

        switch (unit.team)
        {
            case Team.Player:
                // Quest Objectives - Unit Alive
                if (Objectives.TryGetObjective(ObjectiveType.DontLoseAnyUnits, out Objective p1d))
                    Objectives.TryToCompleteObjective(p1d, false);
                // Quest Objectives - Unit Alive
                if (Objectives.TryGetObjective(ObjectiveType.DontLoseTargetUnit, out Objective p2d))
                    if (p2d.unitHash == unit.hash)
                        Objectives.TryToCompleteObjective(p2d, false);

                playerUnits.Remove(unit);

                // left the trigger here because of the quest objectives null check
                // Quest Objectives - Team Attack
                if (Objectives.TryGetObjective(ObjectiveType.DefeatAnEnemyWithATeamAttack, out Objective o) && playerUnits.Count < 2)
                    Objectives.TryToCompleteObjective(o, false);
                if (Objectives.TryGetObjective(ObjectiveType.DefeatTheTargetEnemyWithATeamAttack, out o) && playerUnits.Count < 2)
                    Objectives.TryToCompleteObjective(o, false);
                if (Objectives.TryGetObjective(ObjectiveType.PerformATeamAttack, out o) && playerUnits.Count < 2)
                    Objectives.TryToCompleteObjective(o, false);
                if (Objectives.TryGetObjective(ObjectiveType.PerformATeamAttackAgainstASleepingEnemy, out o) && playerUnits.Count < 2)
                    Objectives.TryToCompleteObjective(o, false);
                if (Objectives.TryGetObjective(ObjectiveType.PerformATeamAttackWithMultipleUnits, out o) && playerUnits.Count < o.amount)
                    Objectives.TryToCompleteObjective(o, false);
                if (Objectives.TryGetObjective(ObjectiveType.WinTheBattleWithAMultiUnitTeamAttack, out o) && playerUnits.Count < o.amount)
                    Objectives.TryToCompleteObjective(o, false);
                break;

            case Team.Enemy:
                // Only kills made during the player phase count toward the EnemiesDefeated
                // achievement.
                if (IsPlayerPhase)
                    enemiesKilled++;

                // Check if unit is before active unit. If so then UnitTurn -= 1;
                // If the killed enemy is before the Active unit in terms of turn, the Active unit needs to know this
                if (IsEnemyPhase && enemyUnits.IndexOf(unit) <= UnitTurn)
                {
                    UnitTurn--;

                    BattleScreen.Instance.unitArrow.HideArrow();
                    GridHighlighter.Instance.HideActiveUnitParticles();
                }

                enemyUnits.Remove(unit);

                // Quest Objectives - Unit Kill
                if (Objectives.TryGetObjective(ObjectiveType.DefeatAnEnemyBeforeAlertingOthers, out Objective alert))
                    Objectives.TryToCompleteObjective(alert, true);

                // Quest Objectives - Unit
                if (enemyUnits.Count == 0 && Objectives.TryGetObjective(ObjectiveType.DefeatAllEnemies, out Objective e))
                    Objectives.TryToCompleteObjective(e, true);
                // Quest Objectives - Unit before Any Other
                if (enemyUnits.Count == 1 && Objectives.TryGetObjective(ObjectiveType.DefeatAllEnemiesBeforeTheTarget, out Objective f))
                    if (enemyUnits[0].hash == f.unitHash)
                        Objectives.TryToCompleteObjective(f, true);

                // Quest Objectives - Unit Kill
                if (Objectives.TryGetObjective(ObjectiveType.BackstabTheTargetEnemy, out Objective p1b))
                    if (enemyUnits.Find(u => u.hash == p1b.unitHash) == null)
                        Objectives.TryToCompleteObjective(p1b, false);

                if (GameManager.CogniEnabled) Instantiate(ResourcesLibrary.Instance.cogniEffect, unit.transform.position, DCVariables.RightRotation);

                break;

            case Team.Neutral:
                if (unit is Obstacle obstacle)
                {
                    if (IsPlayerPhase)
                    {
                        obstaclesDestroyed++;
                    }
                    if (playingTeam == Team.Player && GameManager.CogniEnabled)
                    {
                        // Weighted random drop. Example: drop chances 30 and 70 give maxDrop 100;
                        // r = 45 fails the first check (45 > 30) and passes the second (45 <=
                        // 100), so the second item drops. At most one item drops per obstacle.
                        int maxDrop = 0;
                        obstacle.itemDrops.ForEach(drop => maxDrop += drop.dropChance);
                        int r = UnityEngine.Random.Range(0, maxDrop);

                        int accumulatedChance = 0;
                        foreach (ItemDrop drop in obstacle.itemDrops)
                        {
                            accumulatedChance += drop.dropChance;
                            if (r <= accumulatedChance)
                            {
                                BattleScreen.Instance.ShowItem(unit, drop.item);
                                inventory.AddItem(drop.item, 1);
                                // Quest Objectives - Item from Obstacles
                                objectiveItemsAcquired++;
                                if (Objectives.TryGetObjective(ObjectiveType.CollectAnItemFromObstacles, out Objective g))
                                    Objectives.TryToCompleteObjective(g, true);
                                if (Objectives.TryGetObjective(ObjectiveType.CollectMultipleItemsFromObstacles, out Objective h) && objectiveItemsAcquired >= h.amount)
                                    Objectives.TryToCompleteObjective(h, true);
                                break;
                            }
                        }
                    }

                    // Removed before the obstacle objectives below, so the counts and lookups see
                    // only obstacles still standing.
                    neutralUnits.Remove(obstacle);

                    // Quest Objectives - Obstacle
                    if (Objectives.TryGetObjective(ObjectiveType.DestroyAllObstacles, out Objective i))
                        if (neutralUnits.Count == 0)
                            Objectives.TryToCompleteObjective(i, true);
                    if (Objectives.TryGetObjective(ObjectiveType.DestroyTheTargetObstacle, out Objective j))
                        if (j.unitHash == obstacle.hash)
                            Objectives.TryToCompleteObjective(j, true);
                    if (Objectives.TryGetObjective(ObjectiveType.DestroyAllObstaclesOfType, out Objective k))
                        if (neutralUnits.Find(u => u.hash == k.unitHash) == null)
                            Objectives.TryToCompleteObjective(k, true);
                    // This counter is also advanced by the of-type objective below.
                    if (Objectives.TryGetObjective(ObjectiveType.DestroyXObstacles, out Objective l))
                    {
                        objectiveObstaclesDestroyed++;
                        if (objectiveObstaclesDestroyed >= l.amount)
                            Objectives.TryToCompleteObjective(l, true);
                    }
                    if (Objectives.TryGetObjective(ObjectiveType.DestroyXObstaclesOfType, out Objective m))
                    {
                        if (m.unitHash == obstacle.hash)
                        {
                            objectiveObstaclesDestroyed++;
                            if (objectiveObstaclesDestroyed >= m.amount)
                                Objectives.TryToCompleteObjective(m, true);
                        }
                    }
                    // The objective fails when the target obstacle is no longer among the neutral
                    // units.
                    if (Objectives.TryGetObjective(ObjectiveType.DamageAnEnemyWithTheTargetObstacle, out Objective n))
                        if (neutralUnits.Find(u => u.hash == n.unitHash) == null)
                            Objectives.TryToCompleteObjective(n, false);
                }
                break;
        }
    }

    /// <summary>
    /// Marks the game Unpausable for the whole sequence and waits two seconds after stopping the
    /// music. Pre-victory events take the place of the victory screen when the battle defines any.
    /// </summary>
    IEnumerator VictoryRoutine()
    {
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Unpausable);

        AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.StopMusic);


        yield return YieldReturns.twoSeconds;

        AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.BattleEnded);

        if (preVictoryEvents.events.Length != 0)
            preVictoryEvents.Execute();
        else
            AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.ShowVictoryScreen);

        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Unpausable);
    }

    /// <summary>
    /// Rewards are collected first, the objectives that can only be confirmed at the end of a
    /// battle succeed, and the victory screen is prepared before the victory routine starts.
    /// </summary>
    private void OnPlayerVictory()
    {
        rewards.AddRewards(ActiveBattle);

        // Quest Objectives - Hazard By Time
        if (Objectives.TryGetObjective(ObjectiveType.DontLoseAnyUnits, out Objective a))
            Objectives.TryToCompleteObjective(a, true);
        // Quest Objectives - Hazard By Time
        if (Objectives.TryGetObjective(ObjectiveType.DontLoseTargetUnit, out Objective b))
            Objectives.TryToCompleteObjective(b, true);
        // Quest Objectives - Hazard By Hit
        if (Objectives.TryGetObjective(ObjectiveType.DontTakeAnyDamage, out Objective c))
            Objectives.TryToCompleteObjective(c, true);
        if (Objectives.TryGetObjective(ObjectiveType.DontTakeDamageFromAnObstacle, out c))
            Objectives.TryToCompleteObjective(c, true);
        if (Objectives.TryGetObjective(ObjectiveType.DontTakeDamageFromATileEffect, out c))
            Objectives.TryToCompleteObjective(c, true);
        if (Objectives.TryGetObjective(ObjectiveType.DontTakeDamageFromTheTargetHazard, out c))
            Objectives.TryToCompleteObjective(c, true);
        if (Objectives.TryGetObjective(ObjectiveType.DontTakeDamageByAnEnemyPackAttack, out c))
            Objectives.TryToCompleteObjective(c, true);
        // Quest Objectives - Special
        if (Objectives.TryGetObjective(ObjectiveType.PreventSpectresFromSpawning, out Objective d))
            Objectives.TryToCompleteObjective(d, true);

        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.PrepareVictoryScreen, rewards, victoryEvents, false);

        StartCoroutine(VictoryRoutine());
    }

    /// <summary>
    /// Reports this battle's kill and obstacle counts as achievements, then applies the inventory
    /// rewards gathered by OnPlayerVictory.
    /// </summary>
    public void ApplyBattleRewards()
    {
        AbstractMessenger<AchievementMessages>.Broadcast(AchievementMessages.EnemiesDefeated, enemiesKilled);
        AbstractMessenger<AchievementMessages>.Broadcast(AchievementMessages.ObstaclesDestroyed, obstaclesDestroyed);

        rewards.ApplyInventoryRewards();
    }

    private void OnPlayerDefeat()
    {
        // Rewards collected so far are discarded on defeat.
        rewards.Clear();

        StartCoroutine(DefeatRoutine());
    }

    /// <summary>
    /// Same shape as VictoryRoutine with a 1.5 second wait and a defeat clip; defeat events take
    /// the place of the game-over screen when the battle defines any.
    /// </summary>
    IEnumerator DefeatRoutine()
    {
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Unpausable);
        AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.BattleEnded);

        AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.StopMusic);
        AudioManager.PlayClip(defeatAudioClip, true, 1.0f);


        yield return new WaitForSeconds(1.5f);

        if (defeatEvents.events.Length != 0)
            defeatEvents.Execute();
        else
            GameOverScreen.Instance.Show();

        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Unpausable);
    }

    /// <summary>
    /// True when the unit carries any of the whole-unit statuses listed in lookAtStatusEffects.
    /// </summary>
    bool ShouldLookAtUnitStatusEffects(Unit unit)
    {
        return unit.statusEffects.ContainsAnyOf(lookAtStatusEffects);
    }

    /// <summary>
    /// Stores the speed flag sent with ChangeBattleSpeed; the Speeding property reads it.
    /// </summary>
    private void OnBattleSpeedChanged(bool isSpedUp)
    {
        isSpeeding = isSpedUp;
    }


}
