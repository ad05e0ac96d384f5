/*
 * Fades a full-screen image through its CanvasGroup and exposes itself as the static Instance. On
 * Start it fades from the current alpha to clear over 0.15 seconds. The fades are coroutines for
 * callers to run, timed with unscaled time. They block raycasts while running and afterwards only
 * when left fully opaque.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScreenFader : MonoBehaviour
{
    public static ScreenFader Instance;

    [SerializeField] private Image image;
    [SerializeField] private CanvasGroup canvasGroup;

    public void Awake() {

        Instance = this;

    }

    private void Start()
    {
        StartCoroutine(FadeToAlpha(0, 0.15f));
    }

    public void SetColor(Color c) {
        image.color = c;
    }

    public IEnumerator FadeColorAndAlpha(Color targetColor, float targetAlpha, float fadeTime) {

        canvasGroup.blocksRaycasts = true;
        float t = 0;
        float alpha = canvasGroup.alpha;
        Color color = image.color;
        while (t < 1) {
            // t reaches 1 after fadeTime seconds of unscaled time, so fades run even when
            // timeScale is 0. For example, fadeTime 0.5 at 60 frames per second takes about 30
            // frames.
            t += Time.unscaledDeltaTime / fadeTime;
            canvasGroup.alpha = Mathf.Lerp(alpha, targetAlpha, t);
            image.color = Color.Lerp(color, targetColor, t);
            yield return null;
        }
        canvasGroup.alpha = targetAlpha;
        // Exact comparison: only a target alpha of 1 keeps raycasts blocked, so any partly clear
        // result lets clicks through.
        if(targetAlpha == 1.0f) {
            canvasGroup.blocksRaycasts = true;
        }
        else {
            canvasGroup.blocksRaycasts = false;
        }
    }

    public IEnumerator FadeToAlpha(float targetAlpha, float fadeTime)
    {
        Color imageColor = image.color;
        // The image alpha is forced to 1 so canvasGroup.alpha alone decides how opaque the fade
        // is.
        imageColor.a = 1;
        image.color = imageColor;
        canvasGroup.blocksRaycasts = true;
        float t = 0;
        float startingAlpha = canvasGroup.alpha;
        while (t < 1)
        {
            t += Time.unscaledDeltaTime / fadeTime;
            canvasGroup.alpha = Mathf.Lerp(startingAlpha, targetAlpha, t);
            yield return null;
        }
        canvasGroup.alpha = targetAlpha;
        if (targetAlpha == 1.0f)
        {
            canvasGroup.blocksRaycasts = true;
        }
        else {
            canvasGroup.blocksRaycasts = false;
        }
    }


    public IEnumerator FadeToAlpha(float targetAlpha, float fadeTime, System.Action OnFadeComplete)
    {

        Color imageColor = image.color;
        imageColor.a = 1;
        image.color = imageColor;

        canvasGroup.blocksRaycasts = true;

        float t = 0;
        float startingAlpha = canvasGroup.alpha;
        while (t < 1)
        {
            t += Time.unscaledDeltaTime / fadeTime;
            canvasGroup.alpha = Mathf.Lerp(startingAlpha, targetAlpha, t);
            yield return null;
        }
        canvasGroup.alpha = targetAlpha;

        if (targetAlpha == 1.0f)
        {
            canvasGroup.blocksRaycasts = true;
        }
        else
        {
            canvasGroup.blocksRaycasts = false;
        }

        // Runs after the final alpha and raycast state are set. If the coroutine is stopped early,
        // it is never called.
        OnFadeComplete?.Invoke();

    }



}
