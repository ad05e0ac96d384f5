/*
 * Event asset that sets a location's visible flag, which defaults to true.
 */
using UnityEngine;

[Name("Locations/Set Location Visible")]
public class SetLocationVisible : GameEvent 
{
	public Location location;

	public bool visible = true;

	public override void Execute()
	{
		location.visible = visible;
	}
}
