/*
 * Keeps a 0-to-1 slider pinned full by pushing every value change back to the maximum. Without a
 * Slider on the same object, it disables itself and logs an error.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderForceFill : MonoBehaviour
{
	private Slider slider;

	private void Awake()
	{
		slider = GetComponent<Slider>();
		if (slider)
		{
			slider.onValueChanged.AddListener(Enforce);
			return;
		}
		base.enabled = false;
		Debug.LogError("Slider Force Fill added to an object without a slider component! Consider removing it!");
	}

	private void Enforce(float value)
	{
		// Sliders with any other range are left alone.
		if (slider.minValue == 0f && slider.maxValue == 1f)
		{
			slider.normalizedValue = 1f;
		}
	}
}
