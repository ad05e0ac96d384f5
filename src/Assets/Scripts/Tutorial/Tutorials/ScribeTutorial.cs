/*
 * Seven-step tutorial on scribes and tomes. StartTutorial opens the scribe screen for the
 * serialized store, then runs step 0, which fades in and moves on from the fade callback. Four
 * popups follow at centerAnchor. Step 5 hides the popup and next button and fades out, then
 * continues to the last step. That step lets the transaction popup be closed by input, ends the
 * tutorial and gives focus back to the scribe screen.
 */
using UnityEngine;

public class ScribeTutorial : TutorialBase
{
    public static ScribeTutorial Instance;

    /// <summary>
    /// Store passed to scribeScreen.Show when the tutorial starts.
    /// </summary>
    [SerializeField]
    private Store scribe;

    [Header("Anchors")]
    [SerializeField]
    private RectTransform centerAnchor;

    [SerializeField]
    private ScribeScreen scribeScreen;

    private const string keyTitleScribes = "TUTORIAL/TITLE/SCRIBES";
    private const string keyTitleCogni = "TUTORIAL/TITLE/COGNI";
    private const string keyTitleEquippingTomes = "TUTORIAL/TITLE/EQUIPPINGTOMES";

    private const string keyMessageScribes_0 = "TUTORIAL/MESSAGE/SCRIBES/0";
    private const string keyMessageScribes_1 = "TUTORIAL/MESSAGE/SCRIBES/1";

    private const string keyMessageEquippingTomes = "TUTORIAL/MESSAGE/EQUIPPINGTOMES";

    private const string keyMessageAcquiringTomes = "TUTORIAL/MESSAGE/ACQUIRINGTOMES";

    protected override void AwakeInitialization()
    {
        base.AwakeInitialization();
        Instance = this;
    }

    protected override void PrepareTutorial()
    {
        steps = new System.Action[] {
            () =>
            {
                manager.FadeOverlay(true, Continue);
            },
            () =>
            {
                manager.ShowMessage(keyTitleScribes, keyMessageScribes_0, TutorialPopUpStyle.Default, true, centerAnchor.position, false);
            },
            () =>
            {
                manager.ShowMessage(keyTitleCogni, keyMessageScribes_1, TutorialPopUpStyle.Default, true, centerAnchor.position, false);
            },
            () =>
            {
                manager.ShowMessage(keyTitleCogni, keyMessageAcquiringTomes, TutorialPopUpStyle.Default, true, centerAnchor.position, false);
            },
            () =>
            {
                // centerAnchor.transform.position is the same value as centerAnchor.position used
                // in the other steps.
                manager.ShowMessage(keyTitleEquippingTomes, keyMessageEquippingTomes, TutorialPopUpStyle.Default, true, centerAnchor.transform.position, false);
            },
            () =>
            {
                manager.HidePopup();
                manager.SetNextButtonActive(false);
                // Unlike CraftingTutorial, the fade-out continues into one more step instead of
                // ending directly.
                manager.FadeOverlay(false, Continue);
            },
            () =>
            {
                // The flag is set before EndTutorial, and Select runs after it, so focus moves to
                // the scribe screen only once the tutorial has released it.
                scribeScreen.TransactionPopUp.CanBeInputClosed = true;
                EndTutorial();
                scribeScreen.Select();
            }
        };
    }

    public override void StartTutorial()
    {
        base.StartTutorial();

        scribeScreen.Show(scribe);
        Continue();
    }
}
