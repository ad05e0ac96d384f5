/*
 * Shared tuning values for cameras, the battle view rotation and focus gains; the non-const fields
 * are mutable statics, so a write anywhere changes them for all callers.
 */
using UnityEngine;

public static class DCVariables 
{
    public const int minMissChance = 0;
    public const string missText = "Miss";

    public static float sideViewCameraSize = 5f;
    public static float defaultWideViewCameraSize = 3.75f;

    //2D main battle camera (top down)
    public static Vector3 RightEuler = new Vector3(35f, 45f, 0);
    public static Vector3 LeftEuler = new Vector3(-35f, -135f, 0);

    /// <summary>
    /// Length 0.05 along the rotated forward axis; it reads RightEuler, which is initialized above
    /// it, as field initializers run in order.
    /// </summary>
    public static Vector3 BattleDepthOffset = Quaternion.Euler(RightEuler) * Vector3.forward * 0.05f;

    /// <summary>
    /// A property, so it reads RightRotation when called, after the static fields below it are set.
    /// </summary>
    public static Vector3 BattleCameraForward { get { return RightRotation * Vector3.forward; } }

    public static Quaternion RightRotation = Quaternion.Euler(RightEuler);
    public static Quaternion LeftRotation = Quaternion.Euler(LeftEuler);

    public static AnimationCurve SimpleAnimCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

    #region Focus Gains

    public static int FocusGainPerTurn = 3;

    public static int FocusGainOnAttack = 5;

    public static int FocusGainPerManaPoint = 1;

    /// <summary>
    /// For example, losing 7 health times 0.5 gives 3.5 focus.
    /// </summary>
    public static float FocusGainPerHealthLoss = 0.5f;

    #endregion
}
