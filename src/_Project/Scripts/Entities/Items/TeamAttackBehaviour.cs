/*
 * Forwards TargetHit and TargetHitAndFreeze calls to their subscribed Action handlers; with no
 * subscriber, nothing happens.
 */
using System;
using UnityEngine;

public class TeamAttackBehaviour : MonoBehaviour
{
    public Action OnTargetHit;
    public Action OnTargetHitAndFreeze;

    public void TargetHit()
    {
        OnTargetHit?.Invoke();
    }

    public void TargetHitAndFreeze()
    {
        OnTargetHitAndFreeze?.Invoke();
    }
}
