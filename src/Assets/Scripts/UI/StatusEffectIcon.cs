/*
 * Shows one status effect's icon, or its cancelled variant for an immunity. It reports pointer
 * entry, with that effect, and pointer exit to callbacks supplied by its owner.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StatusEffectIcon : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    [SerializeField] Image statusIcon;

    private StatusEffect statusEffect;
    public System.Action<StatusEffect> OnEnter;
    public System.Action OnExit;

    /// <summary>
    /// Replaces any previous callbacks and activates the icon. Hide only deactivates it and keeps
    /// the stored effect and callbacks.
    /// </summary>
    public void SetStatusEffect(StatusEffect statusEffect, System.Action<StatusEffect> EnterAction, System.Action ExitAction, bool isImmunity = false) {
        this.statusEffect = statusEffect;
        OnEnter = EnterAction;
        OnExit = ExitAction;

        if (isImmunity) {
            statusIcon.sprite = ResourcesLibrary.Instance.GetCancelledStatusEffectIcon(statusEffect.type);
        } else {
            statusIcon.sprite = ResourcesLibrary.Instance.GetStatusEffectIcon(statusEffect.type);
        }
        gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData) {
        if (OnEnter != null) OnEnter(statusEffect);
    }

    public void OnPointerExit(PointerEventData eventData) {
        if (OnExit != null) OnExit();
    }
}
