/*
 * Fades the screen to color over time seconds, using the color's own alpha as the target. For
 * example, (0,0,0,1) fades to opaque black and (0,0,0,0) to clear. It can then set the fader's
 * color back to black.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CinematicScreenFader : CinematicAction
{
    [SerializeField] public float time = 1f;
    [SerializeField] public Color color = Color.black;
    [SerializeField] public bool resetColorToBlack;

    public override IEnumerator Perform(MonoBehaviour behaviour)
    {
        yield return ScreenFader.Instance.FadeColorAndAlpha(color, color.a, time);

        if(resetColorToBlack)
        {
            // Runs only after the fade coroutine has finished.
            ScreenFader.Instance.SetColor(Color.black);
        }

        yield break;
    }
}
