/*
 * Event asset that opens or closes a location unless the location is already cleared.
 */
using UnityEngine;

[Name("Locations/Set Location Open")]
public class SetLocationOpen : GameEvent
{
	public Location location;

	public bool open = true;

	public override void Execute()
	{
		// Cleared locations are never reopened or closed here.
		if (location.cleared)
		{
			return;
		}

		location.open = open;
		// Opening also makes the location visible. Closing leaves visibility unchanged.
		if (open)
		{
			location.visible = true;
		}
	}
}
