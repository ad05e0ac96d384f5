/*
 * Keeps every Location in one asset that Instance loads lazily from Resources. Locations can be
 * found by hash or by identifier, and ResetObject calls OnReset on each location so that all of
 * them return to their reset state.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "LocationCollection", menuName = "Scriptable Objects/Collections/Locations")]
public class LocationCollection : ResettableScriptableObject
{
    public List<Location> locations = new List<Location>();
    static LocationCollection instance;

    public static LocationCollection Instance
    {
        get 
        {
            if (instance == null)
            {
                // The asset is cached once found. A missing asset logs an error and returns null,
                // and the next access tries the load again.
                instance = Resources.Load<LocationCollection>("Collections/LocationCollection");
            }

            if (instance == null)
            {
                Debug.LogError("Could not find a LocationCollection asset inside Collections");
            }

            return instance;
        }

        // The setter replaces the cached asset directly, and later reads use the replacement
        // instead of loading again.
        set {instance = value;}
    }

    public static List<Location> Locations
    {
        get {return Instance.locations;}
        set {Instance.locations = value;}
    }

    public static Location GetLocation(int hash)
    {
        // Linear scan in list order: the first match wins, and a missing hash returns null without
        // logging.
        for (int i = 0; i < Locations.Count; i++)
        {
            if (Locations[i].hash == hash)
            {
                return Locations[i];
            }
        }
        return null;
    }

    public static Location GetLocation(string identifier)
    {
        for (int i = 0; i < Locations.Count; ++i)
        {
            if (Locations[i].identifier == identifier)
            {
                return Locations[i];
            }
        }
        // An unknown identifier is logged as an error, unlike a missing hash, before null is
        // returned.
        Debug.LogError("Could not find " + identifier + " in LocationCollection.");
        return null;
    }

    public override void ResetObject()
    {
        for (int i = 0; i < locations.Count; i++)
        {
            // Walks the instance's own list, so only locations in this asset are reset.
            locations[i].OnReset();
        }
    }
}
