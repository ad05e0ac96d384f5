/*
 * Mirrors a ScrollRect's scroll position one way into optional horizontal and vertical sliders.
 * Each slider shows only when the content overflows the viewport on that axis, and this is
 * recomputed on enable and whenever Refresh is called.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectToSliderValue : MonoBehaviour
{
	public Slider horizontalSlider;

	public Slider verticalSlider;

	private ScrollRect sRect;

	private void Awake()
	{
		if (null == sRect)
		{
			sRect = GetComponent<ScrollRect>();
		}
		if (horizontalSlider)
		{
			// The slider value is set straight from the normalized x position, which runs from 0
			// to 1.
			sRect.onValueChanged.AddListener(delegate(Vector2 value)
			{
				horizontalSlider.value = value.x;
			});
		}
		if (verticalSlider)
		{
			sRect.onValueChanged.AddListener(delegate(Vector2 value)
			{
				verticalSlider.value = value.y;
			});
		}
	}

	private void OnEnable()
	{
		Refresh();
	}

	public void Refresh()
	{
		// A coroutine can't be started on an inactive object, so Refresh does nothing then;
		// OnEnable runs it again once active.
		if (base.gameObject.activeInHierarchy)
		{
			StartCoroutine(Rebuild());
		}
	}

	private IEnumerator Rebuild()
	{
		if (null == sRect)
		{
			sRect = GetComponent<ScrollRect>();
		}
		if (horizontalSlider != null)
		{
			horizontalSlider.gameObject.SetActive(false);
		}
		if (verticalSlider != null)
		{
			verticalSlider.gameObject.SetActive(false);
		}
		// Waits for the end of the frame so layout has sized the content and viewport before
		// comparing; e.g. content 800 high in a 600-high viewport shows the vertical slider.
		yield return new WaitForEndOfFrame();
		if (horizontalSlider != null)
		{
			horizontalSlider.gameObject.SetActive(sRect.content.rect.width > sRect.viewport.rect.width);
		}
		if (verticalSlider != null)
		{
			verticalSlider.gameObject.SetActive(sRect.content.rect.height > sRect.viewport.rect.height);
		}
	}
}
