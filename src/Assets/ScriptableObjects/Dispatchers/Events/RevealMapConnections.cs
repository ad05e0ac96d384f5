/*
 * Event asset that hands itself to the map controller to reveal connections. Its fields are
 * configuration for that controller.
 */
using System.Collections.Generic;
using UnityEngine;

[Name("Map/Reveal Connections")]
public class RevealMapConnections : GameEvent {
	public List<MapConnection> connections = new List<MapConnection>();
	public bool autosave;
	/// <summary>
	/// Stored here for the map controller; this class never reads it.
	/// </summary>
	public bool waitForSceneTransition;

	public EventCollection OnCompleteEvents;

	public override void Execute()
	{
		// The whole asset is passed, so the controller can reach the connections, flags and
		// completion events together.
		MapController.Instance.RevealConnections(this);
	}
}
