/*
 * Sends pointer enter and select to SelectEnter, and pointer exit and deselect to SelectExit, so
 * mouse and UI navigation call the same callbacks. Unset actions are skipped.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UISelectEventListener : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler,
    IDeselectHandler {
    public System.Action SelectEnter;
    public System.Action SelectExit;

    public void OnSelect( BaseEventData eventData ) {
        SelectEnter?.Invoke();
    }

    public void OnPointerEnter( PointerEventData eventData ) {
        SelectEnter?.Invoke();
    }

    public void OnPointerExit( PointerEventData eventData ) {
        SelectExit?.Invoke();
    }

    public void OnDeselect( BaseEventData eventData ) {
        SelectExit?.Invoke();
    }
}
