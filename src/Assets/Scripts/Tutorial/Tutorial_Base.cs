/*
 * Base class for tutorial screens that play a list of step actions one at a time.
 * AwakeInitialization finds the camera and TutorialManager among the parent's children, and
 * StartInitialization has the subclass fill steps. StartTutorial resets the step index, clears the
 * UI selection, registers with the manager, turns on the input blocker and shows the screen. Each
 * Continue runs the next step. EndTutorial unregisters from the manager and hides or resets the
 * manager's highlight, popup, filter camera, input blocker and next button.
 */
using UnityEngine;

public abstract class TutorialBase : ScreenBase
{
    public Camera tutorialCamera;
    public TutorialManager manager;

    public System.Action[] steps; // Actions to be performed in sequence
    /// <summary>
    /// Starts at -1 so the first Continue pre-increments it to 0 and runs steps[0]; StartTutorial
    /// puts it back to -1 on each run.
    /// </summary>
    private int actionIndex = -1;

    public ScreenBase activeScreen;

    protected const string keyTitleAllDone = "TUTORIAL/TITLE/ALLDONE";
    protected const string keyTitleLastWords = "TUTORIAL/TITLE/LASTWORDS";

    #region Preparation
    protected override void AwakeInitialization()
    {
        tutorialCamera = transform.parent.GetComponentInChildren<Camera>();
        manager = transform.parent.GetComponentInChildren<TutorialManager>();

        // The manager's Continue button becomes the screen's first selected object, so keyboard or
        // pad focus lands on it.
        firstSelected = manager.ContinueButton.gameObject;
    }

    protected override void StartInitialization()
    {
        PrepareTutorial();
    }

    protected abstract void PrepareTutorial();
    #endregion

    #region Flow control
    public virtual void StartTutorial()
    {
        // The actions will be performed in sequence, starting by 0 when Continue() is called for the first time
        actionIndex = -1;

        // Removes whatever the current selected object is
        GameManager.EventSystem.SetSelectedGameObject(null);

        manager.SetActiveTutorial(this);
        manager.SetInputBlockerActive(true);

        Show();
    }

    public virtual void Continue()
    {
        // Each call advances the index by exactly one before reading the array. A null entry is
        // skipped by ?. but still uses up its index.
        steps[++actionIndex]?.Invoke();
    }

    public override void Select()
    {
        // While a screen is attached, this tutorial stays the top screen and focus is passed to
        // that screen. Otherwise focus goes back to the Continue button.
        if(activeScreen) {

            ScreensManager.MakeTopScreen(this);
            activeScreen.Select();

        } else
            GameManager.EventSystem.SetSelectedGameObject(manager.ContinueButton.gameObject);
    }

    public override void Deselect()
    {
        // Deselect only acts while this instance is the manager's active tutorial.
        if(manager.ActiveTutorial != this) {
            return;
        }

        if (!activeScreen) {
            ScreensManager.ScreenShown(this);
        } else {
            ScreensManager.MakeTopScreen(this);
        }
    }

    public override bool Close()
    {
        // Always reports false from the normal close path. The tutorial is taken down through
        // EndTutorial instead.
        return false;
    }

    public virtual void EndTutorial()
    {
        // The manager's reference and the attached screen are cleared before ScreenClosed runs.
        manager.ActiveTutorial = null;
        activeScreen = null;

        ScreensManager.ScreenClosed(this);

        manager.HideHighlight();
        manager.HidePopup();
        manager.SetFilterCamera(null);
        manager.SetInputBlockerActive(false);
        manager.SetNextButtonActive(false);
    }
    #endregion

    #region Utility
    /// <summary>
    /// Returns a local position from the point of view of the filter camera
    /// </summary>
    protected Vector3 FromCameraPosition(Camera cam, Vector3 position)
    {
        // Projects a point seen by cam to pixels, then back into world space through
        // tutorialCamera. The result lands on the same spot on screen when drawn by the tutorial
        // camera.
        Vector3 screenPosition = cam.WorldToScreenPoint(position);
        return tutorialCamera.ScreenToWorldPoint(screenPosition);
    }
    #endregion
}
