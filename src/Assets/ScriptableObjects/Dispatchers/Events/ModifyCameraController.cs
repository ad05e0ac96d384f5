/*
 * Event asset that sets the size of the camera bounds rectangle, leaving its position as it is.
 */
using UnityEngine;

[Name("Scene/Modify Cam Controller")]
public class ModifyCameraController : GameEvent
{
	public Vector2 boundsSize;

	public override void Execute()
	{
		CameraSettings.Instance.boundsRect.size = boundsSize;
	}
}
