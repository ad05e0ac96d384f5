/*
 * Animates a transform's local scale to a target over transitionTime seconds, or sets it at once.
 * ScaleTo runs the coroutine and skips when the scale already matches. SnapTo cancels any
 * animation and sets the scale and target together, while SnapTransition jumps to the current
 * target.
 */
using UnityEngine;

public class ScaleTransitioner : MonoBehaviour
{
    public float transitionTime = 0.15f;
    public Transform targetTransform;

    /// <summary>
    /// The target SnapTransition applies before any other call has set one.
    /// </summary>
    Vector3 targetScale = Vector3.one;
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

        targetTransform.localScale = targetScale;
    }

    public void SnapTo(Vector3 newScale)
    {
        if (routine != null)
        {
            StopCoroutine(routine);
            routine = null;
        }

        targetScale = newScale;
        targetTransform.localScale = newScale;
    }

    public void ScaleTo(Vector3 newScale)
    {
        // Unity's Vector3 equality tolerates tiny floating-point differences, so a nearly equal
        // scale also counts as reached.
        if(targetTransform.localScale == newScale)
        {
            return;
        }

        if (routine != null)
        {
            StopCoroutine(routine);
            // Finishes the interrupted animation at its old target, so the new one starts from a
            // settled scale.
            targetTransform.localScale = targetScale;
        }

        targetScale = newScale;
        routine = StartCoroutine(ScaleRoutine());
    }

    System.Collections.IEnumerator ScaleRoutine()
    {
        float t = 0;
        var startScale = targetTransform.localScale;
        while (t < 1)
        {
            // E.g. 0.15 seconds at 60 fps takes about nine frames; Lerp clamps the final
            // overshoot.
            t += Time.deltaTime / transitionTime;
            targetTransform.localScale = Vector3.Lerp(startScale, targetScale, t);
            yield return null;
        }
        routine = null;
    }
}
