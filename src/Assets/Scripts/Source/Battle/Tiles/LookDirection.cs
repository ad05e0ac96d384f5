/*
 * Four grid facings plus extension methods that convert between them and vectors. The enum order
 * Up, Right, Down, Left runs clockwise. Two vector spaces are used: ToWorldDirection and
 * AsWorldDirection map Up to +Z on the horizontal XZ plane, while ToVector3, ToVector2 and
 * AsGridDirection map Up to +Y. Default branches are reached only by values outside the four named
 * members, such as an integer cast, and each method picks its own fallback.
 */
using UnityEngine;

public enum LookDirection
{
    Up,
    Right,
    Down,
    Left
}

public static class LookDirectionExtensionMethods
{
    /// <summary>
    /// Up → Right → Down → Left → Up; an unnamed value falls back to Up.
    /// </summary>
    public static LookDirection RotateClockwise(this LookDirection lookDirection)
    {
        switch (lookDirection)
        {
            case LookDirection.Up:
                return LookDirection.Right;
            case LookDirection.Right:
                return LookDirection.Down;
            case LookDirection.Down:
                return LookDirection.Left;
            case LookDirection.Left:
                return LookDirection.Up;

            default:
                return LookDirection.Up;
        }
    }

    /// <summary>
    /// Reverse of RotateClockwise: Up → Left → Down → Right → Up.
    /// </summary>
    public static LookDirection RotateCounterClockwise(this LookDirection lookDirection)
    {
        switch (lookDirection)
        {
            case LookDirection.Up:
                return LookDirection.Left;
            case LookDirection.Right:
                return LookDirection.Up;
            case LookDirection.Down:
                return LookDirection.Right;
            case LookDirection.Left:
                return LookDirection.Down;
        }

        return LookDirection.Up;
    }

    /// <summary>
    /// Same mapping as AsWorldDirection, using Vector3 constants; Up is forward (+Z), not
    /// Vector3.up.
    /// </summary>
    public static Vector3 ToWorldDirection(this LookDirection lookDirection)
    {
        switch (lookDirection)
        {
            case LookDirection.Up:
                return Vector3.forward;
            case LookDirection.Right:
                return Vector3.right;
            case LookDirection.Down:
                return Vector3.back;
            case LookDirection.Left:
                return Vector3.left;

            default:
                return Vector3.zero;
        }
    }

    /// <summary>
    /// XY mapping where Up is (0,1,0), unlike ToWorldDirection.
    /// </summary>
    public static Vector3 ToVector3(this LookDirection lookDirection)
    {
        switch (lookDirection)
        {
            case LookDirection.Up:
                return Vector3.up;
            case LookDirection.Right:
                return Vector3.right;
            case LookDirection.Down:
                return Vector3.down;
            case LookDirection.Left:
                return Vector3.left;

            default:
                return Vector3.zero;
        }
    }

    public static Vector2 ToVector2(this LookDirection lookDirection)
    {
        switch (lookDirection)
        {
            case LookDirection.Up:
                return Vector2.up;
            case LookDirection.Right:
                return Vector2.right;
            case LookDirection.Down:
                return Vector2.down;
            case LookDirection.Left:
                return Vector2.left;

            default:
                return Vector2.zero;
        }
    }

    /// <summary>
    /// Identical mapping to ToVector2.
    /// </summary>
    public static Vector2 AsGridDirection(this LookDirection lookDirection)
    {
        switch (lookDirection)
        {
            case LookDirection.Up:
                return Vector2.up;
            case LookDirection.Right:
                return Vector2.right;
            case LookDirection.Down:
                return Vector2.down;
            case LookDirection.Left:
                return Vector2.left;

            default:
                return Vector2.zero;
        }
    }

    /// <summary>
    /// Opposite facing. Unnamed values are returned unchanged rather than falling back to Up.
    /// </summary>
    public static LookDirection Inverted(this LookDirection lookDirection)
    {
        switch (lookDirection)
        {
            case LookDirection.Up:
                return LookDirection.Down;
            case LookDirection.Right:
                return LookDirection.Left;
            case LookDirection.Down:
                return LookDirection.Up;
            case LookDirection.Left:
                return LookDirection.Right;

            default:
                return lookDirection;
        }
    }

    /// <summary>
    /// Swaps the x and y of the grid direction, a reflection across the diagonal: Up (0,1) ↔ Right
    /// (1,0) and Down (0,-1) ↔ Left (-1,0). Applying it twice returns the input.
    /// </summary>
    public static LookDirection Mirrorred(this LookDirection lookDirection)
    {
        switch (lookDirection)
        {
            case LookDirection.Up:
                return LookDirection.Right;
            case LookDirection.Right:
                return LookDirection.Up;
            case LookDirection.Down:
                return LookDirection.Left;
            case LookDirection.Left:
                return LookDirection.Down;

            default:
                return lookDirection;
        }
    }

    /// <summary>
    /// Same result as ToWorldDirection, built from explicit components.
    /// </summary>
    public static Vector3 AsWorldDirection(this LookDirection lookDirection)
    {
        switch (lookDirection)
        {
            case LookDirection.Up:
                return new Vector3(0, 0, 1);
            case LookDirection.Right:
                return new Vector3(1, 0, 0);
            case LookDirection.Down:
                return new Vector3(0, 0, -1);
            case LookDirection.Left:
                return new Vector3(-1, 0, 0);

            default:
                return Vector3.zero;
        }
    }
}
