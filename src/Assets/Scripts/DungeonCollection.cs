/*
 * Keeps every Dungeon in one asset loaded lazily from Resources through Instance. Dungeons can be
 * found by hash or by identifier, and ResetObject calls OnReset on each dungeon in list order.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "DungeonCollection", menuName = "Scriptable Objects/Collections/Dungeons")]
public class DungeonCollection : ResettableScriptableObject
{
    public List<Dungeon> dungeons = new List<Dungeon>();
    private static DungeonCollection instance;

    public static DungeonCollection Instance
    {
        get
        {
            // The result is cached once found; while the asset is missing, each access retries the
            // load, logs an error and returns null.
            if (instance == null)
                instance = Resources.Load<DungeonCollection>("Collections/DungeonCollection");

            if (instance == null)
                Debug.LogError("No DungeonCollection instance found! Create one in Resources/Collections titled DungeonCollection!");

            return instance;
        }
    }

    public static List<Dungeon> Dungeons
    {
        get { return Instance.dungeons; }
        set { Instance.dungeons = value; }
    }

    public static Dungeon GetDungeon(int hash)
    {
        // Linear scan: the first dungeon with a matching hash is returned, and no match returns
        // null without logging anything.
        for (int i = 0; i < Dungeons.Count; i++)
        {
            if (Dungeons[i].hash == hash)
            {
                return Dungeons[i];
            }
        }
        return null;
    }

    public static Dungeon GetDungeon(string identifier)
    {
        for (int i = 0; i < Dungeons.Count; ++i)
        {
            if (Dungeons[i].identifier == identifier)
            {
                return Dungeons[i];
            }
        }
        // Unlike the hash lookup, an unknown identifier is logged as an error before null is
        // returned.
        Debug.LogError(identifier + " dungeon not found! Does it exist?");
        return null;
    }

    public override void ResetObject()
    {
        for (int i = 0; i < Instance.dungeons.Count; i++)
        {
            // OnReset on each dungeon puts that dungeon back into its reset state.
            dungeons[i].OnReset();
        }
    }

}
