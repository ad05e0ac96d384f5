/*
 * Moves a Rigidbody character from directional input. SetActorByControl builds the desired
 * direction from the character's facing and also translates the body directly. FixedUpdate turns
 * that direction into velocity scaled by moveSpeed.
 */
using UnityEngine;

public class BaseChar : MonoBehaviour
{
    internal Rigidbody rigid;
    public float moveSpeed = 200f;
    private Vector3 directionDesired;
    private Vector3 directionForce;

    float inputTolerance = 0.1f;
    float inputMagnitude;

    void Awake()
    {
        rigid = GetComponent<Rigidbody>();
    }

    void Update()
    {
    }

    void FixedUpdate()
    {
        inputMagnitude = directionDesired.magnitude + directionForce.magnitude;

        // Below this tolerance, the velocity is left as it is.
        if (inputMagnitude > inputTolerance)
        {
            var final = directionDesired * moveSpeed;
            // Keeps the existing vertical velocity, so gravity still acts.
            final.y = rigid.velocity.y;
            final += directionForce;
            
            directionForce *= 0.9f;
            
            if (directionForce.magnitude < inputTolerance)
            {
                directionForce = Vector3.zero;
            }
            
            rigid.velocity = final;
        }

    }

    public virtual void SetActorByControl(float xInput, float yInput)
    {
        directionDesired = new Vector3();
        // Input is relative to the character's facing: y moves along forward and x along right.
        directionDesired = transform.forward * yInput + transform.right * xInput;

        // Also moves the body directly, scaled by frame time, on top of the velocity set in
        // FixedUpdate.
        rigid.transform.Translate(directionDesired * Time.deltaTime * 100, Space.World);
    }
}
