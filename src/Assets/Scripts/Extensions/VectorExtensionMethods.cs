using UnityEngine;

/// <summary>
/// Extension methods for grid coordinates and directions held in a Vector2 (x along world x, y along world z).
/// </summary>
public static class VectorExtensionMethods
{
    /// <summary>
    /// The world position of the coordinates: the tile's position, or off the grid, the point the grid's transform puts them at (one unit per tile).
    /// </summary>
    public static Vector3 CoordinatesToWorldPosition(this Vector2 coordinates)
    {
        if (Grid.GetTile(coordinates, out Tile tile))
            return tile.transform.position;

        return Grid.Instance.transform.TransformPoint(new Vector3(coordinates.x, 0f, coordinates.y));
    }

    /// <summary>
    /// Turns a direction on the screen into the grid step it points at: the camera looks along the grid's diagonal (45 degrees).
    /// </summary>
    public static Vector2 TranslateToGridSpace(this Vector2 direction)
    {
        Vector2 rotated = Quaternion.Euler(0f, 0f, -45f) * direction;
        if (Mathf.Abs(rotated.x) >= Mathf.Abs(rotated.y))
            return new Vector2(Mathf.Sign(rotated.x), 0f);

        return new Vector2(0f, Mathf.Sign(rotated.y));
    }

    /// <summary>
    /// The look direction closest to a grid direction.
    /// </summary>
    public static LookDirection ToLookDirection(this Vector2 direction)
    {
        if (Mathf.Abs(direction.x) >= Mathf.Abs(direction.y))
            return direction.x > 0f ? LookDirection.Right : LookDirection.Left;

        return direction.y > 0f ? LookDirection.Up : LookDirection.Down;
    }

    /// <summary>
    /// A grid direction as a world direction on the ground plane.
    /// </summary>
    public static Vector3 GridDirectionToWorldDirection(this Vector2 direction)
    {
        return new Vector3(direction.x, 0f, direction.y);
    }
}
