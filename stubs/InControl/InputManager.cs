// Stand-in for InControl.InputManager and InControl.InputDevice (InControl input package; not rebuilt).
// Once per frame (first touch, or the hidden updater's Update) every live PlayerActionSet and the gamepad are
// committed from the stand-in engine's input. The gamepad attaches the first time one of its controls is used;
// the active device is the gamepad while it was the last input used, else InputDevice.Null (keyboard/mouse).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace InControl
{
    public class InputDevice
    {
        internal static readonly string[] ButtonNames =
        {
            "Action1", "Action2", "Action3", "Action4", "LeftBumper", "RightBumper", "LeftTrigger", "RightTrigger",
            "LeftStickButton", "RightStickButton", "DPadUp", "DPadDown", "DPadLeft", "DPadRight", "TouchPadButton",
            "Back", "Start", "Select", "System", "Options", "Pause", "Menu", "Share", "View", "Home", "Power",
            "Capture", "Plus", "Minus", "Command",
        };
        private const int FirstCommandButton = 15;
        private static readonly string[] AxisNames = { "LeftStickX", "LeftStickY", "RightStickX", "RightStickY" };

        public static readonly InputDevice Null = new InputDevice("None", InputDeviceStyle.Unknown);

        private readonly float[] buttons = new float[ButtonNames.Length];
        private readonly float[] axes = new float[AxisNames.Length];
        private bool anyButtonWasPressed, commandWasPressed;

        public string Name { get; }
        public InputDeviceStyle DeviceStyle { get; }
        public bool IsAttached { get; internal set; }
        public bool IsActive { get { InputManager.Sync(); return InputManager.activeDevice == this; } }

        public OneAxisInputControl AnyButton { get; } = new OneAxisInputControl();
        public OneAxisInputControl DPadX { get; } = new OneAxisInputControl();
        public OneAxisInputControl DPadY { get; } = new OneAxisInputControl();
        public TwoAxisInputControl LeftStick { get; } = new TwoAxisInputControl();
        public TwoAxisInputControl RightStick { get; } = new TwoAxisInputControl();

        public bool AnyButtonWasPressed { get { InputManager.Sync(); return anyButtonWasPressed; } }
        public bool CommandWasPressed { get { InputManager.Sync(); return commandWasPressed; } }
        public bool MenuWasPressed { get { return CommandWasPressed; } }

        internal InputDevice(string name, InputDeviceStyle style)
        {
            Name = name;
            DeviceStyle = style;
        }

        // Samples the controls; true when one of them changed to a non-zero value (the device was used).
        internal bool Update()
        {
            bool used = false, anyPressed = false;
            anyButtonWasPressed = commandWasPressed = false;
            for (int i = 0; i < buttons.Length; i++)
            {
                float v = InputSource.Control(ButtonNames[i]);
                if (v != 0f && buttons[i] == 0f)
                {
                    used = anyButtonWasPressed = true;
                    commandWasPressed |= i >= FirstCommandButton;
                }
                anyPressed |= v != 0f;
                buttons[i] = v;
            }
            for (int i = 0; i < axes.Length; i++)
            {
                float v = InputSource.Control(AxisNames[i]);
                used |= v != 0f && v != axes[i];
                axes[i] = v;
            }
            AnyButton.Commit(anyPressed ? 1f : 0f);
            DPadX.Commit(InputSource.Control("DPadX"));
            DPadY.Commit(InputSource.Control("DPadY"));
            LeftStick.Commit(axes[0], axes[1]);
            RightStick.Commit(axes[2], axes[3]);
            return used;
        }
    }

    public static class InputManager
    {
        private static readonly List<PlayerActionSet> playerActionSets = new List<PlayerActionSet>();
        private static readonly List<InputDevice> devices = new List<InputDevice>();
        /// <summary>
        /// This stub has one gamepad, which joins Devices and raises OnDeviceAttached the first
        /// time one of its controls changes to non-zero. InControl attaches a device when it is
        /// connected instead, and it raises OnDeviceDetached when one is removed, which never
        /// happens here.
        /// </summary>
        private static InputDevice gamepad = new InputDevice("XBox One Controller", InputDeviceStyle.XboxOne);
        internal static InputDevice activeDevice = InputDevice.Null;
        private static int lastFrame = -1;
        private static Vector3 lastMousePosition;
        private static bool lastAnyKey;
        private static Behaviour updater;

        public static event Action<InputDevice> OnDeviceAttached;
        public static event Action<InputDevice> OnDeviceDetached;

        /// <summary>
        /// SuspendInBackground is only stored in this stub, so input keeps updating while the
        /// application is in the background. InControl pauses its updates then when this is set.
        /// </summary>
        public static bool SuspendInBackground { get; set; }

        public static InputDevice ActiveDevice { get { Sync(); return activeDevice; } }

        public static ReadOnlyCollection<InputDevice> Devices { get { Sync(); return devices.AsReadOnly(); } }

        internal static void AttachPlayerActionSet(PlayerActionSet set)
        {
            if (!playerActionSets.Contains(set)) playerActionSets.Add(set);
        }

        internal static void DetachPlayerActionSet(PlayerActionSet set) { playerActionSets.Remove(set); }

        // Commits this frame's input once; every read of a control calls it first.
        internal static void Sync()
        {
            int frame = InputSource.Frame;
            if (frame == lastFrame) return;
            bool first = lastFrame < 0;
            lastFrame = frame;
            if (updater == null) updater = InputSource.CreateUpdater();

            var mouse = InputSource.MousePosition;
            bool anyKey = InputSource.AnyKey;
            bool keyboardMouseUsed = (anyKey && !lastAnyKey) || (!first && mouse != lastMousePosition)
                || InputSource.Scroll != 0f;
            InputSource.mouseDelta = first ? Vector3.zero : mouse - lastMousePosition;
            lastMousePosition = mouse;
            lastAnyKey = anyKey;

            if (gamepad.Update())
            {
                if (!gamepad.IsAttached)
                {
                    gamepad.IsAttached = true;
                    devices.Add(gamepad);
                    OnDeviceAttached?.Invoke(gamepad);
                }
                activeDevice = gamepad;
            }
            else if (keyboardMouseUsed)
            {
                activeDevice = InputDevice.Null;
            }

            foreach (var set in playerActionSets.ToArray()) set.Update();
        }

        static void ResetStandIn()
        {
            playerActionSets.Clear();
            devices.Clear();
            gamepad = new InputDevice("XBox One Controller", InputDeviceStyle.XboxOne);
            activeDevice = InputDevice.Null;
            lastFrame = -1;
            lastAnyKey = false;
            updater = null;
            SuspendInBackground = false;
            OnDeviceAttached = null;
            OnDeviceDetached = null;
        }
    }
}
