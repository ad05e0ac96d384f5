/*
 * Selectable UI row for an attribute. It relays submit, left press, select and deselect to
 * callbacks given through SetEvents, and each callback receives the row. It also follows input
 * device changes to set its navigation mode: none for a mouse, explicit otherwise. That handler is
 * registered in Awake, applied to the current device in Start, and removed in OnDestroy.
 */
using System;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AttributeRow : Selectable, ISubmitHandler
{
    [NonSerialized]
    public AttributeType attributeType;

    public Action<AttributeRow> OnSubmitPerformed;
    public Action<AttributeRow> OnLeftClicked;
    public Action<AttributeRow> OnRightClicked;
    public Action<AttributeRow> OnSelected;
    public Action<AttributeRow> OnDeselected;

    protected override void Awake()
    {
        base.Awake();
        // Registered here and removed in OnDestroy, so the messenger does not keep a handler for a
        // destroyed row.
        AbstractMessenger<SystemMessages>.AddHandler<InputDeviceType>(SystemMessages.InputDeviceTypeChanged, OnInputDeviceTypeChanged);
    }

    protected override void Start()
    {
        base.Start();
        // Applies the current device at once, since the handler otherwise runs only on a later
        // change message.
        OnInputDeviceTypeChanged(InputManager.Instance.deviceType);
    }

    public void SetEvents(AttributeType attributeType, Action<AttributeRow> OnSubmit, Action<AttributeRow> OnLeftClicked, Action<AttributeRow> OnRightClicked, Action<AttributeRow> OnSelected, Action<AttributeRow> OnDeselected)
    {
        this.attributeType = attributeType;
        
        // The submit callback is added with +=, so calling SetEvents again keeps the earlier
        // submit callbacks, while the other four are replaced.
        OnSubmitPerformed += OnSubmit;
        this.OnLeftClicked = OnLeftClicked;
        this.OnRightClicked = OnRightClicked;
        this.OnSelected = OnSelected;
        this.OnDeselected = OnDeselected;
    }

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        OnSelected?.Invoke(this);
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);
        OnDeselected?.Invoke(this);
    }

    public void OnSubmit(BaseEventData eventData)
    {
        OnSubmitPerformed?.Invoke(this);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            OnLeftClicked?.Invoke(this);
        }
    }

    private void OnInputDeviceTypeChanged(InputDeviceType deviceType)
    {
        if (deviceType == InputDeviceType.Mouse)
        {
            // Navigation is a struct returned by a property, so it is copied, changed and assigned
            // back. Setting navigation.mode directly would not compile.
            Navigation newNav = navigation;
            newNav.mode = Navigation.Mode.None;
            navigation = newNav;
        }
        else
        {
            Navigation newNav = navigation;
            newNav.mode = Navigation.Mode.Explicit;
            navigation = newNav;
        }
    }

    protected override void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler<InputDeviceType>(SystemMessages.InputDeviceTypeChanged, OnInputDeviceTypeChanged);
        base.OnDestroy();
    }
}
