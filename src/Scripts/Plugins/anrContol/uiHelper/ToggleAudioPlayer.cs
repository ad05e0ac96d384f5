/*
 * Plays a Toggle's sounds: the on or off clip when its value changes, and the hover clip on
 * pointer enter while it is interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ToggleAudioPlayer : MonoBehaviour, IPointerEnterHandler {

	public AudioClip clickOnClip;
	public AudioClip clickOffClip;
	public AudioClip hoverClip;

	Toggle toggle;

	void Awake() {
		toggle = GetComponent<Toggle> ();
		toggle.onValueChanged.AddListener (PlaySound);
	}

	void PlaySound(bool isOn) {
        // Changes made while this GameObject's own active flag is off play nothing.
        if(gameObject.activeSelf)
		    AudioManager.PlayClip (isOn ? clickOnClip : clickOffClip, false, 1f);
    }

    public void OnPointerEnter(PointerEventData eventData)
	{
		if (toggle != null && toggle.interactable && hoverClip)
		{
			AudioManager.PlayClip(hoverClip, false, 1f);
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (toggle.interactable)
			AudioManager.PlayClip(toggle.isOn? clickOnClip : clickOffClip, false, 1f) ;
	}
}
