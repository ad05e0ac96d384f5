/*
 * Sets a shader float _On to 1 while the pointer hovers without pressing and to 0 otherwise, on
 * the first SpriteRenderer in this object or its children, using a MaterialPropertyBlock so the
 * material asset is not modified.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

public class InteractableHighlight : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler, IPointerDownHandler
{
    [FormerlySerializedAsAttribute("renderer")] 
    private SpriteRenderer spriteRenderer;

    private MaterialPropertyBlock spriteMaterialBlock;

    void Awake ()
    {
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        spriteMaterialBlock = new MaterialPropertyBlock();

        // Starts from the renderer's current block so other values already in it survive each
        // write.
        spriteRenderer.GetPropertyBlock(spriteMaterialBlock);
    }
    public void OnPointerEnter (PointerEventData eventData)
    {
        spriteMaterialBlock.SetFloat("_On", 1);
        spriteRenderer.SetPropertyBlock(spriteMaterialBlock);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        spriteMaterialBlock.SetFloat("_On", 0);
        spriteRenderer.SetPropertyBlock(spriteMaterialBlock);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Re-highlights on release only if the pointer is still over this object.
        if (eventData.hovered.Contains(gameObject))
        {
            spriteMaterialBlock.SetFloat("_On", 1);
            spriteRenderer.SetPropertyBlock(spriteMaterialBlock);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        spriteMaterialBlock.SetFloat("_On", 0);
        spriteRenderer.SetPropertyBlock(spriteMaterialBlock);
    }
}
