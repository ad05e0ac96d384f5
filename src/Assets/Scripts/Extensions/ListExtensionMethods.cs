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
        return (list.Count == 0) ? default(T) : list[Random.Range(0, list.Count)];
    }

    /// <summary>
    /// Returns a random element in the array. Returns default of T when list is empty.
    /// </summary>
    public static T GetRandom<T>(this T[] array)
    {
        return (array.Length == 0) ? default(T) : array[Random.Range(0, array.Length)];
    }
}
