/*
 * Scrolls the renderer's main texture each frame by an offset equal to elapsed time multiplied by
 * scrollSpeed.
 */
using UnityEngine;

public class TextureScroller : MonoBehaviour
{
    public Vector2 scrollSpeed = Vector3.right;

    private Renderer textureRenderer;

    private void Awake()
    {
        textureRenderer = GetComponent<Renderer>();
    }

    private void Update()
    {
        Vector3 offset = Time.time * scrollSpeed;
        // Renderer.material gives this renderer its own material instance, so other objects
        // sharing the material are not scrolled.
        textureRenderer.material.SetTextureOffset("_MainTex", offset);
    }
}
