/*
 * Event asset that asks the cinematic manager to start a cinematic.
 */
using UnityEngine;

[Name("Cinematic/Start Cinematic")]
public class StartCinematic : GameEvent
{
	public override void Execute()
	{
		CinematicManager.Instance.StartCinematic();
	}
}
