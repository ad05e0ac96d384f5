/*
 * Plays UI sounds for a selectable. The hover clip plays on pointer enter and on selection, and
 * the click clip plays on pointer click or submit when the selectable is interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonAudioPlayer : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, ISelectHandler, ISubmitHandler
{
	[SerializeField]
	private bool mustBeInteractable = true;

	[SerializeField]
	private AudioClip clickClip;

	[SerializeField]
	private AudioClip hoverClip;

	private Selectable selectable;

	void Awake()
	{
		selectable = gameObject.GetComponent<Selectable>();		
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		// With mustBeInteractable off, the hover sound ignores the selectable's state.
		if (!mustBeInteractable && hoverClip)
		{
			AudioManager.PlayClip(hoverClip, false, 1f);
			return;
		}

		if (selectable != null && selectable.IsInteractable() && hoverClip)
		{
			AudioManager.PlayClip(hoverClip, false, 1f);
		}

	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// Clicks go through OnSubmit, so mouse and submit input share the interactable check.
		OnSubmit(eventData);
	}

	public void OnSelect(BaseEventData eventData)
	{
		AudioManager.PlayClip(hoverClip, false, 1f);
	}

	public void OnSubmit(BaseEventData eventData)
	{
		if(selectable.IsInteractable())
			AudioManager.PlayClip(clickClip, false, 1f);
	}

	/// <summary>
	/// Plays the click clip without checking interactability.
	/// </summary>
	public void PlayClick()
	{
		AudioManager.PlayClip(clickClip, false, 1f);
	}
}
