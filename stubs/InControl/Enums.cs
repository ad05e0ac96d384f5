// Stand-in for InControl's enums Key, Mouse, InputControlType, InputDeviceStyle (InControl input package; not rebuilt).
// Only the names the game uses. Key values are Unity's KeyCode values, so a key binding reads Input.GetKey((KeyCode)key).
namespace InControl
{
    public enum Key
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Key0 = 48, Key1 = 49, Key2 = 50, Key3 = 51, Key4 = 52, Key5 = 53, Key6 = 54, Key7 = 55, Key8 = 56, Key9 = 57,
        A = 97, C = 99, E = 101, F = 102, G = 103, I = 105, M = 109, Q = 113, S = 115, U = 117, V = 118, X = 120,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, F1 = 282, F2 = 283, F3 = 284,
    }

    public enum Mouse
    {
        None, LeftButton, RightButton, MiddleButton, NegativeX, PositiveX, NegativeY, PositiveY,
        PositiveScrollWheel, NegativeScrollWheel,
    }

    // Read through UnityEngine.StandIn.Engine.GetControl(name); sticks and the d-pad also answer to their
    // X/Y axis (e.g. LeftStickLeft = max(LeftStickLeft, -LeftStickX)).
    public enum InputControlType
    {
        None,
        LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight, LeftStickButton,
        RightStickUp, RightStickDown, RightStickLeft, RightStickRight, RightStickButton,
        DPadUp, DPadDown, DPadLeft, DPadRight,
        LeftTrigger, RightTrigger, LeftBumper, RightBumper,
        Action1, Action2, Action3, Action4,
        Back, Select, System, View, Share, Home, Power, Capture, Minus, TouchPadButton,
        LeftStickX, LeftStickY, RightStickX, RightStickY,
    }

    public enum InputDeviceStyle
    {
        Unknown, Xbox360, XboxOne, PlayStation2, PlayStation3, PlayStation4, PlayStationMove, NintendoSwitch, Vive, Oculus,
    }
}
