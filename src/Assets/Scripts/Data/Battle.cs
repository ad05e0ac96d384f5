/*
 * Asset that holds the data for one battle: its scene, rewards, win condition, objectives, the
 * unit, obstacle, effect and player spawn lists, and the defeat, victory and pre-victory event
 * collections.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Battle", menuName = "Scriptable Objects/Battle")]
public class Battle : ScriptableObject
{
    public string sceneName;
    public int experience;
    public int cogni;
    public bool isAmbush;
    public bool shortUnaware;
    public Unit targetUnit;
    /// <summary>
    /// These three event collections are kept out of the default Inspector but are still serialized
    /// with the asset.
    /// </summary>
    [HideInInspector] public EventCollection DefeatEventCollection;
    [HideInInspector] public EventCollection VictoryEventCollection;
    [HideInInspector] public EventCollection PreVictoryEventCollection;
    /// <summary>
    /// A newly created asset starts with the KillAllEnemies win condition.
    /// </summary>
    public WinCondition winCondition = WinCondition.KillAllEnemies;
    public List<Objective> objectives = new List<Objective>();
    public List<ItemReward> itemRewards = new List<ItemReward>();
    public List<UnitSpawn> unitSpawns = new List<UnitSpawn>();
    public List<UnitSpawn> obstacleSpawns = new List<UnitSpawn>();
    public List<EffectSpawn> effectSpawns = new List<EffectSpawn>();
    public List<SpawnCoordinates> playerSpawns = new List<SpawnCoordinates>();
}
