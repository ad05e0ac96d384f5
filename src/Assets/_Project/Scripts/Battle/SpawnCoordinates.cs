/*
 * Serializable spawn data for battles: a grid coordinate plus facing. UnitSpawn extends it with a
 * prefab, a group index and starting status effects, and EffectSpawn extends it with a tile
 * effect. The extension methods look up spawns by tile or turn a spawn list into grid tiles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SpawnCoordinates
{
    public Vector2 coordinates;
    public LookDirection lookDirection;

    public SpawnCoordinates()
    {
    }

    /// <summary>
    /// lookDirection keeps its enum default here; the full constructor sets it.
    /// </summary>
    public SpawnCoordinates(Vector2 coordinates)
    {
        this.coordinates = coordinates;
    }

    /// <param name="coordinates">Coordinates of the spawn.</param>
    /// <param name="lookDirection">
    /// The look direction of the unit that will spawn on this location. When None, use the unit's default
    /// look direction.
    /// </param>
    public SpawnCoordinates(Vector2 coordinates, LookDirection lookDirection)
        : this(coordinates)
    {
        this.lookDirection = lookDirection;
    }
}

[Serializable]
public class UnitSpawn : SpawnCoordinates
{
    public int spawnHash;
    /// <summary>
    /// BattleSetup puts enemies whose groupIndex is above zero into a shared EnemyGroup per index
    /// and starts them Unaware. Zero or negative means ungrouped.
    /// </summary>
    public int groupIndex;
    public Unit unitPrefab;
    public List<StatusEffect> startEffects = new List<StatusEffect>();
}

[Serializable]
public class EffectSpawn : SpawnCoordinates
{
    public TileEffect effect;

    public EffectSpawn(TileEffect effect, Vector2 coordinates)
        : base(coordinates)
    {
        this.effect = effect;
    }
}

/// <summary>
/// List&lt;T&gt; is not covariant, so these extensions work on a List&lt;SpawnCoordinates&gt;, not
/// a List&lt;UnitSpawn&gt; or List&lt;EffectSpawn&gt;.
/// </summary>
public static class SpawnCoordinatesExtensionMethods
{
    /// <summary>
    /// Unity's Vector2 equality is approximate, so near-equal float coordinates still match a tile.
    /// </summary>
    public static bool HasSpawnOnTile(this List<SpawnCoordinates> list, Tile tile) =>
        list.Find(spawn => spawn.coordinates == tile.Coordinates) != null;

    /// <summary>
    /// Returns the first spawn on the tile, or null if there is none.
    /// </summary>
    public static SpawnCoordinates GetSpawnForTile(this List<SpawnCoordinates> list, Tile tile) =>
        list.Find(spawn => spawn.coordinates == tile.Coordinates);

    public static List<Tile> GetTiles(this List<SpawnCoordinates> list)
    {
        var tiles = new List<Tile>(list.Count);

        for (int i = 0; i < list.Count; i++)
        {
            // One Grid.GetTile result is added per spawn, keeping the list's order and count.
            tiles.Add(Grid.GetTile(list[i].coordinates));
        }

        return tiles;
    }
}
