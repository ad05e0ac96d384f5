// Stand-in for UnityEngine.Input, fed by the host through Engine (Unity engine; not rebuilt).
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly List<KeyCode> autoRelease = new List<KeyCode>();
        internal static readonly List<(KeyCode key, bool pressed, bool once)> pendingKeys = new List<(KeyCode, bool, bool)>();
        internal static readonly Dictionary<string, float> controls = new Dictionary<string, float>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly List<(string name, float value, bool once)> pendingControls = new List<(string, float, bool)>();
        static readonly List<string> controlRelease = new List<string>();

        public static bool anyKey { get { return held.Count > 0; } }
        public static Vector3 mousePosition { get; internal set; }
        internal static Vector2 mouseScrollDelta { get; set; }

        internal static bool GetMouseButton(int button)
        {
            return held.Contains(KeyCode.Mouse0 + button);
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up.Contains(key);
        }

        /// <summary>
        /// Key and control state changes only here, at the start of each Frame, from calls the host
        /// queued through Engine. No device is read, unlike Unity. A key from PressKey, or a
        /// control from PressControl, is held for exactly one frame and released at the start of
        /// the next.
        /// </summary>
        internal static void BeginFrame()
        {
            down.Clear();
            up.Clear();
            foreach (KeyCode k in autoRelease)
            {
                if (held.Remove(k))
                {
                    up.Add(k);
                }
            }
            autoRelease.Clear();
            foreach (string c in controlRelease)
            {
                controls[c] = 0f;
            }
            controlRelease.Clear();
            foreach (var (key, pressed, once) in pendingKeys)
            {
                if (pressed && held.Add(key))
                {
                    down.Add(key);
                }
                else if (!pressed && held.Remove(key))
                {
                    up.Add(key);
                }
                if (once)
                {
                    autoRelease.Add(key);
                }
            }
            pendingKeys.Clear();
            foreach (var (name, value, once) in pendingControls)
            {
                controls[name] = value;
                if (once)
                {
                    controlRelease.Add(name);
                }
            }
            pendingControls.Clear();
        }

        internal static void Clear()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            autoRelease.Clear();
            pendingKeys.Clear();
            controls.Clear();
            axes.Clear();
            pendingControls.Clear();
            controlRelease.Clear();
            mousePosition = default;
            mouseScrollDelta = default;
        }
    }
}

namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        public static void SetKey(KeyCode key, bool pressed)
        {
            Input.pendingKeys.Add((key, pressed, false));
        }

        public static void PressKey(KeyCode key)
        {
            Input.pendingKeys.Add((key, true, true));
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            SetKey(KeyCode.Mouse0 + button, pressed);
        }

        public static void ClickMouse(int button)
        {
            PressKey(KeyCode.Mouse0 + button);
        }

        public static void SetMousePosition(Vector3 position)
        {
            Input.mousePosition = position;
        }

        public static void SetAxis(string name, float value)
        {
            Input.axes[name] = value;
        }

        public static float GetAxis(string name)
        {
            return Input.axes.TryGetValue(name, out float v) ? v : 0f;
        }

        public static void SetControl(string name, float value)
        {
            Input.pendingControls.Add((name, value, false));
        }

        public static void PressControl(string name)
        {
            Input.pendingControls.Add((name, 1f, true));
        }

        public static float GetControl(string name)
        {
            return Input.controls.TryGetValue(name, out float v) ? v : 0f;
        }
    }
}
