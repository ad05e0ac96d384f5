using System.Collections.Generic;
using UnityEngine;

public static class MapDotsExtensionMethods
{
    /// <summary> Returns a corresponding pair of locations with the nodes given, null if not found </summary>
    public static MapDots GetDots(this List<MapDots> dots, MapNode nodeA, MapNode nodeB)
    {
        // The order of the pair does not matter. The first MapDots matching either way round is
        // returned, or null.
        return dots.Find(dc => (dc.nodeA == nodeA && dc.nodeB == nodeB) || (dc.nodeA == nodeB && dc.nodeB == nodeA));
    }

    /// <summary> Returns a corresponding pair of locations with the locations given, null if not found </summary>
    public static MapDots GetDots(this List<MapDots> dots, Location locA, Location locB)
    {
        // Compares the nodes' locations, so every MapDots in the list needs both nodes assigned.
        return dots.Find(dc => (dc.nodeA.location == locA && dc.nodeB.location == locB) || (dc.nodeA.location == locB && dc.nodeB.location == locA));
    }
}
