using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Battle related data that is shared between multiple scripts.
/// </summary>
[RequireComponent(typeof(SharedBattleData))]
public class SharedBattleData : MonoBehaviour
{
    /// <summary>
    /// Created on first access to Instance. Every static property goes through Instance, so reading
    /// any of them creates the object if none exists.
    /// </summary>
    private static SharedBattleData instance;

    /// <summary>
    /// Holds the battle rewards. Saved at the end of the battle and distributed among the player party at the end.
    /// </summary>
    [SerializeField]
    private Rewards rewards;

    /// <summary>
    /// The unit lists are handed out by reference, so callers change them in place.
    /// </summary>
    [SerializeField]
    private List<Unit> allUnits = new List<Unit>();
    [SerializeField]
    private List<Unit> playerUnits = new List<Unit>();
    [SerializeField]
    private List<Unit> enemyUnits = new List<Unit>();

    [SerializeField]
    private Unit activeUnit;
    [SerializeField]
    private Unit inspectedUnit;
    [SerializeField]
    private Tile hoveredTile;
    [SerializeField]
    private Skill selectedSkill;
    [SerializeField]
    private Item selectedItem;
    [SerializeField]
    private Battle activeBattle;
    [SerializeField]
    private ActionType selectedAction;
    [SerializeField]
    private BattleStates battlePhase;

    private void Awake()
    {
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillLoadGame, OnWillLoadGame);
    }

    private void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillLoadGame, OnWillLoadGame);
    }

    /// <summary>
    /// Resets everything so a loaded game sees no units, selections, rewards or battle from before.
    /// </summary>
    private void OnWillLoadGame()
    {
        rewards.Clear();
        activeUnit = null;
        inspectedUnit = null;
        allUnits.Clear();
        playerUnits.Clear();
        enemyUnits.Clear();
        hoveredTile = null;
        selectedSkill = null;
        selectedItem = null;
        activeBattle = null;
        selectedAction = ActionType.None;
        battlePhase = BattleStates.Setup;
    }

    public static SharedBattleData Instance
    {
        get
        {
            // Unity's null check also treats a destroyed instance as null, so a new one is created
            // in its place.
            if (instance == null)
            {
                var gameObject = new GameObject("SharedBattleData", typeof(SharedBattleData));
                instance = gameObject.GetComponent<SharedBattleData>();
                // Keeps the data alive across scene loads.
                DontDestroyOnLoad(gameObject);
            }

            return instance;
        }
    }

    public static Tile HoveredTile
    {
        get => Instance.hoveredTile;
        set => Instance.hoveredTile = value;
    }

    public static Item SelectedItem
    {
        get => Instance.selectedItem;
        set
        {
            Instance.selectedItem = value;
            BattleMessenger.Broadcast(BattleMessages.PlayerSelectedItem, value);
        }
    }

    public static ActionType SelectedAction
    {
        get => Instance.selectedAction;
        set
        {
            Instance.selectedAction = value;
            BattleMessenger.Broadcast(BattleMessages.PlayerActionChanged, SelectedAction);
        }
    }

    public static Skill SelectedSkill
    {
        get => Instance.selectedSkill;
        set
        {
            Instance.selectedSkill = value;
            // A null or destroyed skill is stored without a broadcast. ActiveUnit works the same
            // way.
            if (value) BattleMessenger.Broadcast(BattleMessages.PlayerSelectedSkill, value);
        }
    }

    /// <summary>
    /// The unit that is currently moving, attacking or performing actions. Different from the selected unit, as the unit
    /// stats panel can be displaying a unit without it being the one performing an action.
    /// </summary>
    /// <value>Get and sets the active unit value.</value>
    public static Unit ActiveUnit
    {
        get => Instance.activeUnit;
        set
        {
            Instance.activeUnit = value;
            if (value) BattleMessenger.Broadcast(BattleMessages.ActiveUnitChanged, value);
        }
    }

    /// <summary>
    /// The unit that is being displayed in the unit stats panel.
    /// </summary>
    /// <value>Get and sets the inspected unit value.</value>
    public static Unit InspectedUnit
    {
        get => Instance.inspectedUnit;
        set
        {
            // Broadcasts only on change, so setting the same unit again does not notify listeners.
            if (Instance.inspectedUnit != value)
            {
                Instance.inspectedUnit = value;
                BattleMessenger.Broadcast(BattleMessages.InspectedUnitChanged, value);
            }
            else
            {
                Instance.inspectedUnit = value;
            }
        }
    }

    /// <summary>
    /// The battle asset that holds information about the current battle.
    /// </summary>
    /// <value>Get and sets the battle asset instance value.</value>
    public static Battle ActiveBattle
    {
        get => Instance.activeBattle;
        set
        {
            // Any battle assignment, even the same battle, discards the current rewards. Handlers
            // of ActiveBattleChanged then see empty rewards.
            Rewards = new Rewards();
            Instance.activeBattle = value;
            BattleMessenger.Broadcast(BattleMessages.ActiveBattleChanged, value);
        }
    }

    public static BattleStates BattlePhase
    {
        get => Instance.battlePhase;
        // Unlike the other setters, this one broadcasts nothing.
        set => Instance.battlePhase = value;
    }

    public static Rewards Rewards
    {
        get => Instance.rewards;
        set => Instance.rewards = value;
    }

    public static List<Unit> AllUnits
    {
        get => Instance.allUnits;
        set => Instance.allUnits = value;
    }

    public static List<Unit> PlayerUnits
    {
        get => Instance.playerUnits;
        set => Instance.playerUnits = value;
    }

    public static List<Unit> EnemyUnits
    {
        get => Instance.enemyUnits;
        set => Instance.enemyUnits = value;
    }
}
