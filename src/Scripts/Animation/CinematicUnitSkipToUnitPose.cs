/*
 * Instantly applies a standing movement style to an actor's UnitMotor, finishing in one frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CinematicSkipToUnitPose : CinematicAction
{
    [SerializeField] private int unitHash = 0;
    [SerializeField] private MovementStyle movementStyle;

    public override IEnumerator Perform(MonoBehaviour behaviour)
    {
        UnitMotor unitMotor = CinematicManager.Instance.GetActorComponent<UnitMotor>(unitHash);

        // If the hash is unknown or the actor has no UnitMotor, GetActorComponent gives null and
        // nothing happens.
        if (unitMotor)
        {
            unitMotor.UpdateStandingStyle(movementStyle);
        }

        yield break;
    }
}
