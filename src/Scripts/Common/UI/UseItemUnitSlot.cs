/*
 * A selectable entry showing one unit's name, portrait, health and mana bars and status effect
 * icons. It subscribes to the unit's status-changed event, so the bars and icons refresh on their
 * own. The subscription moves when a new unit is assigned and is dropped in RemoveUnit. Clicks and
 * submits both invoke the handler given to SetUnit.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class UseItemUnitSlot : Selectable, IPointerClickHandler, ISubmitHandler
{
    public TextMeshProUGUI nameLabel, healthText, manaText;
    public Image healthImage, manaImage, portraitImage;
    public AudioClip hoverAudioClip;
    public SelectableScaler scaleBobber;

    public Action<UseItemUnitSlot> OnClick;

    public StatusEffectIcon[] statusEffectIcons;

    private Unit unit;
    public Unit Unit
    {
        get
        {
            return unit;
        }
    }


    public void SetUnit(Unit unit, Action<UseItemUnitSlot> OnClick)
    {
        // Unsubscribing the previous unit first stops a replaced unit from still updating this
        // slot.
        if (this.unit)
        {
            this.unit.OnUnitStatusChanged -= UpdateUnitData;
        }

        this.unit = unit;
        this.OnClick = OnClick;

        unit.OnUnitStatusChanged += UpdateUnitData;
        
        nameLabel.text = unit.LocalizedName;
        portraitImage.sprite = unit.VictoryPortrait;
        // Runs the refresh once straight away, because the event only fires on later status
        // changes.
        UpdateUnitData(unit);
    }

    private void UpdateUnitData(Unit unit)
    {
        healthImage.fillAmount = unit.NormalizedHealth;
        manaImage.fillAmount = unit.NormalizedMana;

        healthText.text = unit.Health + "/" + unit.MaxHealth;
        manaText.text = unit.Mana + "/" + unit.MaxMana;

        // Icons follow the unit's status effect order; effects beyond the icon count are not
        // shown, and unused icons are hidden.
        for (int i = 0; i < statusEffectIcons.Length; i++)
        {
            if(i < unit.statusEffects.Count)
            {
                statusEffectIcons[i].SetStatusEffect(unit.statusEffects[i], null, null);
            }
            else
            {
                statusEffectIcons[i].Hide();
            }
        }
    }
    public void RemoveUnit()
    {
        if (unit)
        {
            unit.OnUnitStatusChanged -= UpdateUnitData;
        }
        // Leaves the click handler and the displayed texts as they were; only the unit reference
        // and its subscription are cleared.
        unit = null;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnClick?.Invoke(this);
    }

    public void OnSubmit(BaseEventData eventData)
    {
        OnClick?.Invoke(this);
    }
}
