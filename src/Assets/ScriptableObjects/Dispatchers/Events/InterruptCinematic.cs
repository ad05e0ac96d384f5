/*
 * Event asset that asks the cinematic manager to interrupt the running cinematic.
 */
using UnityEngine;

[Name("Cinematic/Interrupt Cinematic")]
public class InterruptCinematic : GameEvent
{
	public override void Execute()
	{
		CinematicManager.Instance.InterruptCinematic();
	}
}
