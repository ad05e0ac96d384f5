/*
 * Moves an object along a randomly wobbling heading and periodically sends it back to its starting
 * point. Awake records the start, parks the object far away and schedules the first reset; Update
 * moves it each frame and, once the scheduled time passes, resets position, scale and heading and
 * schedules the next reset 10 to 25 seconds later by default.
 */
using UnityEngine;

public class Seagull : MonoBehaviour
{
    public float speed = 3;
    public float rotationSpeed = 3;
    public float spawnWidth = 3;
    public float flightAmplitude = 45;
    public float minRandomTime = 10;
    public float maxRandomTime = 25;
    public Vector3 flightDirection = new Vector3(-1, 1);

    float resetTime;
    float flightRotation;

    Vector3 startPos;

    private void Awake()
    {
        startPos = transform.position;
        resetTime = Time.time + Random.Range(minRandomTime, maxRandomTime);
        // Parked far off so it stays out of view until the first reset.
        transform.position = new Vector3(0, 10000);
    }

    void Update()
    {
        flightRotation += Random.Range(-rotationSpeed, rotationSpeed) * Time.deltaTime; // add some more variation to the flight direction
        transform.position += Quaternion.Euler(0, 0, flightRotation) * flightDirection * Time.deltaTime * speed; // move in the specified direction

        if (Time.time > resetTime)
        {
            transform.position = startPos;
            transform.localScale = Vector3.one * Random.Range(0.52f, 0.8f);
            flightRotation = Random.Range(-flightAmplitude, flightAmplitude);
            resetTime = Time.time + Random.Range(minRandomTime, maxRandomTime);
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.DrawRay(transform.position, flightDirection);
        Gizmos.DrawRay(transform.position, Quaternion.Euler(0, 0, -flightAmplitude) * flightDirection);
        Gizmos.DrawRay(transform.position, Quaternion.Euler(0, 0, flightAmplitude) * flightDirection);
        Gizmos.DrawLine(transform.position + new Vector3(-spawnWidth, 0), transform.position + new Vector3(spawnWidth, 0));
    }

    private void OnValidate()
    {
        // Normalized so speed alone sets units per second.
        flightDirection = flightDirection.normalized;
    }
}
