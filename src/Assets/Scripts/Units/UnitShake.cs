/*
 * Passes shake requests to the shared CameraShake, with 0.35 for Shake and 0.65 for MassiveShake.
 */
using UnityEngine;

public class UnitShake : MonoBehaviour
{
    public void Shake()
    {
        CameraShake.Instance.Shake(.35f);
    }

    public void MassiveShake()
    {
        CameraShake.Instance.Shake(.65f);
    }
}
