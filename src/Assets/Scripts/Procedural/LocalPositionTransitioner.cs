/*
 * Moves a transform's local position to a target over transitionTime seconds with a coroutine, or
 * snaps it there directly. Only one move runs at a time; starting a new one first completes the
 * previous move instantly.
 */
using UnityEngine;

public class LocalPositionTransitioner : MonoBehaviour
{
    public float transitionTime = 0.15f;
    public Transform targetTransform;

    /// <summary>
    /// The value SnapTransition applies if TransitionTo has never been called.
    /// </summary>
    Vector3 targetPosition = Vector3.one;
    Coroutine routine;

    void Awake()
    {
        if (targetTransform == null)
        {
            targetTransform = transform;
        }
    }

    public void SnapTransition()
    {
        if (routine != null)
        {
            StopCoroutine(routine);
        }

        targetTransform.localPosition = targetPosition;
    }

    public void TransitionTo(Vector3 newPosition)
    {
        if (routine != null)
        {
            StopCoroutine(routine);
            // Jumps to the old target before taking the new one, so the next move starts from a
            // settled position rather than from partway through.
            targetTransform.localPosition = targetPosition;
        }

        targetPosition = newPosition;
        routine = StartCoroutine(MoveRoutine());
    }

    System.Collections.IEnumerator MoveRoutine()
    {
        float t = 0;
        var startPosition = targetTransform.localPosition;
        while (t < 1)
        {
            // E.g. a transitionTime of 0.15 at 60 fps reaches t ≥ 1 after about nine frames; Lerp
            // clamps the overshoot.
            t += Time.deltaTime / transitionTime;
            targetTransform.localPosition = Vector3.Lerp(startPosition, targetPosition, t);
            yield return null;
        }
        routine = null;
    }
}
