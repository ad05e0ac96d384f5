/*
 * Singleton for the aura lights that survives scene loads by marking its game object
 * DontDestroyOnLoad. It exposes color, gradient, animation and flash entry points, which
 * AuraAmbience calls.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class AuraLights : Singleton<AuraLights>
{
	public override void InstanceAwake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void SetStaticColor(Color color)
	{
		
	}
	
	public void SetGradient(Gradient gradient, float cycleLength = 1.0f)
	{
		
	}
	
	public void SetColorAnimation(Gradient gradient, float cycleLength = 1.0f)
	{
		
	}

	public void FlashColor(Color color)
	{
		
	}
}
