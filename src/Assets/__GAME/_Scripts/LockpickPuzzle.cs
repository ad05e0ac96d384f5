using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/Lockpick Puzzle")]
public class LockpickPuzzle : ScriptableObject
{
    public List<LockpickPin> pins = new List<LockpickPin>();
}

[System.Serializable]
public class LockpickPin
{
    public int startingPosition;
    public int currentPosition;
    /// <summary>
    /// The changes run when either button of this pin is pressed; each change's pinIndex must be a
    /// valid index into the puzzle's pins.
    /// </summary>
    public List<PinChange> pinChanges = new List<PinChange>();
}

[System.Serializable]
public class PinChange
{
    /// <summary>
    /// +1 when up, -1 otherwise; the bottom button inverts this again.
    /// </summary>
    public int MoveDirection
    {
        get
        {
            return up ? 1 : -1;
        }
    }

    /// <summary>
    /// Index of the pin to be moved.
    /// </summary>
    public int pinIndex;
    /// <summary>
    /// Is this change moving the pin up?
    /// </summary>
    public bool up;
}
