/*
 * Ten-step tour of the customization screen. StartTutorial tells the screen that a tutorial began,
 * then runs step 0. Steps 0 to 2 fade in, show an intro and fade out, chaining on fade callbacks.
 * Steps 3 to 8 each highlight one UI region and show a popup near it. Highlight rectangles are
 * placed by projecting a RectTransform's world position through customizationCamera to pixels.
 * Popup positions are turned into tutorialCamera world space with ToLocalPosition. Step 9 tells
 * the screen the tutorial ended, then calls EndTutorial.
 */
using UnityEngine;

public class CustomizationTutorial : TutorialBase {
    public static CustomizationTutorial Instance;

    [SerializeField]
    private CustomizationScreen customizationScreen;
    [SerializeField]
    private Camera customizationCamera;

    [SerializeField]
    private Transform centerAnchor;
    [SerializeField]
    private Transform changeUnitAnchor;
    [SerializeField]
    private Transform itemsAnchor;
    [SerializeField]
    private Transform attributesAnchor;
    [SerializeField]
    private Transform equipmentAnchor;
    [SerializeField]
    private Transform skillsAnchor;

    [SerializeField]
    private RectTransform itemsBoundRectTransform;
    [SerializeField]
    private RectTransform changeUnitBoundRectTransform;
    [SerializeField]
    private RectTransform skillsBoundRectTransform;
    [SerializeField]
    private RectTransform equipmentBoundRectTransform;
    [SerializeField]
    private RectTransform attributesBoundRectTransform;
    [SerializeField]
    private RectTransform characterStatusesBoundRectTransform;

    [LocalizationKey]
    private readonly string itemsTitleKey = "UI/ITEMS";
    [LocalizationKey]
    private readonly string equipmentTitleKey = "UI/ITEMS";
    [LocalizationKey]
    private readonly string customizationTitleKey = "UI/CUSTOMIZATION";
    [LocalizationKey]
    private readonly string characterStatusesTitleKey = "UI/UNITS";
    [LocalizationKey]
    private readonly string attributesTitleKey = "UI/ATTRIBUTES";
    [LocalizationKey]
    private readonly string skillsTitleKey = "UI/SKILLS";

    [Space]
    [LocalizationKey]
    private readonly string customizationMessage = "TUTORIAL/MESSAGE/CUSTOMIZE/INTRO";
    [LocalizationKey]
    private readonly string characterStatusMessage = "TUTORIAL/MESSAGE/CUSTOMIZE/STATUSES";
    [LocalizationKey]
    private readonly string changeUnitMessage = "TUTORIAL/MESSAGE/CUSTOMIZE/CHANGEUNIT";
    [LocalizationKey]
    private readonly string itemsMessage = "TUTORIAL/MESSAGE/CUSTOMIZE/ITEMS";
    [LocalizationKey]
    private readonly string attributesMessage = "TUTORIAL/MESSAGE/CUSTOMIZE/ATTRIBUTES";
    [LocalizationKey]
    private readonly string equipmentMessage = "TUTORIAL/MESSAGE/CUSTOMIZE/EQUIPMENT";
    [LocalizationKey]
    private readonly string skillsMessage = "TUTORIAL/MESSAGE/CUSTOMIZE/SKILLS";

    protected override void PrepareTutorial() {
        // Instance is set during PrepareTutorial, that is at StartInitialization, not in
        // AwakeInitialization as in the sibling tutorials.
        Instance = this;

        steps = new System.Action[] {

            // 0. Start
            () => {
                // Step 0 passes Continue as the fade callback, so the intro popup in step 1
                // follows the fade automatically.
                manager.FadeOverlay(true, Continue);
            },

            // 1. After dialogue
            () => {
                manager.ShowMessage(customizationTitleKey, customizationMessage, TutorialPopUpStyle.Default, true, centerAnchor.position, false);
            },

            // 2. Back to customization
            () => {
                // Step 2 fades out and moves straight on to the first highlight in step 3.
                manager.FadeOverlay(false, Continue);
            },

            // 3. Char statuses
            () => {
                // This step sizes the highlight with rect.size, while the later steps use
                // sizeDelta. In Unity the two are equal only when the RectTransform's anchors
                // coincide.
                manager.HighlightBounds(ToScreenPosition(characterStatusesBoundRectTransform.position), characterStatusesBoundRectTransform.rect.size);
                manager.ShowMessage(characterStatusesTitleKey, characterStatusMessage, TutorialPopUpStyle.Default, true, centerAnchor.position, false);
            },

            // 4. Change unit information
            () => {
                manager.HighlightBounds(ToScreenPosition(changeUnitBoundRectTransform.position), changeUnitBoundRectTransform.sizeDelta);
                // The anchor is moved half a world unit down before conversion, which places the
                // up-arrow popup below the change-unit area. The title reuses the
                // character-statuses key.
                manager.ShowMessage(characterStatusesTitleKey, changeUnitMessage, TutorialPopUpStyle.UpArrow, true, ToLocalPosition(changeUnitAnchor.position - Vector3.up * 0.5f), false);
            },

            // 5. Item information
            () => {
                manager.HighlightBounds(ToScreenPosition(itemsBoundRectTransform.position), itemsBoundRectTransform.sizeDelta);
                manager.ShowMessage(itemsTitleKey, itemsMessage, TutorialPopUpStyle.UpArrow, true, ToLocalPosition(itemsAnchor.position - Vector3.up * 0.5f), false);
            },

            // 6. Attributes information
            () => {
                manager.HighlightBounds(ToScreenPosition(attributesBoundRectTransform.position), attributesBoundRectTransform.sizeDelta);
                // The attributes popup uses the anchor with no offset.
                manager.ShowMessage(attributesTitleKey, attributesMessage, TutorialPopUpStyle.UpArrow, true, ToLocalPosition(attributesAnchor.position), false);
            },

            // 7. Equipment information
            () => {
                manager.HighlightBounds(ToScreenPosition(equipmentBoundRectTransform.position), equipmentBoundRectTransform.sizeDelta);
                // Equipment and skills use the down-arrow style at their unshifted anchors.
                manager.ShowMessage(equipmentTitleKey, equipmentMessage, TutorialPopUpStyle.DownArrow, true, ToLocalPosition(equipmentAnchor.position), false);
            },

            // 8. Skills information
            () => {
                manager.HighlightBounds(ToScreenPosition(skillsBoundRectTransform.position), skillsBoundRectTransform.sizeDelta);
                manager.ShowMessage(skillsTitleKey, skillsMessage, TutorialPopUpStyle.DownArrow, true, ToLocalPosition(skillsAnchor.position), false);
            },

            // 9. End
            () => {
                // The screen is notified before EndTutorial clears the manager state.
                customizationScreen.TutorialEnded();
                EndTutorial();
            }
        };
    }

    public override void StartTutorial() {
        base.StartTutorial();

        customizationScreen.TutorialStarted();
        Continue();
    }

    /// <summary>
    /// Gives pixel coordinates, with z as the distance from customizationCamera; HighlightBounds
    /// receives that value.
    /// </summary>
    Vector3 ToScreenPosition(Vector3 position) {
        return customizationCamera.WorldToScreenPoint(position);
    }

    /// <summary>
    /// Returns a local position from the point of view of the filter camera
    /// </summary>
    Vector3 ToLocalPosition(Vector3 position) {
        // Same conversion as the base FromCameraPosition with customizationCamera fixed.
        // ScreenToWorldPoint reads the carried z as a distance from tutorialCamera.
        return tutorialCamera.ScreenToWorldPoint(customizationCamera.WorldToScreenPoint(position));
    }
}
