/*
 * Event asset that marks a location cleared or not cleared.
 */
using UnityEngine;

[Name("Locations/Set Location Cleared")]
public class SetLocationCleared : GameEvent
{
	public Location location;

	public bool cleared = true;

	public override void Execute()
	{
		// A null location logs an error with this asset as context, then does nothing.
		if (location == null)
		{
			Debug.LogError("Location is null on SetLocationCleared!", this);
			return;
		}
		location.cleared = cleared;
		// Clearing also closes the location. Un-clearing leaves its open flag as it was.
		if (cleared)
		{
			location.open = false;
		}
	}
}
