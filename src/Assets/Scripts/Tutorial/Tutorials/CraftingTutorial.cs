/*
 * Five-step crafting tutorial. StartTutorial opens the crafting screen for the serialized crafter,
 * then runs step 0, which fades the overlay in and moves to the next step from the fade callback.
 * Three popups follow at the screen center. The last step hides the popup and next button and
 * fades out with EndTutorial as the callback, so the tutorial ends without another Continue.
 */
using UnityEngine;

public class CraftingTutorial : TutorialBase
{
    public static CraftingTutorial Instance;

    [SerializeField]
    private Crafter crafter;
    [SerializeField]
    private Transform screenCenterAnchor;
    [SerializeField]
    private CraftingScreen craftingScreen;

    private const string keyTitleCrafting = "TUTORIAL/TITLE/CRAFTING";

    private const string keyMessageCrafting_0 = "TUTORIAL/MESSAGE/CRAFTING/0";
    private const string keyMessageCrafting_1 = "TUTORIAL/MESSAGE/CRAFTING/1";
    private const string keyMessageCrafting_2 = "TUTORIAL/MESSAGE/CRAFTING/2";

    protected override void AwakeInitialization()
    {
        base.AwakeInitialization();
        Instance = this;
    }

    /// <summary>
    /// Only forwards to the base Start.
    /// </summary>
    protected override void Start()
    {
        base.Start();
    }

    protected override void PrepareTutorial()
    {
        steps = new System.Action[] {
            () =>
            {
                // Continue is passed as the fade callback, so step 1 is started by the fade and
                // not by a button press.
                manager.FadeOverlay(true, Continue);
            },
            () =>
            {
                manager.ShowMessage(keyTitleCrafting, keyMessageCrafting_0, TutorialPopUpStyle.Default, true, screenCenterAnchor.position, false);
            },
            () =>
            {
                manager.ShowMessage(keyTitleCrafting, keyMessageCrafting_1, TutorialPopUpStyle.Default, true, screenCenterAnchor.position, false);
            },
            () =>
            {
                manager.ShowMessage(keyTitleCrafting, keyMessageCrafting_2, TutorialPopUpStyle.Default, true, screenCenterAnchor.position, false);
            },
            () =>
            {
                manager.HidePopup();
                manager.SetNextButtonActive(false);
                // The callback is EndTutorial and not Continue, so no step past this last one is
                // requested.
                manager.FadeOverlay(false, EndTutorial);
            }
        };
    }

    public override void StartTutorial()
    {
        base.StartTutorial();

        // The crafting screen is opened before step 0 so the tutorial plays over it.
        craftingScreen.Show(crafter);
        Continue();
    }
}
