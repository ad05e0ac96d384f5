/*
 * Copies a slider's value into a text label each time it changes, using the float's default
 * formatting.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SliderToTextValue : MonoBehaviour
{
	public TextMeshProUGUI text;

	public Slider slider;

	private void Awake()
	{
		slider.onValueChanged.AddListener(delegate(float value)
		{
			text.text = value.ToString();
		});
	}

	private void OnValidate()
	{
		// Editor-time only: finds a label among the children, inactive ones included, when none is
		// assigned.
		if (text == null)
		{
			text = GetComponentInChildren<TextMeshProUGUI>(true);
		}
	}
}
