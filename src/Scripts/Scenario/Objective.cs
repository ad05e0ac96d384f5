using System;
using UnityEngine;

/// <summary>
/// An objective for a battle.
/// This can be completed, in which case a reward is added to the player.
/// </summary>
[Serializable]
public class Objective
{
    /// <summary>
    /// True once either flag is set. Both flags are left out of serialization and reset when
    /// objectives are loaded.
    /// </summary>
    public bool Completed => successful || failed;
    public ObjectiveType type;
    public int experience;
    public int cogni;
    public int amount;
    [NonSerialized] public bool successful;
    [NonSerialized] public bool failed;

    public int unitHash;
    public int obstacleHash;
    public int tileEffectHash;
    public int environmentActionHash;

    [HideInInspector] public string unitNameKey;
    [HideInInspector] public string obstacleNameKey;
    [HideInInspector] public string tileEffectNameKey;
    [HideInInspector] public string environmentActionNameKey;

    public void UpdateHashes()
    {
    }
}
