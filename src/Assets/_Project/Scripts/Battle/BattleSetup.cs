using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// MonoBehaviour that is used to load a battle scene, setup the battle according to the parameters with a Battle
/// asset, and immediately starting the battle.
/// </summary>
public class BattleSetup : MonoBehaviour
{
    /// <summary>
    /// Keyed by spawn groupIndex. Holds groups only for the battle being set up.
    /// </summary>
    private Dictionary<int, EnemyGroup> enemyGroups = new Dictionary<int, EnemyGroup>(4);
    private BattleIntro battleIntro;
    private BattleManager battleManager;
    private AudioClip battleMusicClip;

    /// <summary>
    /// Handlers are added here and removed in OnDestroy, so a destroyed setup never receives
    /// restart or start messages.
    /// </summary>
    private void Awake()
    {
        BattleMessenger.AddHandler(BattleMessages.RestartBattle, ReSetupBattle);
        BattleMessenger.AddHandler(BattleMessages.BattleStarted, SaveBattleMusic);
    }

    /// <summary>
    /// The singletons are cached in Start. Calling LoadAndStartBattle or SetupBattle before Start
    /// would use null references.
    /// </summary>
    private void Start()
    {
        battleIntro = BattleIntro.Instance;
        battleManager = BattleManager.Instance;
    }

    private void OnDestroy()
    {
        BattleMessenger.RemoveHandler(BattleMessages.RestartBattle, ReSetupBattle);
        BattleMessenger.RemoveHandler(BattleMessages.BattleStarted, SaveBattleMusic);
    }

    /// <param name="battle">Battle that will be loaded and started.</param>
    public void LoadAndStartBattle(Battle battle)
    {
        // Spawning runs in the first callback and the intro in the second. An ambush skips the
        // setup animation and goes straight to the battle start animation.
        SceneController.Instance.FadeAndLoadScene(battle.sceneName, () => { SetupBattle(battle); }, () =>
        {
            if (battle.isAmbush)
            {
                battleIntro.PlayBattleStartAnim();
            }
            else
            {
                battleIntro.PlaySetupAnim();
            }
        });
    }

    /// <param name="battle">Battle that will be loaded and started.</param>
    /// <param name="hideGrid">
    /// Should the grid be hidden? By default it's visible, but this can be changed for cinematic
    /// purposes.
    /// </param>
    public void SetupBattle(Battle battle, bool hideGrid = false)
    {
        // Without this, a restarted battle would add its units to the groups of the previous
        // attempt.
        enemyGroups.Clear();

        SpawnBattleUnits(battle);

        SpawnObstacleUnits(battle);

        SpawnPlayerUnits(battle);

        SpawnEffects(battle);

        battleManager.ActiveBattle = battle;

        if (hideGrid)
        {
            Grid.Hide();
        }
    }

    public void SpawnPlayerUnits(Battle battle)
    {
        PartyManager party = PartyManager.Instance;

        // playerSpawns must have at least PartySize entries, or indexing it throws.
        for (int i = 0; i < party.PartySize; i++)
        {
            SpawnCoordinates spawn = battle.playerSpawns[i];
            Unit unit = party.GetUnit(i);
            unit.gameObject.SetActive(true);
            unit.SetOnSpawn(spawn);
            battleManager.AddUnit(unit);
        }
    }

    public void SpawnBattleUnits(Battle battle)
    {
        for (int i = 0; i < battle.unitSpawns.Count; i++)
        {
            UnitSpawn spawn = battle.unitSpawns[i];
            Unit unit = UnitFactory.CreateUnit(spawn.unitPrefab);
            unit.team = Team.Enemy;

            // Start effects are applied before SetOnSpawn and AddUnit.
            foreach (var startEffect in spawn.startEffects)
            {
                DamageManager.AddEffect(unit, new StatusEffect(startEffect.type, startEffect.duration,
                    startEffect.permanent));
            }

            // A groupIndex of zero or below means the unit has no group and does not start
            // Unaware. Unaware lasts 2 when shortUnaware is set, otherwise 3.
            if (spawn.groupIndex > 0)
            {
                DamageManager.AddEffect(unit, new StatusEffect(StatusEffectType.Unaware,
                    battle.shortUnaware ? 2 : 3, false));

                // The first unit with a given index creates the group, and later units with that
                // index join it.
                if (enemyGroups.TryGetValue(spawn.groupIndex, out var group))
                {
                    group.AddUnit(unit);
                }
                else
                {
                    group = new EnemyGroup();
                    group.AddUnit(unit);
                    enemyGroups.Add(spawn.groupIndex, group);
                }
            }

            unit.SetOnSpawn(spawn);
            battleManager.AddUnit(unit);
        }
    }

    public void SpawnObstacleUnits(Battle battle)
    {
        for (int i = 0; i < battle.obstacleSpawns.Count; i++)
        {
            UnitSpawn spawn = battle.obstacleSpawns[i];
            Unit unit = UnitFactory.CreateUnit(spawn.unitPrefab);
            unit.team = Team.Neutral;
            unit.SetOnSpawn(spawn);
            battleManager.AddUnit(unit);
        }
    }

    public void SpawnEffects(Battle battle)
    {
        for (int i = 0; i < battle.effectSpawns.Count; i++)
        {
            EffectSpawn spawn = battle.effectSpawns[i];

            // Each spawn gets its own copy of the effect asset, so changing it leaves the asset
            // untouched.
            TileEffect effect = Instantiate(spawn.effect);
            effect.team = Team.Neutral;
            effect.duration = 0;
            Grid.GetTile(spawn.coordinates).SetEffect(effect);
            battleManager.tileEffects.Add(effect);
        }
    }

    /// <summary>
    /// Saves the battle music clip so that it can be replayed when the battle is restarted, even when the music is changed in a
    /// scripted action.
    /// </summary>
    private void SaveBattleMusic()
    {
        // Battle music is played through the audio manager, which has the clip reference.
        battleMusicClip = Singleton<AudioManager>.Instance.MusicClip;
    }

    /// <summary>
    /// Replays the clip saved at BattleStarted, then reloads the active battle. The clip is null if
    /// BattleStarted has never been received.
    /// </summary>
    public void ReSetupBattle()
    {
        AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.PlayMusic, battleMusicClip, true);
        LoadAndStartBattle(battleManager.ActiveBattle);
    }
}
