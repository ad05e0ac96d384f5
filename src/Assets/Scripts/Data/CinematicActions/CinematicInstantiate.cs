/*
 * Cinematic step that spawns prefab at a grid coordinate and finishes immediately. The spawned
 * object keeps the prefab's rotation unless useObjectRotation is off.
 */
using UnityEngine;
using System.Collections;

public class CinematicInstantiate : CinematicAction
{
	public GameObject prefab;
	/// <summary>
	/// The starting point for the object.
	/// </summary>
	public Vector2 location;
	public bool useObjectRotation = true;
	/// <summary>
	/// This flag is read only when useObjectRotation is false, and it picks the right or left
	/// rotation.
	/// </summary>
	public bool facingRight = true;

	public override IEnumerator Perform(MonoBehaviour behaviour)
	{
		var go = Instantiate(prefab, location.CoordinatesToWorldPosition(), prefab.transform.rotation);
		if (!useObjectRotation)
		{
			go.transform.rotation = facingRight ? DCVariables.RightRotation : DCVariables.LeftRotation;
		}
		yield break;
	}
}
