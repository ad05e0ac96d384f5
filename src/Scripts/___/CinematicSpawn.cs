/*
 * Serialized description of one cinematic actor read by CinematicManager.SpawnUnits. A Unit spawn
 * uses a party or factory unit with style, facing, effects and grouping. An Object spawn
 * instantiates spawnObject at coordinates plus offset.
 */
using System;
using UnityEngine;

[Serializable]
public class CinematicSpawn
{
    public enum SpawnType
    {
        Unit,
        Object
    }

    public SpawnType spawnType;
    public MovementStyle movementStyle;

    public GameObject spawnObject;
    /// <summary>
    /// Key that actions use to find this actor; it also matches the battle unit spawn when
    /// isFromBattle is set.
    /// </summary>
    public int spawnHash;
    /// <summary>
    /// Values above 0 put the unit in an Unaware enemy group shared with other spawns of the same
    /// index; 0 means no group.
    /// </summary>
    public int groupIndex;

    public bool isFromBattle;
    public bool startActive;
    /// <summary>
    /// Only checked for player-team units.
    /// </summary>
    public bool mustBeInParty;

    public Vector2 coordinates;
    /// <summary>
    /// Added to the world position only for Object spawns.
    /// </summary>
    public Vector3 offset;

    public LookDirection lookDirection;
    /// <summary>
    /// Read only when useObjectRotation is false.
    /// </summary>
    public bool facingRight = true;
    public bool useObjectRotation = true;
}
