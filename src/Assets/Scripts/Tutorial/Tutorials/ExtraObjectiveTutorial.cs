/*
 * Six-step tutorial on extra battle objectives. StartTutorial hides PlayerScreen and runs step 0,
 * which fades in with input blocked. A center popup follows, then a fade-out that also shows the
 * battle screen. The next two steps broadcast ShowObjectives and point up-arrow popups at the
 * objectives anchor. The last step ends the tutorial. EndTutorial is extended so the battle start
 * animation plays only after the base cleanup.
 */
using UnityEngine;

public class ExtraObjectiveTutorial : TutorialBase {
    public static ExtraObjectiveTutorial Instance;

    public Camera battleScreenCamera;
    public Transform centerAnchor;
    public Transform objectivesAnchor;
    [LocalizationKey]
    [SerializeField]
    private string extraObjectivesTitleKey = "TUTORIAL/TITLE/EXTRAOBJECTIVES";
    [LocalizationKey]
    [SerializeField]
    private string extraObjectivesMessage_0 = "TUTORIAL/MESSAGE/EXTRAOBJECTIVES/0";
    [LocalizationKey]
    [SerializeField]
    private string extraObjectivesMessage_1 = "TUTORIAL/MESSAGE/EXTRAOBJECTIVES/1";
    [LocalizationKey]
    [SerializeField]
    private string extraObjectivesMessage_2 = "TUTORIAL/MESSAGE/EXTRAOBJECTIVES/2";

    protected override void AwakeInitialization()
    {
        base.AwakeInitialization();
        Instance = this;
    }

    protected override void PrepareTutorial()
    {
        steps = new System.Action[]
        {
            // Fade in
            () =>
            {
                manager.FadeOverlay(true, Continue);
                // Sets the input blocker again, although base.StartTutorial has already turned it
                // on.
                manager.SetInputBlockerActive(true);
            },

            // Show message
            () =>
            {
                manager.ShowMessage(extraObjectivesTitleKey, extraObjectivesMessage_0, TutorialPopUpStyle.Default, true, centerAnchor.position, false); 
            },

            // Fade out
            () =>
            {
                manager.FadeOverlay(false, Continue);
                // The battle screen is shown while the overlay fades out; Continue comes from the
                // fade callback.
                BattleScreen.Instance.ShowScreen();
            },

            // Message 1
            () => {
                AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.ShowObjectives);
                // The objectives anchor is moved one world unit down, projected to pixels by
                // battleScreenCamera and unprojected by tutorialCamera, so the popup sits under
                // the objectives.
                manager.ShowMessage(extraObjectivesTitleKey, extraObjectivesMessage_1, TutorialPopUpStyle.UpArrow, true, tutorialCamera.ScreenToWorldPoint(battleScreenCamera.WorldToScreenPoint(objectivesAnchor.position - Vector3.up)), false);
            },

            // Message 2
            () => {
                manager.ShowMessage(extraObjectivesTitleKey, extraObjectivesMessage_2, TutorialPopUpStyle.UpArrow, true, tutorialCamera.ScreenToWorldPoint(battleScreenCamera.WorldToScreenPoint(objectivesAnchor.position - Vector3.up)), false);
            },

            // End
            () =>
            {
                EndTutorial();
            }
        };
    }

    public override void StartTutorial()
    {
        base.StartTutorial();

        PlayerScreen.Instance.Hide();
        Continue();
    }

    public override void EndTutorial()
    {
        base.EndTutorial();
        // Runs after base.EndTutorial, so the manager's blocker and popup are already cleared when
        // the battle intro starts.
        BattleIntro.Instance.PlayBattleStartAnim();
    }
}
