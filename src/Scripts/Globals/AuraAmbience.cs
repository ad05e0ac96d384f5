/*
 * Applies this object's serialized light mode once at Start. Static sends a single color and
 * Gradient sends a gradient with its cycle length to the AuraLights singleton. Any other mode
 * value makes no call.
 */
using UnityEngine;

/// <summary>
/// Sets the ambient colors of the background lights.
/// </summary>
public class AuraAmbience : MonoBehaviour
{
	[SerializeField] private AuraLightMode auraMode = AuraLightMode.Gradient;
	[SerializeField] private Color staticColor = Color.white;
	[SerializeField] private Gradient gradient;
	[SerializeField] private float gradientLength = 3.0f;


	private void Start()
	{
		switch (auraMode)
		{
			case AuraLightMode.Static:
				AuraLights.Instance.SetStaticColor(staticColor);
				break;
			case AuraLightMode.Gradient:
				AuraLights.Instance.SetGradient(gradient, gradientLength);
				break;
		}
	}
}
