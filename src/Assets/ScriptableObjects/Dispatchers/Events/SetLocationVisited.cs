/*
 * Event asset that sets a location's visited flag, which defaults to true.
 */
using UnityEngine;

[Name("Locations/Set Location Visited")]
public class SetLocationVisited : GameEvent
{
	public Location location;

	public bool visited = true;

	public override void Execute()
	{
		location.visited = visited;
	}
}
