/*
 * Switches a SpriteRenderer's tint between normalColor and hoverColor on EventSystem pointer enter
 * and exit callbacks.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ColorSwapper : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Color normalColor = Color.yellow;
    public Color hoverColor = Color.green;

    /// <summary>
    /// Found on this same object in Awake, where the tint is also set to normalColor.
    /// </summary>
    SpriteRenderer spriteRenderer;

    void Awake ()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.color = normalColor;
    }

    public void OnPointerEnter (PointerEventData eventData)
    {
        spriteRenderer.color = hoverColor;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        spriteRenderer.color = normalColor;
    }
}
