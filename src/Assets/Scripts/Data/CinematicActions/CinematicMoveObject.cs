/*
 * Cinematic step that moves an actor's transform from one grid coordinate to another over time
 * seconds, eased by movementCurve.
 */
using UnityEngine;
using System.Collections;

public class CinematicMoveObject : CinematicAction
{
	public int actorHash;
	public Vector2 startCoordinates;
	public Vector2 endCoordinates;
	public AnimationCurve movementCurve;
	/// <summary>
	/// The number of seconds the object takes to move.
	/// </summary>
	public float time = 1;

	public override IEnumerator Perform(MonoBehaviour behaviour)
	{
		float t = 0;
		Transform obj = CinematicManager.Instance.GetActorComponent<Transform>(actorHash);
		while (t < 1)
		{
			// For example, with time 2 at 60 fps, t grows by about 0.0083 per frame and reaches 1
			// after about 120 frames. The last step may push t past 1.
			t += Time.deltaTime / time;
			obj.position = Vector3.Lerp(startCoordinates.CoordinatesToWorldPosition(), endCoordinates.CoordinatesToWorldPosition(), movementCurve.Evaluate(t));
			yield return null;
		}
	}
}
