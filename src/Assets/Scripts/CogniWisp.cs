/*
 * Moves a sprite along a curving path to the target given by Init, then hides the sprite and
 * spawns an impact effect at the target. The movement runs in a coroutine started on enable and
 * takes one step per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CogniWisp : MonoBehaviour
{
    [SerializeField] private GameObject wispImpact;
    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private float speed = 5f;
    [SerializeField] private float rotatingSpeed = 5f;

    private Vector3 velocity;
    private Vector3 targetPosition;
    private void OnEnable()
    {
        StartCoroutine(MoveRoutine());
    }

    private IEnumerator MoveRoutine()
    {
        while (Vector3.Distance(targetPosition, transform.position) > 0.5f)
        {
            // Turns the velocity toward the target at full speed; a larger rotatingSpeed turns it
            // faster, and raising it by 15 each second tightens the curve over time.
            velocity = Vector3.Slerp(velocity, (targetPosition - transform.position).normalized * speed, Time.deltaTime * rotatingSpeed);
            rotatingSpeed += Time.deltaTime * 15f;
            transform.position += velocity * Time.deltaTime;
            
            yield return null;
        }
        // Reached once the wisp is within 0.5 units of the target.
        spriteRenderer.enabled = false;
        Instantiate(wispImpact, targetPosition, wispImpact.transform.rotation);
    }

    public void Init(Vector3 targetPosition, Vector3 startingVelocity)
    {
        this.targetPosition = targetPosition;
        velocity = startingVelocity;
    }
}
