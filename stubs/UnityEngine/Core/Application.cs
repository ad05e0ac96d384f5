// Stand-in for UnityEngine.Application, PlayerPrefs, Screen, Resolution, Cursor and QualitySettings (Unity engine; not rebuilt).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// isEditor is always false and systemLanguage always English in this stub, whereas Unity
        /// reports whether the editor is running and the operating system's language.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool runInBackground { get; set; }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static string dataPath { get { return Engine.DataPath; } }
        public static string persistentDataPath { get { return Engine.PersistentDataPath; } }

        /// <summary>
        /// OpenURL only writes the URL to standard output here, while Unity opens it with the
        /// system's default handler.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("[OpenURL] " + url);
        }

        /// <summary>
        /// Quit here saves PlayerPrefs and sets Engine.QuitRequested, and the process keeps
        /// running; Unity's Quit shuts the player down.
        /// </summary>
        public static void Quit()
        {
            PlayerPrefs.Save();
            Engine.QuitRequested = true;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handlers = logMessageReceived;
            if (handlers != null && !raising)
            {
                raising = true;
                try
                {
                    handlers(condition, stackTrace == "" ? Environment.StackTrace : stackTrace, type);
                }
                finally
                {
                    raising = false;
                }
            }
        }

        [ThreadStatic] static bool raising;

        internal static void Clear()
        {
            logMessageReceived = null;
            runInBackground = false;
        }
    }

    public class PlayerPrefs
    {
        static Dictionary<string, object> values;

        /// <summary>
        /// PlayerPrefs live in a JSON file under persistentDataPath in this stub, not in the
        /// platform's own preference store as in Unity. The file is read on first access and
        /// written only by Save.
        /// </summary>
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                        {
                            values[p.Name] = p.Value.Type == JTokenType.Integer ? (object)p.Value.Value<int>()
                                : p.Value.Type == JTokenType.Float ? p.Value.Value<float>() : p.Value.Value<string>();
                        }
                    }
                }
                return values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? "";
        }

        public static void Save()
        {
            if (values == null)
            {
                return;
            }
            var o = new JObject();
            foreach (var kv in values)
            {
                o[kv.Key] = JToken.FromObject(kv.Value);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, o.ToString());
        }

        internal static void ResetStandIn()
        {
            values = null;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public sealed class Screen
    {
        // The player starts in the resolution and window mode it last set, which Unity keeps in PlayerPrefs; else
        // 1920 x 1080, full screen. As in Unity, fullScreen follows fullScreenMode (any mode but Windowed).
        const string WidthKey = "Screenmanager Resolution Width", HeightKey = "Screenmanager Resolution Height", ModeKey = "Screenmanager Fullscreen mode";
        static int screenWidth, screenHeight;

        public static int width { get { return screenWidth > 0 ? screenWidth : PlayerPrefs.GetInt(WidthKey, 1920); } }
        public static int height { get { return screenHeight > 0 ? screenHeight : PlayerPrefs.GetInt(HeightKey, 1080); } }

        public static bool fullScreen
        {
            get { return fullScreenMode != FullScreenMode.Windowed; }
            set { fullScreenMode = !value ? FullScreenMode.Windowed : fullScreen ? fullScreenMode : FullScreenMode.FullScreenWindow; }
        }

        public static FullScreenMode fullScreenMode
        {
            get { return (FullScreenMode)PlayerPrefs.GetInt(ModeKey, (int)FullScreenMode.FullScreenWindow); }
            set { PlayerPrefs.SetInt(ModeKey, (int)value); }
        }

        public static Resolution[] resolutions
        {
            get
            {
                // resolutions is a fixed list of three sizes here, whereas Unity lists the modes
                // the current display supports.
                return new[]
                {
                    new Resolution { width = 1280, height = 720 },
                    new Resolution { width = 1600, height = 900 },
                    new Resolution { width = 1920, height = 1080 },
                };
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            screenWidth = width;
            screenHeight = height;
            PlayerPrefs.SetInt(WidthKey, width);
            PlayerPrefs.SetInt(HeightKey, height);
            fullScreen = fullscreen;
        }

        static void ResetStandIn()
        {
            screenWidth = screenHeight = 0;
        }
    }

    public class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
        internal static Texture2D texture;

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Cursor.texture = texture;
        }

        static void ResetStandIn()
        {
            lockState = CursorLockMode.None;
            visible = true;
            texture = null;
        }
    }

    public sealed class QualitySettings : Object
    {
        public static int vSyncCount { get; set; } = 1;

        static void ResetStandIn()
        {
            vSyncCount = 1;
        }
    }
}

namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        static string dataPath;
        static string persistentDataPath;

        public static string DataPath
        {
            get { return dataPath ?? (dataPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? FindDataPath()); }
        }

        public static string PersistentDataPath
        {
            get
            {
                return persistentDataPath ?? (persistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
                    ?? Path.Combine(Path.GetTempPath(), "tactics-rpg", "persistent"));
            }
        }

        public static void SetPaths(string dataPath, string persistentDataPath)
        {
            Engine.dataPath = dataPath;
            Engine.persistentDataPath = persistentDataPath;
            resourcesRoots = null;
            PlayerPrefs.ResetStandIn();
        }

        static string FindDataPath()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, "Game.sln")) && Directory.Exists(Path.Combine(dir.FullName, "src", "Assets")))
                {
                    return Path.Combine(dir.FullName, "src", "Assets");
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "src", "Assets");
        }
    }
}
