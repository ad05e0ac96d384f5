/*
 * Holds references for a tutorial popup. OnValidate refills transform and anchor from components
 * on the same object whenever the component is validated in the editor.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialPopup : MonoBehaviour {
    public static Camera worldViewCamera;
    public GameObject continueButton;
    public GameObject gamepadButtonContainer;
    public TextLocalizer titleLocalizer;
    public TextLocalizer messageLocalizer;
    public UIWorldPositionAnchor anchor;
    public new RectTransform transform;

    private void OnValidate() {
        transform = GetComponent<RectTransform>();
        anchor = GetComponent<UIWorldPositionAnchor>();
    }
}
