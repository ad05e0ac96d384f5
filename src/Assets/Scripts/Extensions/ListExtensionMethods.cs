using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extension methods for generic lists and arrays.
/// </summary>
public static class ListExtensionMethods
{
    /// <summary>
    /// Seeks a list for existence of any elements in the other list.
    /// </summary>
    public static bool ContainsAnyOf<T>(this List<T> list, List<T> otherList)
    {
        // Calls Contains once per element of otherList, so cost grows with both sizes. An empty
        // otherList returns false.
        for (var i = 0; i < otherList.Count; i++)
        {
            if (list.Contains(otherList[i]))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Adds an element if it doesn't exist in the list, returning true if it wasn't found (and therefore successfully added).
    /// </summary>
    public static bool AddUnique<T>(this List<T> list, T element)
    {
        // Uses the type's default equality and a linear scan, so each add costs the list length.
        if (!list.Contains(element))
        {
            list.Add(element);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the first element in the list. Returns default of T when list is empty.
    /// </summary>
    public static T First<T>(this List<T> list)
    {
        // Returns default instead of throwing on empty. For value types that result cannot be told
        // apart from a stored default value.
        return (list.Count == 0) ? default(T) : list[0];
    }

    /// <summary>
    /// Returns the last element in the list. Returns default of T when list is empty.
    /// </summary>
    public static T Last<T>(this List<T> list)
    {
        return (list.Count == 0) ? default(T) : list[list.Count - 1];
    }

    /// <summary>
    /// Returns a random element in the list. Returns default of T when list is empty.
    /// </summary>
    public static T GetRandom<T>(this List<T> list)
    {
        // Random.Range with int arguments excludes the maximum, so the index stays within
        // 0..Count-1.
        return (list.Count == 0) ? default(T) : list[Random.Range(0, list.Count)];
    }

    /// <summary>
    /// Returns a random element in the array. Returns default of T when list is empty.
    /// </summary>
    public static T GetRandom<T>(this T[] array)
    {
        return (array.Length == 0) ? default(T) : array[Random.Range(0, array.Length)];
    }

    /// <summary>
    /// Returns the units standing on the tiles, in tile order, each once.
    /// </summary>
    public static List<Unit> GetUnits(this List<Tile> tiles)
    {
        // AddUnique keeps a unit once even if it stands on several tiles. Order follows the first
        // tile where each unit is seen.
        var units = new List<Unit>();
        for (var i = 0; i < tiles.Count; i++)
        {
            if (tiles[i].unit != null)
                units.AddUnique(tiles[i].unit);
        }
        return units;
    }

    /// <summary>
    /// Returns the tiles the units stand on.
    /// </summary>
    public static List<Tile> GetTiles(this List<Unit> units)
    {
        var tiles = new List<Tile>();
        for (var i = 0; i < units.Count; i++)
        {
            // Every unit adds exactly one entry in unit order. Units sharing a tile give duplicate
            // entries.
            tiles.Add(units[i].CurrentTile);
        }
        return tiles;
    }

    /// <summary>
    /// Sets the fill color of every tile.
    /// </summary>
    public static void SetColors(this List<Tile> tiles, Color color)
    {
        for (var i = 0; i < tiles.Count; i++)
        {
            tiles[i].SetColor(color);
        }
    }

    /// <summary>
    /// Sets the fill color of the tiles a unit can move onto (the ones without a unit).
    /// </summary>
    public static void SetColorsForMovables(this List<Tile> tiles, Color color)
    {
        for (var i = 0; i < tiles.Count; i++)
        {
            // Occupied tiles keep whatever colour they had before.
            if (tiles[i].IsEmpty)
                tiles[i].SetColor(color);
        }
    }

    /// <summary>
    /// Returns the first tile whose effect stops movement, or null.
    /// </summary>
    public static Tile GetStoppingEffectTile(this List<Tile> tiles)
    {
        // List.Find returns null when no tile matches.
        return tiles.Find(tile => tile.StopsMovement);
    }

    /// <summary>
    /// Returns the last tile of the list, or null when it is empty.
    /// </summary>
    public static Tile GetLast(this List<Tile> tiles)
    {
        return (tiles.Count == 0) ? null : tiles[tiles.Count - 1];
    }

    /// <summary>
    /// Returns the last tile without a unit, or null.
    /// </summary>
    public static Tile GetLastEmpty(this List<Tile> tiles)
    {
        // FindLast scans from the end, so this returns the empty tile nearest the end of the list.
        return tiles.FindLast(tile => tile.IsEmpty);
    }

    /// <summary>
    /// Returns the first tile with a unit on it, or null.
    /// </summary>
    public static Tile GetFirstOccupied(this List<Tile> tiles)
    {
        return tiles.Find(tile => tile.HasUnit);
    }

    /// <summary>
    /// Returns the first tile without a unit, or null.
    /// </summary>
    public static Tile GetFirstEmptyTile(this List<Tile> tiles)
    {
        return tiles.Find(tile => tile.IsEmpty);
    }

    /// <summary>
    /// Empties every sub list, keeping the sub lists themselves.
    /// </summary>
    public static void ClearSubTiles(this List<List<Tile>> tileLists)
    {
        for (var i = 0; i < tileLists.Count; i++)
        {
            // Only the contents are cleared. The same sub list instances stay in place, so anyone
            // holding a reference sees them emptied.
            tileLists[i].Clear();
        }
    }

    /// <summary>
    /// Sets the fill color of every tile in every sub list.
    /// </summary>
    public static void SetColors(this List<List<Tile>> tileLists, Color color)
    {
        for (var i = 0; i < tileLists.Count; i++)
        {
            tileLists[i].SetColors(color);
        }
    }

    /// <summary>
    /// Seeks every sub list for the tile.
    /// </summary>
    public static bool ContainsTile(this List<List<Tile>> tileLists, Tile tile)
    {
        for (var i = 0; i < tileLists.Count; i++)
        {
            if (tileLists[i].Contains(tile))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the sub list that holds the tile, or an empty list.
    /// </summary>
    public static List<Tile> GetTiles(this List<List<Tile>> tileLists, Tile tile)
    {
        // Returns the actual sub list, so changes to it change tileLists. The empty fallback is a
        // fresh list each time and is not linked to tileLists.
        for (var i = 0; i < tileLists.Count; i++)
        {
            if (tileLists[i].Contains(tile))
                return tileLists[i];
        }
        return new List<Tile>();
    }

    /// <summary>
    /// Joins the sub lists into one list, each tile once.
    /// </summary>
    public static List<Tile> ToSingleList(this List<List<Tile>> tileLists)
    {
        var tiles = new List<Tile>();
        for (var i = 0; i < tileLists.Count; i++)
        {
            for (var j = 0; j < tileLists[i].Count; j++)
            {
                // AddUnique on every tile keeps first-seen order. Cost grows with the square of
                // the total tile count.
                tiles.AddUnique(tileLists[i][j]);
            }
        }
        return tiles;
    }
}
