/*
 * Event asset that holds a serialized camera-movement flag for the inspector.
 */
using UnityEngine;

[Name("Camera/Set Can Move Camera")]
public class SetCanMoveCamera : GameEvent
{
	#pragma warning disable 0414
	public bool canMove = true;
	#pragma warning restore 0414

	public override void Execute()
	{
	}
}
