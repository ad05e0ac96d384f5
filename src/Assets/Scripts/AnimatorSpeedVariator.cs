/*
 * Sets the Animator to a random speed between minSpeed and maxSpeed when it starts.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimatorSpeedVariator : MonoBehaviour
{
    public float minSpeed = 0.9f;
    public float maxSpeed = 1.2f;

    public bool randomizeStartTime;

    void Start ()
    {
        var anim = GetComponent<Animator>();
        anim.speed = Random.Range (minSpeed, maxSpeed);
        // Advancing by a random time shifts where playback starts.
        if(randomizeStartTime)
            anim.Update (Random.Range (0f, anim.GetCurrentStateLength ()));
    }
}
