/*
 * Clickable lockpick pin that reports its index and up flag through a callback when clicked or
 * submitted while interactable. Enable and Disable switch interactability and tint the image white
 * or gray.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LockpickButton : Selectable, IPointerClickHandler, ISubmitHandler
{
    /// <summary>
    /// Set by Init; invoked with the pin's index and up flag.
    /// </summary>
    public Action<int, bool> OnPinClick;

    int index;
    bool up;

    protected override void Awake()
    {
        // Random.Range with integers excludes the upper bound, so the spin is a whole number of
        // degrees from 0 to 359.
        transform.Rotate(new Vector3(0, 0, UnityEngine.Random.Range(0, 360)), Space.Self);
    }

    /// <summary>
    /// Must be called before clicks matter; until then index is 0, up is false and no callback is
    /// set.
    /// </summary>
    public void Init(int index, bool up, Action<int, bool> OnClick)
    {
        this.index = index;
        this.up = up;
        OnPinClick = OnClick;
    }

    public void Enable()
    {
        interactable = true;
        image.color = Color.white;
    }

    public void Disable()
    {
        interactable = false;
        image.color = Color.gray;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Pointer and submit both go through the same check, so a disabled pin ignores mouse and
        // keyboard alike.
        if (IsInteractable())
        {
            OnPinClick?.Invoke(index, up);
        }
    }

    public void OnSubmit(BaseEventData eventData)
    {
        if (IsInteractable())
        {
            OnPinClick?.Invoke(index, up);
        }
    }
}
