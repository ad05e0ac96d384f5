/*
 * Shakes the camera with a decaying sine along its right axis.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    public static CameraShake Instance;
    private float strength = 0f;
    private float damping = 2f;
    private Vector3 shakePoint;

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        if (strength > 0)
        {
            transform.localPosition = transform.right * Mathf.Sin(Time.time * 45f) * strength;
            // Dividing by 1/damping equals multiplying by damping, so strength falls 2 per second;
            // the default 0.35 fades in about 0.18 s.
            strength -= Time.deltaTime / (1f / damping);
        }
        else
        {
            strength = 0;
            transform.localPosition = Vector3.zero;
        }
    }

    public void Shake(float value = .35f)
    {
        // Adds to strength, so overlapping shakes stack rather than restart.
        strength += value;
    }
}
