/*
 * Event asset that starts the crafting tutorial.
 */
using UnityEngine;

[Name("Tutorial/Start Crafting Tutorial")]
public class StartCraftingTutorial : GameEvent
{
	public override void Execute()
	{
		CraftingTutorial.Instance.StartTutorial();
	}
}
