using System.Collections;
using UnityEngine;

/// <summary>
/// Extension methods for a <see cref="Transform"/>.
/// </summary>
public static class TransformExtensionMethods
{
    /// <summary>
    /// Moves the transform to the position, over the time given, or at the speed given (units per second).
    /// </summary>
    public static IEnumerator MoveTo(this Transform transform, Vector3 position, float time = 0f, float speed = 0f)
    {
        if (speed > 0f)
            time = Vector3.Distance(transform.position, position) / speed;

        var start = transform.position;
        var t = 0f;
        while (t < time)
        {
            t += Time.deltaTime;
            transform.position = Vector3.Lerp(start, position, t / time);
            yield return null;
        }
        transform.position = position;
    }

    /// <summary>
    /// Scales the transform to the local scale over the time given.
    /// </summary>
    public static IEnumerator ScaleTo(this Transform transform, Vector3 scale, float time)
    {
        var start = transform.localScale;
        var t = 0f;
        while (t < time)
        {
            t += Time.deltaTime;
            transform.localScale = Vector3.Lerp(start, scale, t / time);
            yield return null;
        }
        transform.localScale = scale;
    }
}
