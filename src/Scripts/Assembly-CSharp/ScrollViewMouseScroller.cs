/*
 * Lets the user drag a ScrollRect's view while holding the middle mouse button, shifting its
 * normalized position by the mouse movement each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollViewMouseScroller : MonoBehaviour
{
	[Range(0f, 1f)]
	public float speed = 0.15f;

	private ScrollRect scrollRect;

	private Vector3 lastMousePos;

	/// <summary>
	/// An integer from -1 to 1 that flips the drag direction; OnValidate turns 0 into 1 so dragging
	/// never does nothing.
	/// </summary>
	[Range(-1f, 1f)]
	public int dirMultiplier;

	private void Awake()
	{
		if (null == scrollRect)
		{
			scrollRect = GetComponent<ScrollRect>();
		}
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Mouse2))
		{
			lastMousePos = Input.mousePosition;
		}
		if (Input.GetKey(KeyCode.Mouse2))
		{
			// The per-frame pixel delta is scaled by frame time, speed and direction; e.g. 100 px
			// in a 0.02 s frame at speed 0.15 moves 0.3 normalized units, and the result is then
			// clamped to 0..1.
			Vector2 vector = (Input.mousePosition - lastMousePos) * Time.deltaTime * speed * dirMultiplier;
			Vector2 normalizedPosition = new Vector2(Mathf.Clamp(scrollRect.normalizedPosition.x + vector.x, 0f, 1f), Mathf.Clamp(scrollRect.normalizedPosition.y + vector.y, 0f, 1f));
			scrollRect.normalizedPosition = normalizedPosition;
			// Moving the anchor every frame makes the next delta cover only that frame's movement.
			lastMousePos = Input.mousePosition;
		}
	}

	private void OnValidate()
	{
		if (dirMultiplier == 0)
		{
			dirMultiplier = 1;
		}
	}
}
