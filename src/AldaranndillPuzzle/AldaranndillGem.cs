/*
 * A clickable gem that passes pointer enter, click and exit events to callbacks its owner assigns,
 * handing itself over so one handler can serve many gems. It caches its renderers and collider
 * when edited in the editor, and its child particle module on wake.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class AldaranndillGem : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public bool hasBeenClicked;

    public SpriteRenderer gemRenderer;
    public SpriteRenderer glowRenderer;
    public BoxCollider2D boxCollider2D;

    public ParticleSystem.MainModule particleMainModule;

    public Action<AldaranndillGem> OnClick;
    public Action<AldaranndillGem> OnHoverStart;
    public Action<AldaranndillGem> OnHoverEnd;

    private void Awake()
    {
        particleMainModule = GetComponentInChildren<ParticleSystem>().main;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnHoverStart?.Invoke(this);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnClick?.Invoke(this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        OnHoverEnd?.Invoke(this);
    }

    private void OnValidate()
    {
        boxCollider2D = GetComponent<BoxCollider2D>();
        gemRenderer = GetComponent<SpriteRenderer>();
        // Expects the glow sprite renderer on the first child transform.
        glowRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>();
    }
}   
