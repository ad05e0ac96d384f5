/*
 * Shows one highlight object on a button when the pointer enters it or it is selected, and hides
 * it on pointer exit or deselect. Pointer and selection share the same object, so moving the
 * pointer off hides the highlight even while the button remains selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ActionButtonHighlight : MonoBehaviour, IPointerEnterHandler, ISelectHandler, IDeselectHandler, IPointerExitHandler {
    [SerializeField]
    private GameObject highlightObject;

    private void Awake() {
        highlightObject.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData) {
        // One unit along -z from the button; with a camera looking down +z this puts the highlight
        // in front of the button.
        highlightObject.transform.position = transform.position - Vector3.forward;
        highlightObject.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData) {
        highlightObject.SetActive(false);
    }

    public void OnSelect(BaseEventData eventData) {
        highlightObject.transform.position = transform.position - Vector3.forward;
        highlightObject.SetActive(true);
    }

    public void OnDeselect(BaseEventData eventData) {
        highlightObject.SetActive(false);
    }
}
