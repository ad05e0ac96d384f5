/*
 * Shows a localized text panel when this object is left-clicked and, the first time, hands out
 * item rewards. The optional boolean asset records whether the object was already used. Start sets
 * the collider and, optionally, the object's active state from it. A click flips it to true, so
 * rewards are given only once. While the rewards popup is open, pointer exit keeps the text panel
 * up; the popup closes it through the callback passed to it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class ContextObject : MonoBehaviour, IPointerClickHandler, IPointerExitHandler, IPointerEnterHandler
{
    [LocalizationKey]
    [SerializeField]
    string textKey;
    [SerializeField]
    AudioClip interactAudioClip;
    [SerializeField]
    AudioClip hoverAudioClip;
    [SerializeField]
    bool disableIfNotInteractable;
    [SerializeField]
    Boolean boolean;
    [SerializeField]
    Collider2D pointerCollider;
    [SerializeField]
    ItemReward[] itemRewards;

    ContextScreen contextScreen;
    ItemRewardsPopup itemRewardsPopup;

    /// <summary>
    /// The singletons are cached here, so both must exist by the time Start runs.
    /// </summary>
    void Start()
    {
        contextScreen = ContextScreen.Instance;
        itemRewardsPopup = ItemRewardsPopup.Instance;

        if (boolean != null)
        {
            // The collider stays enabled only while the flag is still false, so a used object no
            // longer takes clicks after a reload.
            pointerCollider.enabled = !boolean.isTrue;

            if (disableIfNotInteractable)
            {
                gameObject.SetActive(pointerCollider.enabled);
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        AudioManager.PlayClip(hoverAudioClip);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A disabled collider also blocks clicks, which prevents a second reward while the popup
        // is open.
        if (eventData.button != PointerEventData.InputButton.Left || !pointerCollider.enabled) return;

        contextScreen.Show(textKey);
        AudioManager.PlayClip(interactAudioClip);

        // Without a boolean asset, every click shows the text again and gives no rewards.
        if (boolean && boolean.isTrue == false)
        {
            boolean.isTrue = true;

            if(0 < itemRewards.Length)
            {
                // The text panel is hidden only when the popup calls back, not on pointer exit.
                itemRewardsPopup.ShowItemRewards(itemRewards, contextScreen.Hide);
                pointerCollider.enabled = false;
            }

            if (disableIfNotInteractable)
            {
                gameObject.SetActive(false);
            }
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Keeps the text visible behind an open rewards popup.
        if (!itemRewardsPopup.isOpen) contextScreen.Hide();
    }

    void OnValidate()
    {
        // The collider is always taken from this same GameObject.
        pointerCollider = GetComponent<Collider2D>();

        for (int i = 0; i < itemRewards.Length; i++)
        {
            if(itemRewards[i].item == null) 
            { 
                Debug.Log("Context Object with ItemReward without an item", gameObject);
            }
        }
    }
}
