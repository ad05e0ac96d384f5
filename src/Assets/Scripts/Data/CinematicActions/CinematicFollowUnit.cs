/*
 * Cinematic step that makes the camera follow the unit found by unitHash and finishes at once.
 */
using System.Collections;
using UnityEngine;

[Name("Camera/Follow Unit")]
public class CinematicFollowUnit : CinematicAction
{
	public int unitHash;

	public override IEnumerator Perform(MonoBehaviour behaviour)
	{
		CameraController.Instance.FollowUnit(CinematicManager.Instance.GetActorComponent<Unit>(unitHash));
		yield break;
	}
}
