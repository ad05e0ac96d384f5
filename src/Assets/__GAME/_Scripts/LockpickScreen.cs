/*
 * Runs the lockpick puzzle: each pin has a top and a bottom button, and a press applies the
 * clicked pin's PinChanges, each moving some pin one step, with the bottom button reversing every
 * direction. Positions live in pinPositions and are drawn at movementScale times their value. Show
 * loads a puzzle, MovePins animates changes in parallel while blocking clicks, and once every pin
 * is 0 the win is shown; Close otherwise reports failure.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using LastPrincess.Tutorial;

public class LockpickScreen : ScreenBase
{
    public static LockpickScreen Instance; 

    [SerializeField] private float animLength = 1;

    [SerializeField] private float movementScale = 1;
    [SerializeField] private Vector3 buttonRotation = new Vector3(0, 0, 30);

    public TutorialAsset tutorialAsset;

    private LockpickPuzzle activePuzzle;

    /// <summary>
    /// Logical pin positions, indexed like pinTransforms and the buttons; Show resizes it to the
    /// puzzle's pin count.
    /// </summary>
    [SerializeField] private int[] pinPositions;
    [SerializeField] private Transform[] pinTransforms;

    [SerializeField] private LockpickButton[] topButtons, bottomButtons;

    [SerializeField] private Button closeButton;

    [SerializeField] private GameObject skipButton;

    [SerializeField] private AudioClip startClip, completedClip;
    [SerializeField] private AudioClip[] movedClips, stuckClips;

    private Animator anim;
    private int hash_Play = Animator.StringToHash("Play");
    private int hash_PlayBack = Animator.StringToHash("PlayBack");

    [SerializeField] private Animator drillTopAnim, drillBotAnim;

    public Action OnShow;
    public Action OnHide;

    /// <summary>
    /// Per-puzzle callbacks given to Show; DoVictory clears OnFail so a later Close reports no
    /// failure.
    /// </summary>
    private Action OnComplete, OnFail;

    private List<IEnumerator> moveRoutines = new List<IEnumerator>(6);

    /// <summary>
    /// solved blocks input and Select after a win; movingPins blocks clicks until a move's
    /// animations finish.
    /// </summary>
    private bool solved, movingPins;

    protected override void AwakeInitialization()
    {
        Instance = this;
        anim = GetComponent<Animator>();

        closeButton.onClick.AddListener(CloseScreen);

        // make all actions that it needs to do once to setup this screen
        PrepareScreen();

        skipButton.SetActive(Debug.isDebugBuild);
    }

    /// <summary>
    /// Doing stuff that just needs to be done once.
    /// </summary>
    private void PrepareScreen()
    {
        // Each button passes its column and side back to ButtonClick; bottomButtons must be at
        // least as long as topButtons.
        for (int i = 0; i < topButtons.Length; i++) 
        {
            var tButton = topButtons[i];
            var bButton = bottomButtons[i];

            tButton.Init(i, true, ButtonClick);
            bButton.Init(i, false, ButtonClick);
        }
    }

    /// <summary>
    /// Links each top button with the one below it and each button with its side neighbours, then
    /// drops the right link of the last used column; pinCount must be 1 to topButtons.Length, e.g.
    /// 4 pins drop column 3's right link.
    /// </summary>
    private void PrepareNavigation(int pinCount)
    {
        for (int i = 0; i < topButtons.Length; i++)
        {
            var tButton = topButtons[i];
            var bButton = bottomButtons[i];

            Navigation tNav, bNav;

            tNav = tButton.navigation;
            bNav = bButton.navigation;

            tNav.selectOnDown = bButton;
            bNav.selectOnUp = tButton;

            if (i > 0)
            {
                tNav.selectOnLeft = topButtons[i - 1];
                bNav.selectOnLeft = bottomButtons[i - 1];
            }

            if (i < topButtons.Length - 1)
            {
                tNav.selectOnRight = topButtons[i + 1];
                bNav.selectOnRight = bottomButtons[i + 1];
            }

            tButton.navigation = tNav;
            bButton.navigation = bNav;
        }

        // edit the last buttons so it goes back to the close button.
        {
            Navigation tNav = topButtons[pinCount - 1].navigation;
            Navigation bNav = bottomButtons[pinCount - 1].navigation;
            tNav.selectOnRight = null;
            bNav.selectOnRight = null;

            topButtons[pinCount - 1].navigation = tNav;
            bottomButtons[pinCount - 1].navigation = bNav;
        }
    }

    /// <summary>
    /// Parks every pin column at y 0 with disabled buttons, then places and enables the first
    /// puzzle.pins.Count columns; the puzzle must not have more pins than there are pin transforms
    /// and buttons.
    /// </summary>
    public void Show(LockpickPuzzle puzzle, Action OnComplete, Action OnFail)
    {
        solved = false;

        activePuzzle = puzzle;

        this.OnComplete = OnComplete;
        this.OnFail = OnFail;

        moveRoutines.Clear();

        // hide the unused pins
        for (int i = 0; i < pinTransforms.Length; i++)
        {
            topButtons[i].Disable();
            bottomButtons[i].Disable();
            var p = pinTransforms[i].localPosition;
            p.y = 0;
            pinTransforms[i].localPosition = p;
            pinTransforms[i].GetChild(0).transform.localPosition = new Vector3(0, 290);
            pinTransforms[i].GetChild(1).transform.localPosition = new Vector3(0, -290);
        }

        pinPositions = new int[puzzle.pins.Count];

        for (int i = 0; i < pinPositions.Length; i++)
        {
            pinPositions[i] = puzzle.pins[i].startingPosition;
            var p = pinTransforms[i].localPosition;
            p.y = movementScale * pinPositions[i];
            pinTransforms[i].localPosition = p;
            topButtons[i].Enable();
            bottomButtons[i].Enable();
            pinTransforms[i].GetChild(0).transform.localPosition = new Vector3(0, 195);
            pinTransforms[i].GetChild(1).transform.localPosition = new Vector3(0, -195);
        }

        PrepareNavigation(puzzle.pins.Count);

        // Checked here so a puzzle whose pins all start at 0 is solved on opening.
        CheckVictory();

        CanBeInputClosed = true;
        closeButton.gameObject.SetActive(true);

        gameObject.SetActive(true);
        skipButton.SetActive(Debug.isDebugBuild);

        Show();

        AudioManager.PlayClip(startClip);

        OnShow?.Invoke();

        // Shown only while LockpickTutorialDone is false; setting it stops later puzzles from
        // showing it again.
        if (!GameManager.LockpickTutorialDone)
        {
            AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.ShowTutorial, tutorialAsset, (Action)null);
            GameManager.LockpickTutorialDone = true;
        }
    }

    public override void Select()
    {
        if (solved)
            return;

        base.Select();
    }

    private void ButtonClick(int pinIndex, bool topButton)
    {
        if (solved || movingPins)
            return;

        // The clicked pin's changes may name other pins through pinIndex, so one button can move
        // several pins.
        List<PinChange> pinChanges = activePuzzle.pins[pinIndex].pinChanges;

        StartCoroutine(MovePins(pinChanges, topButton));
    }

    public void Continue()
    {
        // After a win DoVictory has cleared OnFail, so Close reports no failure before OnComplete
        // runs.
        Close();
        OnHide?.Invoke();
        OnComplete?.Invoke();
    }

    public override bool Close()
    {
        // Invokes OnFail when it is set, so closing an unsolved puzzle counts as a failure.
        base.Close();
        OnHide?.Invoke();
        OnFail?.Invoke();
        return true;
    }

    public void CloseScreen()
    {
        Close();
    }

    private void CheckVictory()
    {
        // Stops at the first nonzero pin; with no pins victory follows at once. It runs after each
        // MovePin, so pins that finish together may call DoVictory repeatedly, which the solved
        // guard absorbs.
        for (int i = 0; i < pinPositions.Length; i++)
        {
            if (pinPositions[i] != 0) return;
        }
        DoVictory();
    }

    public void DoVictory()
    {
        if (solved)
            return;

        // Cleared first so the Close that follows the win does not invoke the failure callback.
        OnFail = null;

        AbstractMessenger<AchievementMessages>.Broadcast(AchievementMessages.LockOpened);

        solved = true;
        GameManager.EventSystem.SetSelectedGameObject(null);
        CanBeInputClosed = false;
        skipButton.SetActive(false);
        closeButton.gameObject.SetActive(false);

        anim.SetTrigger(hash_Play);

        AudioManager.PlayClip(completedClip);
    }

    /// <summary>
    /// Checks if this set of pinchanges can be applied to the currentPosition or not.
    /// </summary>
    /// <param name="pinChanges">The set of changes to be applied</param>
    /// <param name="topButton">did the move came from the topButton? As opposed to the bottom button</param>
    private bool CanMove(List<PinChange> pinChanges, bool topButton)
    {
        // Refuses the whole list if any change would push its pin outside -3..3; each change is
        // checked against the position before this click, so two changes on one pin are not
        // summed.
        foreach (var change in pinChanges)
        {
            int curPos = pinPositions[change.pinIndex];
            int dir = topButton ? 1 : -1;
            dir *= change.up ? 1 : -1;
            // Example: bottom button and change.up false give dir (-1)(-1) = +1, so a pin at 3
            // would reach 4 and the move is refused.
            if (curPos + dir > 3 || curPos + dir < -3)
            { // cannot move pin as it would go out of bounds
                return false;
            }
        }
        return true;
    }

    public void ShowWinScreen()
    {
        MessagePopup.Instance.ShowMessage(LocalizationManager.GetString("UI/LOCKPICKCOMPLETED"), Continue, PopUpMessageType.Default);
    }

    private IEnumerator MovePins(List<PinChange> pinChanges, bool topButton)
    {
        movingPins = true;
        if (CanMove(pinChanges, topButton)) // checks if the move can be made
                                            // yep it can, move it
        {
            AudioManager.PlayClip(movedClips.GetRandom());

            for (int i = 0; i < pinChanges.Count; i++)
            {
                var change = pinChanges[i];
                StartCoroutine(MovePin(change, topButton));
            }
        }
        else // nope it can't, let the player know, by giving false-positive animations
        {
            AudioManager.PlayClip(stuckClips.GetRandom());

            for (int i = 0; i < pinChanges.Count; i++)
            {
                var change = pinChanges[i];
                StartCoroutine(FakeMove(change, topButton));
            }
        }
        // Waits slightly longer than one animation so the child coroutines are normally done
        // before clicks are accepted again.
        yield return new WaitForSeconds(animLength + .05f);
        movingPins = false;
    }

    private IEnumerator MovePin(PinChange pinChange, bool up)
    {
        Transform topButton = topButtons[pinChange.pinIndex].transform;
        Transform bottomButton = bottomButtons[pinChange.pinIndex].transform;
        Transform pinTransform = pinTransforms[pinChange.pinIndex];

        int dir = pinChange.up ? 1 : -1;
        // dir is the change's direction, reversed when the bottom button was pressed; here up is
        // the top-button flag.
        dir *= up ? 1 : -1;

        drillTopAnim.SetTrigger(up ? hash_Play : hash_PlayBack);
        drillBotAnim.SetTrigger(!up ? hash_Play : hash_PlayBack);

        // The logical position changes at once; only the visuals are animated afterwards.
        pinPositions[pinChange.pinIndex] += dir;

        float t = 0;

        Vector3 topStartRot = topButton.eulerAngles;
        Vector3 bottomStartRot = bottomButton.eulerAngles;
        Vector3 pinStartPos = pinTransform.localPosition;

        if (topStartRot.z < 0)
            topStartRot.z += 360;
        if (bottomStartRot.z < 0)
            bottomStartRot.z += 360;

        Vector3 topTargetRot = topStartRot + buttonRotation * dir;
        Vector3 bottomTargetRot = bottomStartRot + buttonRotation * dir;
        Vector3 pinTargetPos = pinTransform.localPosition + Vector3.up * movementScale * dir;

        while (t < 1)
        {
            // t may pass 1 on the last frame; Vector3.Lerp clamps its factor, so everything lands
            // exactly on the targets.
            t += Time.deltaTime / (1 * animLength);
            topButton.eulerAngles = Vector3.Lerp(topStartRot, topTargetRot, t);
            bottomButton.eulerAngles = Vector3.Lerp(bottomStartRot, bottomTargetRot, t);
            pinTransform.localPosition = Vector3.Lerp(pinStartPos, pinTargetPos, t);
            yield return null;
        }

        CheckVictory();
    }

    private IEnumerator FakeMove(PinChange pinChange, bool up)
    {
        Transform topButton = topButtons[pinChange.pinIndex].transform;
        Transform bottomButton = bottomButtons[pinChange.pinIndex].transform;
        Transform pinTransform = pinTransforms[pinChange.pinIndex];

        Vector3 topStartRot = topButton.eulerAngles;
        Vector3 bottomStartRot = bottomButton.eulerAngles;
        Vector3 pinStartPos = pinTransform.localPosition;

        if (topStartRot.z < 0)
            topStartRot.z += 360;
        if (bottomStartRot.z < 0)
            bottomStartRot.z += 360;

        int dir = pinChange.up ? 1 : -1;
        dir *= up ? 1 : -1;

        // multiplying by half ( / 2 ) so it still is just 50% of the actual intended movement
        Vector3 topTargetRot = topStartRot + buttonRotation / 2 * -dir;
        // The top button turns opposite to the bottom one, unlike MovePin where both turn by dir.
        Vector3 bottomTargetRot = bottomStartRot + buttonRotation / 2 * dir;
        Vector3 pinTargetPos = pinTransform.localPosition + Vector3.up * movementScale * dir * .5f;

        float t = 0;

        while (t < 1)
        {
            t += Time.deltaTime / (1 * animLength);
            // PingPong(t, .5f) rises to 0.5 at t 0.5 and then falls toward 0, so each part goes
            // halfway to its halved target and back; pinPositions is left untouched.
            topButton.eulerAngles = Vector3.Lerp(topStartRot, topTargetRot, Mathf.PingPong(t, .5f));
            bottomButton.eulerAngles = Vector3.Lerp(bottomStartRot, bottomTargetRot, Mathf.PingPong(t, .5f));
            pinTransform.localPosition = Vector3.Lerp(pinStartPos, pinTargetPos, Mathf.PingPong(t, .5f));
            
            yield return null;
        }
        
        // The last frame's t can exceed 1, where PingPong starts rising again, so the pin is
        // snapped back to its exact start.
        pinTransform.localPosition = pinStartPos;
    }
}
