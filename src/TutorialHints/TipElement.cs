/*
 * Shows the localized text for key in textTarget while the element is pointed at or selected, and
 * clears that text on exit or deselect. Pointer events reuse the select handlers.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TipElement : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler {
    [SerializeField]
    private TextMeshProUGUI textTarget;
    [SerializeField]
    [LocalizationKey]
    private string key = string.Empty;

    public void OnPointerEnter( PointerEventData eventData ) {
        OnSelect( eventData );
    }

    public void OnPointerExit( PointerEventData eventData ) {
        OnDeselect( eventData );
    }

    public void OnSelect( BaseEventData eventData ) {
        textTarget.text = LocalizationManager.GetString( key );
    }

    public void OnDeselect( BaseEventData eventData ) {
        textTarget.text = string.Empty;
    }
}
