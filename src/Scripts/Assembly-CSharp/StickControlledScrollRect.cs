/*
 * Scrolls a ScrollRect's content with the right stick by moving the content transform directly
 * each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class StickControlledScrollRect : MonoBehaviour
{
	[SerializeField]
	private ScrollRect scrollRect;

	private GlobalActionsListener globalActions;

	private void Awake()
	{
		globalActions = Singleton<GlobalActionsListener>.Instance;
	}

	private void Update()
	{
		RectTransform content = scrollRect.content;
		// Moves 6.5 world units per second at full deflection; a positive stick value moves the
		// content down, and nothing here clamps it.
		content.position -= Vector3.up * globalActions.RightStickVertical * Time.deltaTime * 6.5f;
	}

	private void OnValidate()
	{
		scrollRect = GetComponent<ScrollRect>();
	}
}
