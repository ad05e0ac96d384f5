/*
 * Thin wrapper over `UnityEngine.PlayerPrefs` that shares its name inside this namespace, so code
 * here reaches it unqualified. `Loaded` always returns true and `LoadData` does nothing, so
 * PlatformManager's player-data load waits only on the save files. `FileLoaded` can rebuild `data`
 * from a JSON file read through PlatformManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace pan
{
    public class PlayerPrefs
    {
        private const string PREFS_FILENAME = "PlayerPrefs";
        public static PrefsList data = new PrefsList();
        public static void SetData(string key, string value)
        {
            UnityEngine.PlayerPrefs.SetString(key, value);
        }
        public static void SetInt(string key, int v)
        {
            UnityEngine.PlayerPrefs.SetInt(key, v);
        }

        public static void SetFloat(string key, float v)
        {
            UnityEngine.PlayerPrefs.SetFloat(key, v);
        }

        /// <summary>
        /// The second argument is the fallback returned when the key is absent.
        /// </summary>
        public static string GetString(string key, string empty = "")
        {
            return UnityEngine.PlayerPrefs.GetString(key, empty);
        }

        public static int GetInt(string key, int empty = 0)
        {
            return UnityEngine.PlayerPrefs.GetInt(key, empty);
        }

        public static float GetFloat(string key, float empty = 0)
        {
            return UnityEngine.PlayerPrefs.GetFloat(key, empty);
        }

        public static bool HasKey(string key)
        {
            return UnityEngine.PlayerPrefs.HasKey(key);
        }

        internal static bool Loaded()
        {
            return true;
        }

        internal static void LoadData()
        {
        }

        private static void FileLoaded()
        {
            var playervvl = PlatformManager.GetLoadFile(PREFS_FILENAME);
            Debug.Log("[PAN] Loaded Playerprefs: " + playervvl);
            // A null or empty file keeps the current list instead of replacing it with an empty
            // one.
            if (playervvl != null && playervvl != "")
            {
                data = JsonUtility.FromJson<PrefsList>(playervvl);
            }
        }

        /// <summary>
        /// Flushes the values set above to Unity's storage.
        /// </summary>
        internal static void SaveData()
        {
            UnityEngine.PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// JsonUtility needs `[Serializable]` and public fields to read the list.
    /// </summary>
    [Serializable]
    public class PrefsList
    {
        public List<PData> list = new List<PData>();
    }

    [Serializable]
    public class PData
    {
        public string key = "";
        public string data = "";
        public PData(string key, string data)
        {
            this.key = key;
            this.data = data;
        }
    }
}
