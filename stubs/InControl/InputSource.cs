// Part of the InControl stand-in (InControl input package; not rebuilt): where bindings read the stand-in engine's
// input (keys, mouse, named gamepad controls), and the hidden object whose Update commits input every frame.
using System;
using UnityEngine;
using UnityEngine.StandIn;

namespace InControl
{
    internal static class InputSource
    {
        private const float StickDeadZone = 0.2f;
        private const float MouseScale = 0.05f;      // InControl's mouse scale
        private const float MouseAxisPerPixel = 0.1f; // Unity's "Mouse X/Y" sensitivity

        internal static Vector3 mouseDelta;

        internal static int Frame { get { return Time.frameCount; } }
        internal static bool AnyKey { get { return Input.anyKey; } }
        internal static Vector3 MousePosition { get { return Input.mousePosition; } }
        // In notches: Input.mouseScrollDelta, or the "Mouse ScrollWheel" axis the host sets (0.1 per notch in Unity).
        internal static float Scroll { get { return Input.mouseScrollDelta.y + Engine.GetAxis("Mouse ScrollWheel") * 10f; } }

        internal static bool Key(Key key) { return Input.GetKey((KeyCode)(int)key); }

        internal static float Mouse(Mouse control)
        {
            switch (control)
            {
                case InControl.Mouse.LeftButton: return Input.GetMouseButton(0) ? 1f : 0f;
                case InControl.Mouse.RightButton: return Input.GetMouseButton(1) ? 1f : 0f;
                case InControl.Mouse.MiddleButton: return Input.GetMouseButton(2) ? 1f : 0f;
                case InControl.Mouse.NegativeX: return Math.Max(0f, -mouseDelta.x * MouseAxisPerPixel * MouseScale);
                case InControl.Mouse.PositiveX: return Math.Max(0f, mouseDelta.x * MouseAxisPerPixel * MouseScale);
                case InControl.Mouse.NegativeY: return Math.Max(0f, -mouseDelta.y * MouseAxisPerPixel * MouseScale);
                case InControl.Mouse.PositiveY: return Math.Max(0f, mouseDelta.y * MouseAxisPerPixel * MouseScale);
                case InControl.Mouse.PositiveScrollWheel: return Math.Max(0f, Scroll * MouseScale);
                case InControl.Mouse.NegativeScrollWheel: return Math.Max(0f, -Scroll * MouseScale);
                default: return 0f;
            }
        }

        // A gamepad control by InputControlType name. Sticks and the d-pad combine their sides and X/Y axis:
        // "LeftStickLeft" is pushed by LeftStickLeft or by a negative LeftStickX, "DPadX" = DPadRight - DPadLeft.
        internal static float Control(string name)
        {
            foreach (var pad in new[] { "LeftStick", "RightStick", "DPad" })
            {
                if (!name.StartsWith(pad, StringComparison.Ordinal)) continue;
                switch (name.Substring(pad.Length))
                {
                    case "X": return Axis(pad, "X", "Left", "Right");
                    case "Y": return Axis(pad, "Y", "Down", "Up");
                    case "Left": return Math.Max(0f, -Axis(pad, "X", "Left", "Right"));
                    case "Right": return Math.Max(0f, Axis(pad, "X", "Left", "Right"));
                    case "Down": return Math.Max(0f, -Axis(pad, "Y", "Down", "Up"));
                    case "Up": return Math.Max(0f, Axis(pad, "Y", "Down", "Up"));
                }
            }
            return Math.Clamp(Engine.GetControl(name), 0f, 1f);
        }

        private static float Axis(string pad, string axis, string negative, string positive)
        {
            float v = Math.Clamp(Engine.GetControl(pad + axis) + Math.Clamp(Engine.GetControl(pad + positive), 0f, 1f)
                - Math.Clamp(Engine.GetControl(pad + negative), 0f, 1f), -1f, 1f);
            return pad != "DPad" && Math.Abs(v) < StickDeadZone ? 0f : v;
        }

        internal static Behaviour CreateUpdater()
        {
            var go = new GameObject("InControl");
            UnityEngine.Object.DontDestroyOnLoad(go);
            return go.AddComponent<InControlUpdater>();
        }
    }

    internal sealed class InControlUpdater : MonoBehaviour
    {
        private void Update() { InputManager.Sync(); }
    }
}
