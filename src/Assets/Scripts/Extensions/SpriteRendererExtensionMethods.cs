using System.Collections;
using UnityEngine;

/// <summary>
/// Extension methods for a <see cref="SpriteRenderer"/>.
/// </summary>
public static class SpriteRendererExtensionMethods
{
    /// <summary>
    /// Slowly changes the renderer's color to the new one over the time given.
    /// </summary>
    public static IEnumerator FadeColor(this SpriteRenderer renderer, Color color, float time)
    {
        var start = renderer.color;
        var t = 0f;
        while (t < time)
        {
            t += Time.deltaTime;
            renderer.color = Color.Lerp(start, color, t / time);
            yield return null;
        }
        renderer.color = color;
    }

    /// <summary> Sets the renderer's sprite </summary>
    public static void SetSprite(this SpriteRenderer renderer, Sprite sprite)
    {
        renderer.sprite = sprite;
    }
}
