/*
 * Fades every child sprite renderer between its recorded colour and full transparency, then
 * deactivates the object once it has faded out. Awake records each renderer's colour as the fully
 * opaque target. FadeIn, FadeOut and a left click all go through FadeAlpha, which stops any
 * running fade before starting a new one, so only one fade runs at a time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class SpriteGroupFade : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private Color[] rendererColors;
    [SerializeField] private SpriteRenderer[] spriteRenderers;

    private void Awake()
    {
        // Renderers and colours are captured once, so child renderers added later are not faded,
        // and colour changes made later are overwritten by the next fade.
        spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        rendererColors = new Color[spriteRenderers.Length];
        for (int i = 0; i < rendererColors.Length; i++)
        {
            rendererColors[i] = spriteRenderers[i].color;
        }
    }

    public void FadeIn()
    {
        gameObject.SetActive(true);
        FadeAlpha(1);
    }

    public void FadeOut()
    {
        // Already hidden, so there is nothing to fade; going on would reactivate the object just
        // to hide it again.
        if(!gameObject.activeSelf)
        {
            return;
        }
        FadeAlpha(0);
    }

    public void FadeAlpha(float target, float time = 0.1f)
    {
        // The object must be active for StartCoroutine to run.
        gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(FadeRoutine(target, time));
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        FadeAlpha(0, 0.1f);
    }

    public IEnumerator FadeRoutine(float target, float time = 0.1f)
    {
        // Starting from each renderer's current colour lets an interrupted fade continue from
        // where it stopped.
        Color[] startColors = new Color[spriteRenderers.Length];

        for (int i = 0; i < startColors.Length; i++)
        {
            startColors[i] = spriteRenderers[i].color;
        }

        float t = 0;
        while (t < 1)
        {
            // t can pass 1 on the last frame, but Color.Lerp clamps it, so the end colour is
            // exact; e.g. a time of 0.1 at 60 fps takes about six frames.
            t += Time.deltaTime / time;
            for (int i = 0; i < spriteRenderers.Length; i++)
            {
                Color start = startColors[i];
                Color end = rendererColors[i];
                // Only alpha is scaled: target 0 gives full transparency, and target 1 restores
                // the recorded colour exactly.
                end.a *= target;
                spriteRenderers[i].color = Color.Lerp(start, end, t);
            }
            yield return null;
        }

        // Only an exact zero target deactivates the object; partial fades leave it active.
        if(target == 0)
        {
            gameObject.SetActive(false);
        }
    }
}
