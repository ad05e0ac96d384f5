using UnityEngine;

/// <summary>
/// Extension methods for the grid's tiles.
/// </summary>
public static class TileExtensionMethods
{
    /// <summary>
    /// Number of steps between two tiles along the grid axes.
    /// </summary>
    public static int DistanceTo(this Tile tile, Tile other)
    {
        Vector2 delta = other.Coordinates - tile.Coordinates;
        return Mathf.RoundToInt(Mathf.Abs(delta.x) + Mathf.Abs(delta.y));
    }

    /// <summary>
    /// The look direction that points from this tile towards the other one.
    /// </summary>
    public static LookDirection GetDirection(this Tile tile, Tile other)
    {
        return (other.Coordinates - tile.Coordinates).ToLookDirection();
    }
}
