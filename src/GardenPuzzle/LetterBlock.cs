/*
 * A grid block that swaps in a highlight material under the pointer and sends clicks to the
 * GardenPuzzle found among its parents. Awake disables its collider, so it ignores the pointer
 * until the puzzle enables interaction. Its position and correctPosition are set by that puzzle.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class LetterBlock : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler
{
    public Vector2Int position;
    public Vector2Int correctPosition;

    [SerializeField] private AudioClip hoverSFX;
    [SerializeField] private AudioClip clickSFX;

    [SerializeField] private Material highlightMaterial;
    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private Collider2D interactionCollider;

    private bool selected = false;
    private GardenPuzzle gardenPuzzle;

    private Material defaultMaterial;

    private void Awake()
    {

        // Stored so that exit can put back the material the sprite had at wake.
        defaultMaterial = spriteRenderer.sharedMaterial;
        gardenPuzzle = this.GetComponentInParent<GardenPuzzle>();

        DisableInteraction();

    }

    public void EnableInteraction()
    {
        interactionCollider.enabled = true;
    }
    public void DisableInteraction()
    {
        interactionCollider.enabled = false;
    }

    public void SetSelected(bool selected)
    {

        this.selected = selected;

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        AudioManager.PlayClip(hoverSFX, true, 1f);
        spriteRenderer.sharedMaterial = highlightMaterial;

    }

    public void OnPointerClick(PointerEventData eventData)
    {

        AudioManager.PlayClip(clickSFX, true, 1f);
        gardenPuzzle.OnBlockClick(this);

    }

    public void OnPointerExit(PointerEventData eventData)
    {

        // A selected block keeps its highlight after the pointer leaves. GardenPuzzle clears the
        // flag and then calls this method to drop it.
        if (!selected)
        {

            spriteRenderer.sharedMaterial = defaultMaterial;

        }

    }

    private void OnValidate()
    {

        spriteRenderer = GetComponent<SpriteRenderer>();
        interactionCollider = GetComponent<Collider2D>();

    }

}
