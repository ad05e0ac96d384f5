/*
 * Shared coroutine waits, created once so that repeated yields reuse them instead of allocating a
 * new object each time. Durations run from 0.025 to 2 seconds, plus one end-of-frame wait. The
 * fields are public and can be reassigned, and any reassignment affects every user.
 */
using UnityEngine;

public static class YieldReturns
{
    public static WaitForSeconds chaosSecond = new WaitForSeconds(0.025f);
    public static WaitForSeconds dotSecond = new WaitForSeconds(0.1f);
    public static WaitForSeconds quarterSecond = new WaitForSeconds(0.25f);
    public static WaitForSeconds halfSecond = new WaitForSeconds(0.5f);
    public static WaitForSeconds oneSecond = new WaitForSeconds(1);
    public static WaitForSeconds secondAndQuarter = new WaitForSeconds(1.25f);
    public static WaitForSeconds secondAndHalf = new WaitForSeconds(1.5f);
    public static WaitForSeconds twoSeconds = new WaitForSeconds(2);
    public static WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();
}
