using UnityEngine;

/// <summary>
/// Edge and corner points of world-space bounds. The z component is dropped when converting to
/// Vector2.
/// </summary>
public static class ColliderExtensionMethods
{
    #region BoxCollider2D

    /// <summary> Returns the center of the collider </summary>
    /// <param name="collider"> the collider </param>
    public static Vector2 Center(this BoxCollider2D collider)
    {
        // Collider bounds are the world-space axis-aligned box, so rotation of the collider is not
        // reflected.
        return collider.bounds.center;
    }

    /// <summary> Top point </summary>
    public static Vector2 Top(this BoxCollider2D collider)
    {
        // Midpoint of the top edge: the centre plus half the height.
        return collider.bounds.center + new Vector3(0f, collider.bounds.extents.y);
    }

    /// <summary> Bottom point </summary>
    public static Vector2 Bottom(this BoxCollider2D collider)
    {
        return collider.bounds.center - new Vector3(0f, collider.bounds.extents.y);
    }

    /// <summary> 
    /// Returns a point along the bottom of the bounds 
    /// </summary>
    public static Vector2 BottomPoint(this BoxCollider2D collider, float t)
    {
        // t is a fraction of the width from the left edge. 0 gives bottom-left, 1 gives
        // bottom-right. With min x -2 and width 4, t 0.25 gives x -1. t is not clamped.
        return collider.bounds.min + new Vector3(collider.bounds.size.x * t, 0f);
    }


    /// <summary>Top left</summary>
    public static Vector2 TopLeft(this BoxCollider2D collider)
    {
        // Corners are the centre offset by the half extents, with signs choosing the quadrant.
        return collider.bounds.center + new Vector3(-collider.bounds.extents.x, collider.bounds.extents.y);
    }
    /// <summary>Top right</summary>
    public static Vector2 TopRight(this BoxCollider2D collider)
    {
        return collider.bounds.center + new Vector3(collider.bounds.extents.x, collider.bounds.extents.y);
    }
    /// <summary>Bottom left</summary>
    public static Vector2 BottomLeft(this BoxCollider2D collider)
    {
        return collider.bounds.center + new Vector3(-collider.bounds.extents.x, -collider.bounds.extents.y);
    }
    /// <summary>Bottom right</summary>
    public static Vector2 BottomRight(this BoxCollider2D collider)
    {
        return collider.bounds.center + new Vector3(collider.bounds.extents.x, -collider.bounds.extents.y);
    }
    #endregion

    #region Bounds Extension Methods  

    /// <summary>Top point</summary>
    public static Vector2 Top(this Bounds bounds)
    {
        // Same maths as the BoxCollider2D versions, for any Bounds.
        return bounds.center + new Vector3(0f, bounds.extents.y);
    }

    /// <summary>Bottom point</summary>
    public static Vector2 Bottom(this Bounds bounds)
    {
        return bounds.center - new Vector3(0f, bounds.extents.y);
    }

    /// <summary>
    /// Returns a point along the bottom of the bounds
    /// </summary>
    public static Vector2 BottomPoint(this Bounds bounds, float t)
    {
        // Same t rule as the collider version: unclamped, measured from min.x.
        return bounds.min + new Vector3(bounds.size.x * t, 0f);
    }

    /// <summary>Top left</summary>
    public static Vector2 TopLeft(this Bounds bounds)
    {
        return bounds.center + new Vector3(-bounds.extents.x, bounds.extents.y);
    }

    /// <summary>Top right</summary>
    public static Vector2 TopRight(this Bounds bounds)
    {
        return bounds.center + new Vector3(bounds.extents.x, bounds.extents.y);
    }

    /// <summary>Bottom left</summary>
    public static Vector2 BottomLeft(this Bounds bounds)
    {
        return bounds.center + new Vector3(-bounds.extents.x, -bounds.extents.y);
    }

    /// <summary>Bottom right</summary>
    public static Vector2 BottomRight(this Bounds bounds)
    {
        return bounds.center + new Vector3(bounds.extents.x, -bounds.extents.y);
    }
    #endregion
}
