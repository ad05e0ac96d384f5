/*
 * Scene tutorials and asset tutorials share one popup set, continue button, input blocker and
 * overlay; OnContinuePressed sends each press to the shown asset's next page, or to
 * ActiveTutorial.Continue when no asset is shown. An asset runs as OnShowTutorial, an overlay
 * fade-in, ShowAssetPage once per press, a fade-out, then EndAssetTutorial, which clears the asset
 * state and calls the callback. shownAsset, shownPage and shownCompleteCall hold that run's state,
 * and fadeRoutine holds the single fade allowed at a time. Instance stays null until Awake has
 * run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LastPrincess.Tutorial;
using UnityEngine;
using UnityEngine.UI;

// Runs the tutorials that sit beside it under the tutorials' parent: the active tutorial's popup
// (localized title and message, a continue button that runs its next step), input blocker, highlight and
// overlay. It also shows the TutorialAssets sent with SystemMessages.ShowTutorial, page by page, and calls
// their callback once the player has read the last page.
public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Cleared in OnDestroy only when it still points at this object, so a newer manager's
    /// reference is kept.
    /// </summary>
    public static TutorialManager Instance;

    [Header("Popup")]
    [SerializeField]
    private TutorialPopup popup;
    [SerializeField]
    private TutorialPopup upArrowPopup;
    [SerializeField]
    private TutorialPopup downArrowPopup;
    [SerializeField]
    private Button continueButton;

    [Header("Screen")]
    [SerializeField]
    private GameObject inputBlocker;
    [SerializeField]
    private CanvasGroup overlay;
    [SerializeField]
    private RectTransform highlight;
    [SerializeField]
    private float overlayFadeDuration = 0.3f;

    /// <summary>
    /// Replaced by SetActiveTutorial when the tutorial has its own camera; used to turn screen
    /// positions into world positions.
    /// </summary>
    private Camera tutorialCamera;
    private Coroutine fadeRoutine;
    /// <summary>
    /// Where asset pages are placed: the main popup's position at Awake, or this object's when no
    /// popup was found.
    /// </summary>
    private Vector3 popupCenter;

    // Tutorial asset shown through SystemMessages.ShowTutorial
    private TutorialAsset shownAsset;
    private int shownPage;
    private Action shownCompleteCall;
    /// <summary>
    /// Assets that arrived while another was shown, each with its callback, played in arrival
    /// order.
    /// </summary>
    private readonly Queue<KeyValuePair<TutorialAsset, Action>> waitingAssets = new Queue<KeyValuePair<TutorialAsset, Action>>();

    public Button ContinueButton => continueButton;

    public TutorialBase ActiveTutorial { get; set; }

    #region Preparation
    private void Awake()
    {
        Instance = this;

        // Searching from the parent also finds a camera placed beside this object; without a
        // parent only this object's children are searched.
        tutorialCamera = transform.parent ? transform.parent.GetComponentInChildren<Camera>() : GetComponentInChildren<Camera>();

        if (!popup)
        {
            popup = transform.parent ? transform.parent.GetComponentInChildren<TutorialPopup>(true) : GetComponentInChildren<TutorialPopup>(true);
        }
        popupCenter = popup ? popup.gameObject.transform.position : transform.position;

        continueButton.onClick.AddListener(OnContinuePressed);
        foreach (var shown in Popups())
        {
            var popupButton = shown.continueButton ? shown.continueButton.GetComponent<Button>() : null;
            // The inequality check keeps the shared continue button from getting OnContinuePressed
            // a second time.
            if (popupButton && popupButton != continueButton)
            {
                popupButton.onClick.AddListener(OnContinuePressed);
            }
        }

        // Starts with everything hidden and the overlay transparent and not catching clicks, the
        // same state EndFade(false) leaves.
        HidePopup();
        HideHighlight();
        SetNextButtonActive(false);
        SetInputBlockerActive(false);
        if (overlay)
        {
            overlay.alpha = 0f;
            overlay.blocksRaycasts = false;
            overlay.gameObject.SetActive(false);
        }

        AbstractMessenger<SystemMessages>.AddHandler<TutorialAsset, Action>(SystemMessages.ShowTutorial, OnShowTutorial);
    }

    private void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler<TutorialAsset, Action>(SystemMessages.ShowTutorial, OnShowTutorial);
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Yields each assigned popup once even when one popup is set in several fields, so callers
    /// never toggle or wire it twice.
    /// </summary>
    private IEnumerable<TutorialPopup> Popups()
    {
        if (popup) yield return popup;
        if (upArrowPopup && upArrowPopup != popup) yield return upArrowPopup;
        if (downArrowPopup && downArrowPopup != popup && downArrowPopup != upArrowPopup) yield return downArrowPopup;
    }

    private TutorialPopup GetPopup(TutorialPopUpStyle style)
    {
        // A missing arrow popup falls back to the main popup.
        switch (style)
        {
            case TutorialPopUpStyle.UpArrow:
                return upArrowPopup ? upArrowPopup : popup;
            case TutorialPopUpStyle.DownArrow:
                return downArrowPopup ? downArrowPopup : popup;
            default:
                return popup;
        }
    }
    #endregion

    #region Tutorial control
    public void SetActiveTutorial(TutorialBase tutorial)
    {
        ActiveTutorial = tutorial;
        if (tutorial && tutorial.tutorialCamera)
        {
            tutorialCamera = tutorial.tutorialCamera;
        }
    }

    private void OnContinuePressed()
    {
        // An asset tutorial takes the button first; ActiveTutorial only advances when no asset is
        // shown.
        if (shownAsset != null)
        {
            NextAssetPage();
            return;
        }

        if (ActiveTutorial != null)
        {
            ActiveTutorial.Continue();
        }
    }

    /// <summary>
    /// The camera whose world view the tutorial dims and points at (the battle camera during the battle tutorial); null for none
    /// </summary>
    public void SetFilterCamera(Camera filterCamera)
    {
        // Set through the TutorialPopup type, so it applies to every popup at once.
        TutorialPopup.worldViewCamera = filterCamera;
    }

    public void SetInputBlockerActive(bool active)
    {
        if (inputBlocker)
        {
            inputBlocker.SetActive(active);
        }
    }

    public void SetNextButtonActive(bool active)
    {
        continueButton.gameObject.SetActive(active);

        // With no InputManager the input counts as not gamepad, so the gamepad hint stays hidden.
        bool gamepad = InputManager.Instance && InputManager.IsGamepad;
        foreach (var shown in Popups())
        {
            if (shown.continueButton)
            {
                shown.continueButton.SetActive(active);
            }
            if (shown.gamepadButtonContainer)
            {
                shown.gamepadButtonContainer.SetActive(active && gamepad);
            }
        }
    }
    #endregion

    #region Popup
    /// <summary>
    /// Shows the popup of the given style at a position (in the tutorial camera's world, or in screen pixels when screenPosition is set)
    /// </summary>
    public void ShowMessage(string titleKey, string messageKey, TutorialPopUpStyle style, bool showNextButton, Vector3 position, bool screenPosition)
    {
        var shown = GetPopup(style);
        // Hides every other popup first so only one style is on screen.
        foreach (var other in Popups())
        {
            if (other != shown)
            {
                other.gameObject.SetActive(false);
            }
        }

        if (shown)
        {
            if (screenPosition && tutorialCamera)
            {
                // ScreenToWorldPoint takes the position's z as the distance from the camera.
                position = tutorialCamera.ScreenToWorldPoint(position);
            }

            shown.gameObject.SetActive(true);
            PlacePopup(shown, position);

            if (shown.titleLocalizer)
            {
                shown.titleLocalizer.SetKey(titleKey);
            }
            if (shown.messageLocalizer)
            {
                shown.messageLocalizer.SetKey(messageKey);
            }
        }

        // Runs even when no popup exists, so the buttons still follow showNextButton.
        SetNextButtonActive(showNextButton);
    }

    private void PlacePopup(TutorialPopup shown, Vector3 position)
    {
        var anchor = shown.anchor;
        // Without an anchor that has a canvas, a scaler and a camera, the position is set directly
        // with no keeping inside the screen.
        if (anchor && anchor.canvas && anchor.canvasScaler && tutorialCamera)
        {
            // Keeps the popup inside the screen
            anchor.SetCamera(tutorialCamera);
            anchor.SetWorldPosition(position);
        }
        else
        {
            shown.gameObject.transform.position = position;
        }
    }

    public void HidePopup()
    {
        foreach (var shown in Popups())
        {
            shown.gameObject.SetActive(false);
        }
    }
    #endregion

    #region Highlight and overlay
    /// <summary>
    /// Highlights a rectangle of the given size centered on a screen position
    /// </summary>
    public void HighlightBounds(Vector3 screenPosition, Vector2 size)
    {
        if (!highlight)
        {
            return;
        }

        var position = tutorialCamera ? tutorialCamera.ScreenToWorldPoint(screenPosition) : screenPosition;
        highlight.position = new Vector3(position.x, position.y, highlight.position.z);
        highlight.sizeDelta = size;
        highlight.gameObject.SetActive(true);
    }

    public void HideHighlight()
    {
        if (highlight)
        {
            highlight.gameObject.SetActive(false);
        }
    }

    public void FadeOverlay(bool fadeIn, Action onComplete)
    {
        // Stopping a running fade keeps two coroutines from writing alpha; the stopped fade's
        // onComplete is then never called.
        if (fadeRoutine != null)
        {
            StopCoroutine(fadeRoutine);
            fadeRoutine = null;
        }

        if (!overlay)
        {
            // The callback still runs at once, so an asset tutorial goes on without an overlay.
            onComplete?.Invoke();
            return;
        }

        overlay.gameObject.SetActive(true);
        // An inactive object cannot start a coroutine, and with no duration there is nothing to
        // animate, so the end state is set at once.
        if (!isActiveAndEnabled || overlayFadeDuration <= 0f)
        {
            EndFade(fadeIn);
            onComplete?.Invoke();
            return;
        }

        fadeRoutine = StartCoroutine(FadeRoutine(fadeIn, onComplete));
    }

    private IEnumerator FadeRoutine(bool fadeIn, Action onComplete)
    {
        float from = overlay.alpha;
        float to = fadeIn ? 1f : 0f;
        // Clicks are blocked for the whole fade, even a fade-out; EndFade sets the final value.
        overlay.blocksRaycasts = true;

        // Unscaled time keeps the fade running while the time scale is zero. Example: duration 0.3
        // and 0.1 s frames set alpha at t = 0, 0.1 and 0.2, then EndFade sets the exact end value.
        for (float t = 0f; t < overlayFadeDuration; t += Time.unscaledDeltaTime)
        {
            overlay.alpha = Mathf.Lerp(from, to, t / overlayFadeDuration);
            yield return null;
        }

        // Cleared before the callback, so a fade started from onComplete finds no running fade to
        // stop.
        fadeRoutine = null;
        EndFade(fadeIn);
        onComplete?.Invoke();
    }

    private void EndFade(bool fadeIn)
    {
        overlay.alpha = fadeIn ? 1f : 0f;
        overlay.blocksRaycasts = fadeIn;
        if (!fadeIn)
        {
            // Only a fade-out deactivates it; FadeOverlay reactivates it before each fade.
            overlay.gameObject.SetActive(false);
        }
    }
    #endregion

    #region Tutorial assets
    private void OnShowTutorial(TutorialAsset tutorialAsset, Action onComplete)
    {
        // A missing or empty asset completes at once, with no change to the game state.
        if (tutorialAsset == null || tutorialAsset.pages == null || tutorialAsset.pages.Length == 0)
        {
            onComplete?.Invoke();
            return;
        }

        // Only one asset is shown at a time; later ones wait with their callbacks.
        if (shownAsset != null)
        {
            waitingAssets.Enqueue(new KeyValuePair<TutorialAsset, Action>(tutorialAsset, onComplete));
            return;
        }

        shownAsset = tutorialAsset;
        shownPage = 0;
        shownCompleteCall = onComplete;

        // The Popup state added here is removed in EndAssetTutorial; the first page shows only
        // once the overlay has faded in.
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Popup);
        SetInputBlockerActive(true);
        FadeOverlay(true, ShowAssetPage);
    }

    private void ShowAssetPage()
    {
        var page = shownAsset.pages[shownPage];
        ShowMessage(page.titleKey, page.messageKey, TutorialPopUpStyle.Default, true, popupCenter, false);

        if (GameManager.EventSystem)
        {
            // Selects the shared continue button so gamepad or keyboard can press it.
            GameManager.EventSystem.SetSelectedGameObject(continueButton.gameObject);
        }
    }

    private void NextAssetPage()
    {
        // Catches presses during the fade-out. Example with 2 pages: shownPage goes 0 to 1 and
        // page two shows; the next press makes it 2, hides the popup and starts the fade; later
        // presses return here.
        if (shownPage >= shownAsset.pages.Length)
        {
            return;
        }

        shownPage++;
        if (shownPage < shownAsset.pages.Length)
        {
            ShowAssetPage();
            return;
        }

        HidePopup();
        SetNextButtonActive(false);
        FadeOverlay(false, EndAssetTutorial);
    }

    private void EndAssetTutorial()
    {
        // Kept in a local because the callback may start a new asset and set new state.
        var completeCall = shownCompleteCall;
        shownAsset = null;
        shownCompleteCall = null;

        // Input stays blocked while a scene tutorial is still active.
        SetInputBlockerActive(ActiveTutorial != null);
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Popup);

        completeCall?.Invoke();

        // If the callback started another asset itself, queued assets wait until that one ends.
        if (shownAsset == null && waitingAssets.Count > 0)
        {
            var next = waitingAssets.Dequeue();
            OnShowTutorial(next.Key, next.Value);
        }
    }
    #endregion
}
