/*
 * Event asset that sets every non-null connection in its list to one visibility value.
 */
using System.Collections.Generic;
using UnityEngine;

[Name("Map/Set Map Connection Visible")]
public class SetMapConnectionsVisible : GameEvent {
	public List<MapConnection> connections;

	[Toggle]
	public bool visible;

	public override void Execute()
	{
		foreach (var connection in connections)
		{
			// Null entries are skipped rather than stopping the loop. They are logged only in
			// debug builds.
			if (connection == null)
			{
				if (Debug.isDebugBuild)
				{
					Debug.Log("Connection Missing!");
				}
				continue;
			}
			// The same visible value is written to each remaining connection, whether it shows or
			// hides them.
			connection.visible = visible;
		}
	}
}
