/*
 * Overrides a UI Image's sprite with mousedOverSprite while hovered and not pressed, and clears
 * the override otherwise; every change resets the Image to the shown sprite's native size.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ImageSpriteSwapper : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    public Sprite mousedOverSprite;

    Image image;

    void Awake ()
    {
        image = GetComponent<Image>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        image.overrideSprite = mousedOverSprite;
        image.SetNativeSize();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        image.overrideSprite = mousedOverSprite;
        image.SetNativeSize();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        image.overrideSprite = null;
        image.SetNativeSize();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        image.overrideSprite = null;
        image.SetNativeSize();
    }

    void OnDisable ()
    {
        // Clearing on disable means the Image returns with its base sprite when enabled again.
        image.overrideSprite = null;
        image.SetNativeSize();
    }
}
