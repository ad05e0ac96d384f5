/*
 * Scrolls a sprite's texture by writing a time-based offset into the main texture's
 * scale-and-offset property each frame, through a property block so the shared material is left
 * unchanged.
 */
using UnityEngine;

public class SpriteUVScroller : MonoBehaviour
{
    public Vector2 scrollSpeed = Vector3.right;

    private SpriteRenderer spriteRenderer;
    private MaterialPropertyBlock materialPropertyBlock;

    private void Awake()
    {
        materialPropertyBlock = new MaterialPropertyBlock();
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void Update()
    {
        // Reading the block first keeps any other per-renderer properties already set on it.
        spriteRenderer.GetPropertyBlock(materialPropertyBlock);
        var offset = (Vector2)(Time.time * scrollSpeed);
        // Scale stays at 1,1 while the offset grows without bound; wrapping follows the texture's
        // wrap mode.
        materialPropertyBlock.SetVector("_MainTex_ST", new Vector4(1, 1, offset.x, offset.y));
        spriteRenderer.SetPropertyBlock(materialPropertyBlock);
    }
}
