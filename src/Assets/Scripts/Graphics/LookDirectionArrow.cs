/*
 * Makes a clickable sprite arrow for one look direction. It passes pointer enter, left click and
 * exit to callbacks set by SetEvents, and shows the highlighted state by turning the sprite green
 * instead of cyan.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class LookDirectionArrow : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] public LookDirection  lookDirection;
    [SerializeField] public SpriteRenderer spriteRenderer;
    [SerializeField] public SpriteRenderer shadowRenderer;

    public Action<LookDirectionArrow> OnEnter;
    public Action<LookDirectionArrow> OnClick;
    public Action<LookDirectionArrow> OnExit;

    private void Awake()
    {
        // These overwrite whatever was assigned in the inspector: the sprite comes from this
        // object and the shadow from its first child.
        spriteRenderer = GetComponent<SpriteRenderer>();
        shadowRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>();
        spriteRenderer.color = Color.cyan;
    }

    /// <summary>
    /// Resets the color so an arrow that was hidden while highlighted shows cyan when enabled
    /// again.
    /// </summary>
    private void OnDisable()
    {
        spriteRenderer.color =  Color.cyan;
    }

    public void SetEvents(Action<LookDirectionArrow> OnEnter, Action<LookDirectionArrow> OnClick, Action<LookDirectionArrow> OnExit)
    {
        this.OnEnter = OnEnter;
        this.OnClick = OnClick;
        this.OnExit  = OnExit;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Right and middle clicks are ignored.
        if (eventData.button != PointerEventData.InputButton.Left)
            return;
		
        OnClick?.Invoke(this);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnEnter?.Invoke(this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        OnExit?.Invoke(this);
    }

    public void Highlight()
    {
        spriteRenderer.color = Color.green;
    }

    public void RemoveHighlight()
    {
        spriteRenderer.color = Color.cyan;
    }
}
