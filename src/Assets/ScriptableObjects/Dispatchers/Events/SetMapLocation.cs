/*
 * Event asset that sets GameManager.CurrentNode to a location's identifier.
 */
using UnityEngine;

[Name("System/Set Node Location")]
public class SetMapLocation : GameEvent
{
	public Location location;

	public override void Execute()
	{
		GameManager.CurrentNode = location.identifier;
	}
}
