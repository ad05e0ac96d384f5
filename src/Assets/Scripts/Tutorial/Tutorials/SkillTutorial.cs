/*
 * Seven-step skills tutorial with no screen of its own. StartTutorial runs step 0 straight away,
 * which fades the overlay in and moves on from the fade callback. Four popups at centerAnchor
 * cover learning and equipping skills. Step 5 hides the popup and next button and fades out with
 * Continue as the callback, so the final step's EndTutorial follows the fade.
 */
using UnityEngine;

public class SkillTutorial : TutorialBase {
    public static SkillTutorial Instance;

    public CustomizationTutorial customizationTutorial;
    public LearnSkillScreen learnSkillScreen;

    [SerializeField]
    private RectTransform centerAnchor;

    private const string keyTitleLearningSkills = "TUTORIAL/TITLE/LEARNINGSKILLS";
    private const string keyTitleEquippingSkills = "TUTORIAL/TITLE/EQUIPPINGSKILLS";

    private const string keyMessageLearningSkills_0 = "TUTORIAL/MESSAGE/LEARNINGSKILLS/0";
    private const string keyMessageLearningSkills_1 = "TUTORIAL/MESSAGE/LEARNINGSKILLS/1";

    private const string keyMessageLearningSkills_3 = "TUTORIAL/MESSAGE/LEARNINGSKILLS/3";
    private const string keyMessageEquippingSkills = "TUTORIAL/MESSAGE/EQUIPPINGSKILLS";

    protected override void AwakeInitialization() {
        base.AwakeInitialization();
        Instance = this;
    }

    protected override void PrepareTutorial() {
        steps = new System.Action[] {
            () => {
                manager.FadeOverlay(true, Continue);
            },
            () => {
                manager.ShowMessage(keyTitleLearningSkills, keyMessageLearningSkills_0, TutorialPopUpStyle.Default, true, centerAnchor.transform.position, false);
            },
            () => {
                manager.ShowMessage(keyTitleLearningSkills, keyMessageLearningSkills_1, TutorialPopUpStyle.Default, true, centerAnchor.transform.position, false);
            },
            () => {
                manager.ShowMessage(keyTitleLearningSkills, keyMessageLearningSkills_3, TutorialPopUpStyle.Default, true, centerAnchor.transform.position, false);
            },
            () => {
                manager.ShowMessage(keyTitleEquippingSkills, keyMessageEquippingSkills, TutorialPopUpStyle.Default, true, centerAnchor.transform.position, false);
            },
            () => {
                manager.HidePopup();
                manager.SetNextButtonActive(false);
                // Fading out with Continue leads into the last step, which only calls EndTutorial.
                manager.FadeOverlay(false, Continue);

            },
            () => {
                EndTutorial();
            }
        };
    }

    public override void StartTutorial()
    {
        base.StartTutorial();

        // No screen is opened here; the tutorial plays over whatever screen is already up.
        Continue();
    }
}
