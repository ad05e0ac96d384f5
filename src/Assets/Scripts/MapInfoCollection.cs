/*
 * Keeps MapInfo assets whose connections each carry a visible flag. ResetObject sets every
 * connection back to its startVisible value. LoadFromSave then applies the visibility stored in a
 * save, matching maps and connections by hash. If ResetObject runs first, connections missing from
 * the save keep their starting visibility.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/Collections/Map Infos", fileName = "MapInfoCollection")]
public class MapInfoCollection : ResettableScriptableObject
{
    public List<MapInfo> mapInfos = new List<MapInfo>();
    private static MapInfoCollection instance;
    public static MapInfoCollection Instance
    {
        get {
            if (instance == null) instance = Resources.Load<MapInfoCollection>("Collections/MapInfoCollection");
            if (instance == null) Debug.Log("No BooleanCollection found! Create one inside 'Resources/MapInfoCollection'");
            return instance;
        }
        set { instance = value; }
    }
    public static List<MapInfo> MapInfos
    {
        get {return Instance.mapInfos;}
        set {Instance.mapInfos = value;}
    }

    public static MapInfo GetInfo(int hash)
    {
        // Returns the first MapInfo with a matching hash, or null.
        return MapInfos.Find(b => b.hash == hash);
    }

    public override void ResetObject()
    {
        foreach (MapInfo mapInfo in mapInfos)
        {
            foreach (MapConnection mapConnection in mapInfo.mapConnections)
            {
                // Resets the visible flag of each connection on every map, so previously revealed
                // paths are hidden again.
                mapConnection.visible = mapConnection.startVisible;
            }
        }
    }

    public void LoadFromSave(SaveData savedGame)
    {
        foreach (SavedMapInfoCollection.SavedMapInfo savedMapInfo in savedGame.savedMapInfoCollection.savedMapInfos)
        {
            MapInfo mapInfo = GetInfo(savedMapInfo.hash);
            // A map that is in the save but not in this collection is skipped, not reported.
            if (mapInfo == null)
            {
                continue;
            }
            foreach (SavedMapInfoCollection.SavedMapInfo.SavedMapConnection savedMapConnection in savedMapInfo.savedMapConnections)
            {
                MapConnection mapConnection = mapInfo.GetConnection(savedMapConnection.hash);
                // A connection hash with no match is skipped; only connections that are found take
                // the saved flag.
                if (mapConnection)
                {
                    mapConnection.visible = savedMapConnection.visible;
                }
            }
        }
    }
}
