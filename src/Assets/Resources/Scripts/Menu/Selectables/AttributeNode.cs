/*
 * Selectable UI node tied to an attribute type. It forwards left mouse presses to a callback set
 * through SetEvents, passing itself to that callback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AttributeNode : Selectable
{
    [System.NonSerialized]
    public AttributeType attributeType;
    public Image unlockingImage;

    public Action<AttributeNode> OnLeftClicked;
    public Action<AttributeNode> OnRightClicked;

    public void SetEvents(AttributeType attributeType, Action<AttributeNode> OnLeftClicked, Action<AttributeNode> OnRightClicked)
    {
        this.attributeType = attributeType;

        this.attributeType = attributeType;
        this.OnLeftClicked = OnLeftClicked;
        this.OnRightClicked = OnRightClicked;
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        // Only the left button triggers a callback; other buttons get just the base Selectable
        // handling.
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            OnLeftClicked?.Invoke(this);
        }
    }
}
