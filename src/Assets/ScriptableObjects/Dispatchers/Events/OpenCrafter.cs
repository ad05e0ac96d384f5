/*
 * Event asset that shows the crafting screen for a given crafter.
 */
using UnityEngine;

[Name("Stores/Open Crafter")]
public class OpenCrafter : GameEvent
{
	public Crafter crafter;

	public override void Execute()
	{
		CraftingScreen.Instance.Show(crafter);
	}
}
