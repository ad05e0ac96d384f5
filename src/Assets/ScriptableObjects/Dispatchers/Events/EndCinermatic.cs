/*
 * Event asset that asks the cinematic manager to end the current cinematic.
 */
using UnityEngine;

[Name("Cinematic/End Cinematic")]
public class EndCinematic : GameEvent
{
	public override void Execute()
	{
		CinematicManager.Instance.EndCinematic();
	}
}
