/*
 * Event asset that hides the battle grid through the static Grid class.
 */
using UnityEngine;

[Name("Grid/Hide Grid")]
public class HideGrid : GameEvent
{
	public override void Execute()
	{
		Grid.Hide();
	}
}
