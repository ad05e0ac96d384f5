/*
 * Cinematic step that pans the camera from its current position to a grid coordinate over duration
 * seconds, eased by movementCurve, and can also change the camera size.
 */
using System.Collections;
using UnityEngine;

[Name("Camera/Look At Coordinates")]
public class CinematicCameraLookAt : CinematicAction
{
	[UnityEngine.Serialization.FormerlySerializedAs("includeZoom")] public bool changeSize;
	[UnityEngine.Serialization.FormerlySerializedAs("zoomSize")] public float size;
	public AnimationCurve movementCurve = DCVariables.SimpleAnimCurve;
	public Vector2 coordinates;
	public float duration = 1;

	void OnValidate()
	{
		// With changeSize off, size is zeroed so that Perform keeps the current camera size.
		if (!changeSize)
			size = 0;
	}

	public override IEnumerator Perform(MonoBehaviour behaviour)
	{
		CameraController cameraController = CameraController.Instance;
		float t = 0;
		float startSize = cameraController.CameraSize;
		// The target size never drops below 7. For example, a size of 5 becomes 7, and a size of 0
		// keeps the current size, also floored at 7.
		float endSize = Mathf.Max(7, size > 0 ? size : cameraController.CameraSize);
		Vector3 startPos = cameraController.Position;
		// Any follow target is cleared before the camera is warped on each frame.
		cameraController.ClearFollowTarget();
		while (t < 1)
		{
			// A duration of 0 makes t infinite, so the loop runs only one frame.
			t += (Time.deltaTime / duration);
			cameraController.SetSize(Mathf.Lerp(startSize, endSize, movementCurve.Evaluate(t)));
			// The target is recomputed on each frame, converted to camera-local space and clamped
			// to the camera bounds.
			Vector3 endPos = coordinates.CoordinatesToWorldPosition();
			endPos = cameraController.ConvertWorldToLocalPosition(endPos);
			endPos = cameraController.ClampToBounds(endPos);
			cameraController.Warp(Vector3.Lerp(startPos, endPos, movementCurve.Evaluate(t)));
			yield return null;
		}
	}
}
