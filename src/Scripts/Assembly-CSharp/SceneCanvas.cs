/*
 * On Start, re-parents this canvas under the PlayerScreen instance as its first child, zeroed and
 * unscaled, and renders it through that screen's camera.
 */
using UnityEngine;

public class SceneCanvas : MonoBehaviour
{
	public Canvas canvas;

	private void Start()
	{
		canvas.worldCamera = PlayerScreen.Instance.ScreenCamera;
		base.transform.SetParent(PlayerScreen.Instance.transform, false);
		base.transform.SetAsFirstSibling();
		base.transform.localPosition = Vector3.zero;
		canvas.transform.localPosition = Vector3.zero;
		canvas.transform.localScale = Vector3.one;
	}
}
