/*
 * Caches Animator.StringToHash results so Animator calls can pass an int instead of a name, and
 * keeps plain-name copies in the fields ending in String for calls that take names. Each hash and
 * its string must spell the same name; otherwise they refer to different parameters or states.
 */
using UnityEngine;

/// <summary>
/// The fields are not readonly, so an assignment anywhere changes the value for every caller.
/// </summary>
public static class DCHashes 
{
    /// <summary>
    /// Hashed once when the class is first used; StringToHash gives the same int for the same text
    /// every time.
    /// </summary>
    public static int Aurora = Animator.StringToHash("Aurora");
    public static int Brigandine = Animator.StringToHash("Brigandine");
    public static int Fren = Animator.StringToHash("Fren");
    public static int Hellaron = Animator.StringToHash("Hellaron");
    public static int Victory = Animator.StringToHash("Victory");
    /// <summary>
    /// Must match the text hashed into Victory.
    /// </summary>
    public static string VictoryString = "Victory";

    public static int FacingUp = Animator.StringToHash("FacingUp");
    public static string FacingUpString = "FacingUp";

    /// <summary>
    /// IdleBreakString and ItemString, declared near the end, are the name copies for IdleBreak and
    /// Item.
    /// </summary>
    public static int IdleBreak = Animator.StringToHash("IdleBreak");

    public static int Attack = Animator.StringToHash("Attack");
    public static int AttackAlt = Animator.StringToHash("AttackAlt");
    public static int Item = Animator.StringToHash("Item");

    public static string AttackString = "Attack";
    public static string AttackAltString = "AttackAlt";

    public static int Hit = Animator.StringToHash("Hit");
    public static int HitToFreeze = Animator.StringToHash("HitToFreeze");
    public static int Block = Animator.StringToHash("Block");
    public static int Guarding = Animator.StringToHash("Guarding");

    public static string HitString = "Hit";
    public static string BlockString = "Block";
    public static string GuardingString = "Guarding";

    public static int StartWalking = Animator.StringToHash("StartWalking");
    public static int SkipToWalkCycle = Animator.StringToHash("SkipToWalkCycle");

    public static string StartWalkingString = "StartWalking";
    public static string SkipToWalkCycleString = "SkipToWalkCycle";

    public static int Death = Animator.StringToHash("Death");
    public static int StopWalking = Animator.StringToHash("StopWalking");
    public static int Casual = Animator.StringToHash("Casual");
    public static int Running = Animator.StringToHash("Running");

    public static string DeathString = "Death";
    public static string StopWalkingString = "StopWalking";

    public static int SkipToPose = Animator.StringToHash("SkipToPose");
    public static int PlayUnique = Animator.StringToHash("PlayUnique");

    public static string ItemString = "Item";
    public static string IdleBreakString = "IdleBreak";
}
