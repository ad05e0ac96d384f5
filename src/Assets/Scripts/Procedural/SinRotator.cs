/*
 * Swings the object around Z by amplitude × sin(time × speed) degrees, keeping the X and Y angles
 * captured in Awake, and draws the swing limits as editor gizmos.
 */
using UnityEngine;

public class SinRotator : MonoBehaviour
{
    public float amplitude = 30f;
    public float speed = 2.0f;

    Vector3 angle;

    void Awake()
    {
        angle = transform.eulerAngles;
    }

    void Update()
    {
        angle.z = amplitude * Mathf.Sin(Time.time * speed);
        transform.eulerAngles = angle;
    }

    void OnDrawGizmos()
    {
        // The two lines mark the extreme angles, ±amplitude from up.
        Gizmos.DrawLine(transform.position, transform.position + (Quaternion.Euler(0, 0, -amplitude) * Vector3.up));
        Gizmos.DrawLine(transform.position, transform.position + (Quaternion.Euler(0, 0, amplitude) * Vector3.up));
    }
}
