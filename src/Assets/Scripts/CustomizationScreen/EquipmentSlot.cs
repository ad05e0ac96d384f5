/*
 * A selectable slot that shows one piece of equipment, with its icon, localized name and effect
 * tags, or an empty placeholder, and reports clicks and submits to a single handler set by its
 * owner. Tags are rebuilt whenever the localization-changed message fires, but only while
 * equipment is set.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class EquipmentSlot : Selectable, IPointerClickHandler, ISubmitHandler
{
    [LocalizationKey]
    public string noTomeEquippedKey = "UI/NOTOMEQUIPPED";

    [SerializeField]
    private Image icon;
    [SerializeField]
    private TextLocalizer nameTextLocalizer;
    [SerializeField]
    private TextMeshProUGUI[] effectLabels;
    [SerializeField]
    private ParticleSystem highlightParticle;

    private Equipment equipment;
    public Equipment Equipment
    {
        get
        {
            return equipment;
        }
        set
        {
            equipment = value;
        }
    }

    public Action<EquipmentSlot> OnClick;

    protected override void Awake()
    {
        base.Awake();
        // The icon stays hidden until SetEquipment supplies a sprite, and is hidden again by
        // ClearEquipment.
        icon.enabled = false;
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.LocalizationChanged, UpdateTags);
        SetHighlight(false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.LocalizationChanged, UpdateTags);
    }

    public void SetHighlight(bool highlight)
    {
        highlightParticle.gameObject.SetActive(highlight);
    }

    public void OnSubmit(BaseEventData eventData)
    {
        // Pointer clicks are routed here too, so a non-interactable slot ignores both kinds of
        // input.
        if (!IsInteractable()) return;
        OnClick?.Invoke(this);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnSubmit(eventData);
    }

    public void SetHandler(Action<EquipmentSlot> handler)
    {
        // Replaces any earlier handler rather than adding to it.
        this.OnClick = handler;
    }

    public void SetEquipment(Equipment equipment)
    {
        this.equipment = equipment;

        nameTextLocalizer.SetKey(equipment.nameIdentifier);
        icon.sprite = equipment.Icon;
        icon.enabled = true;

        UpdateTags();
    }

    private void UpdateTags()
    {
        // A cleared slot has nothing to build tags from; ClearEquipment has already written the
        // placeholder text.
        if (this.Equipment == null) return;

        TagsBuilder.BuildScrollTags(equipment, effectLabels);
    }

    public void ClearEquipment()
    {
        this.Equipment = null;
        icon.enabled = false;

        nameTextLocalizer.SetKey(noTomeEquippedKey);

        // Assumes at least three effect labels: the first shows a dash line and the next two are
        // blanked.
        effectLabels[0].text = "--------";
        effectLabels[1].text = "";
        effectLabels[2].text = "";
    }
}
