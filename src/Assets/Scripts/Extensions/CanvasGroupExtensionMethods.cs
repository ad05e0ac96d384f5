using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Show, hide and fade helpers for CanvasGroup.
/// </summary>
public static class CanvasGroupExtensionMethods
{
    /// <summary> Enables the blocksRaycasts property of a CanvasGroup component </summary>
    /// <param name="canvasGroup"></param>
    public static void EnableRaycasts(this CanvasGroup canvasGroup)
    {
        canvasGroup.blocksRaycasts = true;
    }

    /// <summary> Disables the blocksRaycasts property of a CanvasGroup component </summary>
    /// <param name="canvasGroup"></param>
    public static void DisableRaycasts(this CanvasGroup canvasGroup)
    {
        canvasGroup.blocksRaycasts = false;
    }

    /// <summary> Rapidly sets the visibility properties of a CanvasGroup </summary>
    /// <param name="canvasGroup"> the canvasGroup to edit </param>
    /// <param name="visible"> the new visibility </param>
    public static void SetVisibile(this CanvasGroup canvasGroup, bool visible)
    {
        // Convert.ToInt16 gives 1 for true and 0 for false, so alpha is either fully opaque or
        // fully transparent.
        canvasGroup.alpha = System.Convert.ToInt16(visible);
        canvasGroup.interactable = visible;
        canvasGroup.blocksRaycasts = visible;
    }

    /// <summary>
    /// The slow calculation of fading in a CanvasGroup.
    /// </summary>
    /// <param name="time"> the time over which to fade (no parabolas!) </param>
    public static IEnumerator FadeIn(this CanvasGroup canvasGroup, float time)
    {
        // Uses unscaled time, so the fade still runs while Time.timeScale is 0. Each frame steps
        // by deltaTime/time, so 0 to 1 takes time seconds, and starting from 0.5 takes half that.
        while (canvasGroup.alpha != 1f)
        {
            // fade the panel in
            canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, 1f, Time.unscaledDeltaTime / time);
            yield return null;
        }

        // finally, activate it
        canvasGroup.interactable = true;
        // Interaction is only enabled once alpha has reached 1, so a half-faded panel cannot be
        // clicked.
        canvasGroup.blocksRaycasts = true;
    }

    /// <summary> 
    /// The slow calculation of fading out a CanvasGroup.
    /// </summary>
    /// <param name="time"> the time over which to fade (no parabolas). </param>
    public static IEnumerator FadeOut(this CanvasGroup canvasGroup, float time)
    {
        // deactivate
        canvasGroup.blocksRaycasts = false;
        // Input is cut off before fading starts, so the panel ignores clicks for the whole fade
        // out.
        canvasGroup.interactable = false;

        // Same timing as FadeIn: a full 1 to 0 fade takes time seconds of unscaled time.
        while (canvasGroup.alpha != 0f)
        {
            // fade the panel out
            canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, 0f, Time.unscaledDeltaTime / time);
            yield return null;
        }
    }

    /// <summary>
    /// The slow calculation of fading in a CanvasGroup.
    /// </summary>
    /// <param name="time"> the time over which to fade (no parabolas!) </param>
    public static IEnumerator FadeIn(this CanvasGroup canvasGroup, float time, Action OnComplete = null)
    {
        // With two arguments, C# picks the overload without the optional parameter. This call
        // reaches the plain fade rather than recursing.
        yield return FadeIn(canvasGroup, time);
        OnComplete?.Invoke();
    }

    /// <summary> 
    /// The slow calculation of fading out a CanvasGroup.
    /// </summary>
    /// <param name="time"> the time over which to fade (no parabolas). </param>
    public static IEnumerator FadeOut(this CanvasGroup canvasGroup, float time, Action OnComplete = null)
    {
        yield return FadeOut(canvasGroup, time);
        OnComplete?.Invoke();
    }
}
