/*
 * Event asset that starts the customization tutorial.
 */
using UnityEngine;

[Name("Tutorial/Start Customization Tutorial")]
public class StartCustomizationTutorial : GameEvent
{
	public override void Execute()
	{
		CustomizationTutorial.Instance.StartTutorial();
	}
}
