/*
 * Event asset that opens a given cinematic through the cinematic manager.
 */
using UnityEngine;

[Name("Cinematic/Open Cinematic")]
public class OpenCinematic : GameEvent {

	public Cinematic cinematic;

	public override void Execute()
	{
		CinematicManager.Instance.OpenCinematic(cinematic);
	}

}
