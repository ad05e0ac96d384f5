/*
 * A selectable list button for one glossary entry. SetEntry binds the entry and the click callback
 * and shows a highlight while the entry is updated. The border appears on hover and on selection,
 * and disappears on exit and deselect. Selecting and clicking both hide the highlight and invoke
 * OnClick, so keyboard or controller navigation opens entries just as a mouse click does.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class GlossaryEntryButton : Selectable, IPointerClickHandler, ISubmitHandler
{
    public Image borderImage;
    
    
    [SerializeField]
    TextLocalizer labelLocalizer;
    [SerializeField]
    GameObject highlightObject;

    public Action<GlossaryEntryButton> OnClick;

    GlossaryEntry entry;
    public GlossaryEntry Entry { get { return entry; } }

	/// <summary>
	/// The border is hidden before the base Awake runs, so the button starts unhighlighted.
	/// </summary>
	protected override void Awake()
	{
		borderImage.enabled = false;
		base.Awake();
	}

	public void SetEntry(GlossaryEntry entry, Action<GlossaryEntryButton> OnClick)
    {
        this.entry = entry;
        this.OnClick = OnClick;

        // The highlight reflects the updated flag only at bind time; later changes to the entry
        // are not reflected until SetEntry is called again.
        highlightObject.SetActive(entry.updated);

        labelLocalizer.SetKey(entry.nameIdentifier);
    }

    public void Enable()
	{
		gameObject.SetActive(true);
	}

    public void Disable()
	{
		gameObject.SetActive(false);
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
        base.OnPointerEnter(eventData);

        borderImage.enabled = true;
	}

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);

        borderImage.enabled = false;
    }

    public override void OnSelect(BaseEventData eventData)
	{
		base.OnSelect(eventData);

        highlightObject.SetActive(false);

        OnClick?.Invoke(this);

        borderImage.enabled = true;
    }

	public override void OnDeselect(BaseEventData eventData)
	{
        base.OnDeselect(eventData);

        borderImage.enabled = false;
    }

	/// <summary>
	/// Submit clears the highlight but does not invoke OnClick, since selection has already done
	/// that.
	/// </summary>
	public void OnSubmit(BaseEventData eventData)
	{
        highlightObject.SetActive(false);
    }

	public void OnPointerClick(PointerEventData eventData)
	{
		highlightObject.SetActive(false);

		OnClick?.Invoke(this);
	}
}
