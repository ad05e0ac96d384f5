/*
 * Cinematic step that turns the unit found by unitHash to face the given direction, then finishes
 * immediately.
 */
using System.Collections;
using UnityEngine;

[Name("Unit/Look In Direction")]
public class CinematicLookInDirection : CinematicAction
{
	public int unitHash;
	public LookDirection direction;

	public override IEnumerator Perform(MonoBehaviour behaviour)
	{
		CinematicManager.Instance.GetActorComponent<Unit>(unitHash).LookInDirection(direction);
		yield break;
	}
}
