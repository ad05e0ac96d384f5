/*
 * Holds a map's connection assets and finds them either by their int hash or by the locations at
 * their two ends, skipping null entries. Its own hash comes from a new GUID when zero, and
 * ValidateHashes rehashes connections until none is zero and no two share a hash.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/Map Info")]
public class MapInfo : ScriptableObject
{
    public int hash;

    public List<MapConnection> mapConnections = new List<MapConnection>();

    public MapConnection GetConnection(int hash)
    {
        return mapConnections.Find(mc => mc != null && mc.hash == hash);
    }

    /// <summary>
    /// Gets the mapConnection of out of the nodes contained within the connectionDot
    /// </summary>
    public MapConnection GetConnection(MapDots mapConnectionDots)
    {
        // The pair matches in either order, so A–B and B–A find the same connection; the first
        // match in list order wins.
        return mapConnections.Find(mc => mc != null && ((mc.locA == mapConnectionDots.nodeA.location && mc.locB == mapConnectionDots.nodeB.location) || (mc.locA == mapConnectionDots.nodeB.location && mc.locB == mapConnectionDots.nodeA.location)));
    }

    public MapConnection GetConnection(MapNode nodeA, MapNode nodeB)
    {
        return mapConnections.Find(mc => mc != null && ((mc.locA == nodeA.location && mc.locB == nodeB.location) || (mc.locA == nodeB.location && mc.locB == nodeA.location)));
    }

    public void Rehash()
    {
        hash = Animator.StringToHash(System.Guid.NewGuid().ToString());
    }

    public void ValidateHashes()
    {
        List<int> hashes = new List<int>();

        foreach (var mc in mapConnections)
        {
            if (mc == null)
                continue;
            while (hashes.Contains(mc.hash) || mc.hash == 0)
                mc.Rehash();
            hashes.Add(mc.hash);
        }
    }

    private void OnValidate()
    {
        if (hash == 0) Rehash();
    }
}
