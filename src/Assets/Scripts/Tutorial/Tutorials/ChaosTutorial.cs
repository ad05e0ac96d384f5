/*
 * Eight-step tutorial on chaos and order. Every popup sits at centerAnchor, and between popups the
 * steps switch the order and chaos highlights and the symbol-only and full status objects on and
 * off. StartTutorial sets the unit "Aurora"'s Focus to 0, runs step 0 at once, then hides both
 * status objects. The last step hides the status, ends the tutorial and broadcasts
 * ContinueDialogue so dialogue resumes. All of these objects are hidden in AwakeInitialization, so
 * they only appear when a step turns them on.
 */
using System.Collections;
using UnityEngine;

public class ChaosTutorial : TutorialBase {
    /// <summary>
    /// Assigned in AwakeInitialization; if several instances wake, the last one to wake is kept.
    /// </summary>
    public static ChaosTutorial Instance;

    public Transform centerAnchor;
    public Transform chaosAnchor;
    public Transform orderAnchor;
    public Transform neutralAnchor;

    public Transform chaosStatusAnchor;
    public GameObject chaosTutorialStatus;

    public GameObject chaosTutorialSymbolOnly;
    public GameObject chaosHighlightObj;
    public GameObject orderHighlightObj;
    public TextLocalizer chaosTextLocalizer;

    /// <summary>
    /// Looked up in StartTutorial with includeInactive true, because chaosTutorialStatus is
    /// inactive at that point.
    /// </summary>
    private ChaosIcon chaosStatusIcon;

    private const string keyTitleChaosAndOrder = "TUTORIAL/TITLE/CHAOSANDORDER";
    private const string keyTitleChaos = "TUTORIAL/TITLE/CHAOS";
    private const string keyTitleOrder = "TUTORIAL/TITLE/ORDER";
    private const string keyTitleNeutral = "TUTORIAL/TITLE/NEUTRAL";
    private const string keyTitleAlignmentStatus = "TUTORIAL/TITLE/ALIGNMENTSTATUS";

    private const string keyMessageChaos_0 = "TUTORIAL/MESSAGE/CHAOS/0";
    private const string keyMessageChaos_1 = "TUTORIAL/MESSAGE/CHAOS/1";
    private const string keyMessageChaos_2 = "TUTORIAL/MESSAGE/CHAOS/2";
    private const string keyMessageChaos_3 = "TUTORIAL/MESSAGE/CHAOS/3";
    private const string keyMessageChaos_4 = "TUTORIAL/MESSAGE/CHAOS/4";
    private const string keyMessageChaos_5 = "TUTORIAL/MESSAGE/CHAOS/5";
    private const string keyMessageChaos_6 = "TUTORIAL/MESSAGE/CHAOS/6";

    protected override void AwakeInitialization()
    {
        base.AwakeInitialization();
        Instance = this;

        chaosHighlightObj.SetActive(false);
        orderHighlightObj.SetActive(false);

        chaosTutorialStatus.SetActive(false);
        chaosTutorialSymbolOnly.SetActive(false);
    }

    protected override void PrepareTutorial()
    {
        steps = new System.Action[] {
            () =>
            {
                manager.ShowMessage(keyTitleChaosAndOrder, keyMessageChaos_0, TutorialPopUpStyle.Default, true, centerAnchor.position, false);
            },
            () =>
            {
                // Step 1 shows the symbol on its own; it stays up through steps 2 to 4.
                chaosTutorialSymbolOnly.SetActive(true);
                manager.ShowMessage(keyTitleChaosAndOrder, keyMessageChaos_1, TutorialPopUpStyle.Default, true, centerAnchor.position, false);
            },
            () =>
            {
                orderHighlightObj.SetActive(true);
                manager.ShowMessage(keyTitleOrder, keyMessageChaos_2, TutorialPopUpStyle.Default, true, centerAnchor.position, false);
            },
            () =>
            {
                // Step 3 moves the highlight from the order side to the chaos side, so only one
                // highlight is visible at a time.
                orderHighlightObj.SetActive(false);

                chaosHighlightObj.SetActive(true);
                manager.ShowMessage(keyTitleChaos, keyMessageChaos_3, TutorialPopUpStyle.Default, true, centerAnchor.position, false);
            },
            () =>
            {
                chaosHighlightObj.SetActive(false);

                manager.ShowMessage(keyTitleAlignmentStatus, keyMessageChaos_4, TutorialPopUpStyle.Default, true, centerAnchor.position, false);
            },
            () =>
            {
                // Step 5 swaps the symbol-only view for the full status display and sets its label
                // to the neutral status key.
                chaosTutorialStatus.SetActive(true);
                chaosTutorialSymbolOnly.SetActive(false);

                chaosTextLocalizer.SetKey("UI/CHAOSSTATUS/NEUTRAL");

                manager.ShowMessage(keyTitleAlignmentStatus, keyMessageChaos_5, TutorialPopUpStyle.Default, true, centerAnchor.position, false);
            },
            () =>
            {
                manager.ShowMessage(keyTitleChaosAndOrder, keyMessageChaos_6, TutorialPopUpStyle.Default, true, centerAnchor.position, false);
            },
            () =>
            {
                // EndTutorial runs before the broadcast, so the tutorial state is cleared before
                // dialogue continues.
                chaosTutorialStatus.SetActive(false);
                EndTutorial();
                AbstractMessenger<DialogueMessages>.Broadcast(DialogueMessages.ContinueDialogue);
            }
        };
    }

    private IEnumerator ChangeAndContinue()
    {
        // Continue runs during the first MoveNext, then the coroutine stops.
        Continue();
        yield break;
    }

    public override void StartTutorial()
    {
        base.StartTutorial();

        PartyManager.Instance.GetUnit("Aurora").Focus = 0;

        // Runs step 0 (index -1 becomes 0), which shows the first popup.
        Continue();

        chaosStatusIcon = chaosTutorialStatus.GetComponentInChildren<ChaosIcon>(true);

        // Step 0 does not touch these objects, so they remain hidden once it has run.
        chaosTutorialSymbolOnly.SetActive(false);
        chaosTutorialStatus.gameObject.SetActive(false);
    }
}
