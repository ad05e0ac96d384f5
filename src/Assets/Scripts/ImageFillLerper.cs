/*
 * Animates an Image's fillAmount toward a requested value over lerpTime seconds through one
 * coroutine, restarted from the current fill on each new target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ImageFillLerper : MonoBehaviour
{
    [SerializeField]
    private float lerpTime = 0.5f;

    private float targetValue;
    private Image m_ImageComponent;
    private Coroutine lerpRoutine;

    private void Awake()
    {
        if (m_ImageComponent == null)
        {
            m_ImageComponent = GetComponent<Image>();
        }

        if (m_ImageComponent == null)
        {
            // With no Image the component disables itself, and LerpToValue then returns early.
            enabled = false;
        }
        else
        {
            targetValue = m_ImageComponent.fillAmount;
        }
    }

    public void SetLerpTime(float time)
    {
        lerpTime = time;
    }

    public void LerpToValue(float value)
    {
        // Repeat requests for the current target do nothing.
        if (m_ImageComponent == null || targetValue == value)
        {
            return;
        }

        targetValue = value;

        if (lerpRoutine != null)
        {
            StopCoroutine(lerpRoutine);
        }

        lerpRoutine = StartCoroutine(LerpRoutine());
    }

    private IEnumerator LerpRoutine()
    {
        float t = 0;
        var startValue = m_ImageComponent.fillAmount;
        while (m_ImageComponent.fillAmount != targetValue)
        {
            // Lerp clamps t at 1 and then returns exactly targetValue, ending the loop; at
            // lerpTime 0.5 and 60 fps t gains about 0.033 a frame, about 30 frames.
            t += Time.deltaTime / lerpTime;
            m_ImageComponent.fillAmount = Mathf.Lerp(startValue, targetValue, t);
            yield return null;
        }
    }
}
