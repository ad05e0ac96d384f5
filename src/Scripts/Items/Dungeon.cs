/*
 * Asset grouping locations, which can be looked up by hash or identifier. A reset returns every
 * location to its starting flags.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/Dungeon")]
public class Dungeon : ScriptableObject
{
    public string identifier = "Dungeon";
    public Location[] locations = new Location[0];

    public int hash = 0;

    /// <summary>
    /// Returns the identifier unchanged; unlike Item and Location, no localization lookup is made.
    /// </summary>
    public string LocalizedName => identifier;

    /// <summary>
    /// Returns the first location with a matching hash, or null without logging.
    /// </summary>
    public Location GetLocation(int hash)
    {
        for (int i = 0; i < locations.Length; i++)
        {
            if (locations[i].hash == hash)
            {
                return locations[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Matches identifiers exactly and logs an error before returning null when nothing matches.
    /// </summary>
    public Location GetLocation(string identifier)
    {
        for (int i = 0; i < locations.Length; i++)
        {
            if (locations[i].identifier == identifier)
            {
                return locations[i];
            }
        }

        Debug.LogError("Could not find " + identifier + " in LocationCollection.");
        return null;
    }

    /// <summary>
    /// Delegates to each Location.OnReset, restoring its start flags.
    /// </summary>
    public void OnReset()
    {
        for(int i = 0; i < locations.Length; i++)
        {
            locations[i].OnReset();
        }
    }
}
