/*
 * Moves a RectTransform's anchored position to a target over transitionTime seconds, with one move
 * running at a time. A new TransitionTo first snaps to the previous target, so a move never starts
 * from a half-finished spot.
 */
using System.Collections;
using UnityEngine;

public class AnchoredPositionTransitioner : MonoBehaviour
{
    [SerializeField]
    private float transitionTime = .15f;

    public RectTransform TargetTransform { get { return targetTransform; } }
    [SerializeField]
    private RectTransform targetTransform;

    private Vector2 targetPosition = Vector2.zero;

    private Coroutine routine;

    private void Awake()
    {
        if (targetTransform == null)
        {
            targetTransform = transform as RectTransform;
        }
    }

    public void SnapTransition()
    {
        if (routine != null)
            StopCoroutine(routine);

        targetTransform.anchoredPosition = targetPosition;
    }

    public void SnapTo(Vector2 newPosition)
    {
        // Sets the position only, leaving the stored target unchanged.
        targetTransform.anchoredPosition = newPosition;
    }

    public void TransitionTo(Vector2 newPosition)
    {
        if (routine != null)
        {
            StopCoroutine(routine);
            targetTransform.anchoredPosition = targetPosition;
        }

        targetPosition = newPosition;

        routine = StartCoroutine(MoveRoutine());
    }

    private IEnumerator MoveRoutine()
    {
        float t = 0;

        Vector3 startPosition = targetTransform.anchoredPosition;

        while (t < 1)
        {
            // t passes 1 on the last frame, but Vector3.Lerp clamps it, so the move ends exactly
            // on the target; 0.15 s at 60 fps takes about 9 frames.
            t += Time.deltaTime / transitionTime;
            targetTransform.anchoredPosition = Vector3.Lerp(startPosition, targetPosition, t);
            yield return null;
        }

        routine = null;
    }
}
