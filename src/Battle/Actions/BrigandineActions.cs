/*
 * Action hooks for the controlled unit: one spawns the fury effect at the unit's position plus the
 * battle depth offset, and two shake the camera, lightly (0.2) or heavily (0.5).
 */
using UnityEngine;

public class BrigandineActions : UnitActions {
    public GameObject furyEffect;

    public void SpawnCrater() {
        Instantiate( furyEffect, controlledUnit.transform.position + DCVariables.BattleDepthOffset,
            DCVariables.RightRotation );
    }

    public void Shake() {
        CameraShake.Instance.Shake( 0.2f );
    }

    public void MassiveShake() {
        CameraShake.Instance.Shake( 0.5f );
    }
}
