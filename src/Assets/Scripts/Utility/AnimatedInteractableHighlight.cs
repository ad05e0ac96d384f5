/*
 * Sets a shader float named _On to 1 or 0 on each listed sprite renderer as the pointer moves over
 * and presses this object. Entering highlights, leaving or pressing clears, and releasing
 * highlights again only while the pointer is still over the object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AnimatedInteractableHighlight : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler, IPointerDownHandler
{
    [SerializeField]
    private SpriteRenderer[] spriteRenderers;

    private MaterialPropertyBlock spriteMaterialBlock;

    private void Awake()
    {
        spriteMaterialBlock = new MaterialPropertyBlock();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Highlight();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        RemoveHighlight();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // hovered lists the objects under the pointer at release.
        if (eventData.hovered.Contains(gameObject))
        {
            Highlight();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        RemoveHighlight();
    }

    private void Highlight()
    {
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            // Reading the existing block first keeps the renderer's other overrides; the same
            // block is reused for every renderer.
            spriteRenderers[i].GetPropertyBlock(spriteMaterialBlock);
            spriteMaterialBlock.SetFloat("_On", 1);
            spriteRenderers[i].SetPropertyBlock(spriteMaterialBlock);
        }
    }

    private void RemoveHighlight()
    {
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            spriteRenderers[i].GetPropertyBlock(spriteMaterialBlock);
            spriteMaterialBlock.SetFloat("_On", 0);
            spriteRenderers[i].SetPropertyBlock(spriteMaterialBlock);
        }
    }

    private void OnValidate()
    {
        // Editor-time: collects every SpriteRenderer on this object and its children, replacing
        // the assigned list.
        spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
    }
}
