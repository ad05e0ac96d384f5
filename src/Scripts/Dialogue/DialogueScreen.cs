/*
 * Runs the dialogue box. Each text phase arrives as a dialogue message and goes to ShowTextPhase,
 * which sets the chaos and order tint and any answer buttons, then starts TextPhaseRoutine. That
 * routine swaps portraits and names in ChangeLargePortraits and then types the line. Player input
 * comes through TryToContinue, TryToSkip, the number keys and answer clicks. These are gated by
 * the flags canSnap, canContinue, isAnswerPhase and canSelectAnswer, and by a short input-ignore
 * window. Show must run first so that active is true; Close plays the hide animation before it
 * clears active and runs its callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class DialogueScreen : SelectablesScreen<Button>
{
    /// <summary>
    /// Assigned in AwakeInitialization, so it holds the screen that woke most recently.
    /// </summary>
    public static DialogueScreen Instance;

    // State Parameters
    bool enlarged = false;
    /// <summary>
    /// Time.time until which TryToContinue ignores presses. It is usually set 0.1 s ahead, and 1 s
    /// ahead when a phase has a reaction, so a repeated press can't skip a line the moment it
    /// appears.
    /// </summary>
    float inputIgnoreTime;
    float inputIgnoreDuration = 0.1f;
    /// <summary>
    /// The flags form a small state machine. canSnap is true only while text is typing, and a press
    /// then finishes the text. canContinue is true once a line without answers is complete.
    /// isAnswerPhase is set by SetAnswers when at least one answer passes its conditions.
    /// canSelectAnswer turns on only after the answers are visible.
    /// </summary>
    [SerializeField] bool active = false;
    [SerializeField] bool canSnap = false;
    [SerializeField] bool canContinue = false;
    [SerializeField] bool isAnswerPhase = false;
    [SerializeField] bool canSelectAnswer = false;
    public bool Active => active;
    /// <summary>
    /// These setters are write-only, so other code can drive the flags but can only read Active.
    /// </summary>
    public bool CanSnap { set { canSnap = value; } }
    public bool CanContinue { set { canContinue = value; } }
    public bool IsAnswerPhase { set { isAnswerPhase = value; } }
    public bool CanSelectAnswer { set { canSelectAnswer = value; } }

    // Mid-dialogue values
    DialogueSpeaker activeSpeaker;
    DialogueSpeaker leftSpeaker;
    DialogueSpeaker rightSpeaker;
    /// <summary>
    /// Grey tint at 75% brightness for the portrait of whoever is listening; the speaker gets
    /// white.
    /// </summary>
    Color listenerColor = new Color(0.75f, 0.75f, 0.75f, 1f);
    /// <summary>
    /// OnSwitchModeChanged and SetAnswers choose the handheld sizes when enlarged is true and the
    /// default sizes otherwise.
    /// </summary>
    int defaultNameTextSize = 40;
    int defaultDialogueTextSize = 36;
    int defaultAnswerTextSize = 30;
    int handheldNameTextSize = 40;
    int handheldDialogueTextSize = 44;
    int handheldAnswerTextSize = 38;
    /// <summary>
    /// ReactionRoutine maps by index: 0 angry, 1 happy, 2 distressed, 3 surprised, 4 question. The
    /// list needs five entries for every reaction type to work.
    /// </summary>
    [SerializeField] List<GameObject> reactionObjects;
    [SerializeField] RectTransform reactionsContainer;

    [Header("Dialogue Components")]
    [SerializeField] TextMeshProUGUI dialogueText;
    [SerializeField] TextMeshProUGUI leftNameText;
    [SerializeField] TextMeshProUGUI rightNameText;
    [SerializeField] TextLocalizer leftNameLocalizer;
    [SerializeField] TextLocalizer rightNameLocalizer;
    [SerializeField] TextLocalizer statusNameLocalizer;
    /// <summary>
    /// Each side has a main and a backup image. For a sprite change on the same speaker, the backup
    /// takes the new sprite and fades in while the main fades out. ChangeLargePortraits then copies
    /// the sprite back to the main image and hides the backup.
    /// </summary>
    [SerializeField] Image mainLeftPortrait;
    [SerializeField] Image backupLeftPortrait;
    [SerializeField] Image mainRightPortrait;
    [SerializeField] Image backupRightPortrait;
    [SerializeField] Image chaosAnswerIndicator;
    [SerializeField] Canvas leftPortraitCanvas;
    [SerializeField] Canvas rightPortraitCanvas;

    [Header("Audio")]
    [SerializeField] AudioClip showScreenClip;
    [SerializeField] AudioClip hideScreenClip;
    [SerializeField] AudioClip continueClip;
    [SerializeField] AudioClip chaosMomentClip;

    [SerializeField] Image orderImage;
    [SerializeField] Image chaosImage;
    [SerializeField] ChaosIcon chaosIcon;
    /// <summary>
    /// Entry i must belong to selectables[i]; SetAnswers and the button top-up loops depend on this
    /// pairing.
    /// </summary>
    [SerializeField] List<TextLocalizer> answerLocalizers = new List<TextLocalizer>();
    /// <summary>
    /// The animator parameter hashes are computed once so that triggers and bools skip string
    /// lookups.
    /// </summary>
    int hash_Show = Animator.StringToHash("Show");
    int hash_Hide = Animator.StringToHash("Hide");
    int hash_LeftPortraitActive = Animator.StringToHash("LeftPortraitActive");
    int hash_RightPortraitActive = Animator.StringToHash("RightPortraitActive");

    [Header("Size Toggle Images")]
    [SerializeField] Sprite textSizeNormal;
    [SerializeField] Sprite textSizePressed;

    [Header("Transitioning components")]
    [SerializeField] ScaleTransitioner leftPortraitScaler;
    [SerializeField] ScaleTransitioner rightPortraitScaler;
    [SerializeField] Toggle sizeToggle;
    [SerializeField] Button skipButton;
    [SerializeField] Button continueButton;
    [SerializeField] Button answerButtonPrefab;
    [SerializeField] GameObject continueArrowObj;
    [SerializeField] CanvasGroup dialogueCanvasGroup;
    [SerializeField] CanvasGroup answersCanvasGroup;
    /// <summary>
    /// Every cross-fade uses this duration, and ChangeLargePortraits waits exactly this long, so
    /// the wait ends as the fades finish.
    /// </summary>
    const float fadeTime = 0.1f;
    /// <summary>
    /// The listener's portrait is drawn at 92.5% scale, and the speaker's at full scale.
    /// </summary>
    const float fadedScaleMultiplier = 0.925f;

    // Events
    public Action OnShowScreen;
    public Action OnScreenHidden;

    TextPhase textPhase;
    TextTyper textTyper;
    GlobalActionsListener globalActions;
    Animator anim;
    ChaosManager chaosManager;
    DialogueManager dialogueManager;

    #region Initialization

    /// <summary>
    /// Sets up references, clears the portrait sprites, hooks up the buttons and messages, ensures
    /// at least five answer buttons, and applies the starting text size before it resets the
    /// visuals.
    /// </summary>
    protected override void AwakeInitialization()
    {
        Instance = this;
        globalActions = GlobalActionsListener.Instance;
        anim = GetComponent<Animator>();
        textTyper = GetComponentInChildren< TextTyper>(true);
        answersCanvasGroup.gameObject.SetActive(true);
        // Unity's list overload clears answerLocalizers before filling it with every localizer
        // under the answers group, inactive ones included.
        answersCanvasGroup.GetComponentsInChildren(true,answerLocalizers);
        mainLeftPortrait.sprite = null;
        mainRightPortrait.sprite = null;
        backupLeftPortrait.sprite = null;
        backupRightPortrait.sprite = null;
        dialogueManager = GetComponent<DialogueManager>();

        // Hides answers from start
        answersCanvasGroup.SetVisibile(false);

        // Sets events
        skipButton.onClick.AddListener(() => TryToSkip());
        continueButton.onClick.AddListener(TryToContinue);
        // Loads the existing answer buttons. The loop below adds buttons until there are five,
        // because Update reads selectables[0] to selectables[4] for keys 1 to 5.
        selectablesContainer.GetComponentsInChildren(true,selectables);

        // Example: with three buttons in the container, i runs 3 and 4. Each new button's
        // localizer is appended at the same index as the button, which assumes the two lists were
        // already in step.
        for (int i = selectables.Count; i < 5; i++)
        {
            selectables.Add(Instantiate(answerButtonPrefab, answersCanvasGroup.transform));
            answerLocalizers.Add(selectables[i].GetComponentInChildren<TextLocalizer>());
        }

        // All three handlers are removed again in OnDestroy.
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.LocalizationChanged, OnLocalizationChanged);
        AbstractMessenger<SystemMessages>.AddHandler<InputDeviceType>(SystemMessages.InputDeviceTypeChanged, OnInputDeviceChanged);
        AbstractMessenger<DialogueMessages>.AddHandler<TextPhase>(DialogueMessages.ShowTextPhase, ShowTextPhase);

        // enlarged is still false here, so the default font sizes and toggle sprites are applied.
        OnSwitchModeChanged(enlarged);
        ResetToDefault();
    }

    protected override void StartInitialization()
    {
        chaosManager = ChaosManager.Instance;
    }

    /// <summary>
    /// Stores the mode so SetAnswers can size new answer text, resizes the texts already present
    /// and swaps the toggle's sprites.
    /// </summary>
    public void OnSwitchModeChanged(bool enlarged)
    {
        this.enlarged = enlarged;
        if (enlarged)
        {
            dialogueText.fontSize = handheldDialogueTextSize;
            leftNameText.fontSize = handheldNameTextSize;
            rightNameText.fontSize = handheldNameTextSize;
            for (int i = 0; i < answerLocalizers.Count; i++)
            {
                answerLocalizers[i].TextComponent.fontSize = handheldAnswerTextSize;
            }

        }
        else
        {
            dialogueText.fontSize = defaultDialogueTextSize;
            leftNameText.fontSize = defaultNameTextSize;
            rightNameText.fontSize = defaultNameTextSize;
            for (int i = 0; i < answerLocalizers.Count; i++)
            {
                answerLocalizers[i].TextComponent.fontSize = defaultAnswerTextSize;
            }
        }

        // SpriteState is a struct, so it is copied, changed and assigned back; edits to the copy
        // alone would not reach the toggle.
        SpriteState spriteState = sizeToggle.spriteState;
        (sizeToggle.targetGraphic as Image).sprite = !enlarged ? textSizeNormal : textSizePressed;
        spriteState.pressedSprite = !enlarged ? textSizeNormal : textSizePressed;
        spriteState.highlightedSprite = !enlarged ? textSizePressed : textSizeNormal;
        sizeToggle.spriteState = spriteState;
    }

    protected override void OnDestroy()
    {

        base.OnDestroy();
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.LocalizationChanged, OnLocalizationChanged);
        AbstractMessenger<SystemMessages>.RemoveHandler<InputDeviceType>(SystemMessages.InputDeviceTypeChanged, OnInputDeviceChanged);
        AbstractMessenger<DialogueMessages>.RemoveHandler<TextPhase>(DialogueMessages.ShowTextPhase, ShowTextPhase);
    }

    /// <summary>
    /// Snaps unfinished typing first so the whole line exists, then asks the typer to re-read its
    /// text in the new language.
    /// </summary>
    void OnLocalizationChanged()
    {
        if (canSnap)
        {
            SnapTextPhase();
        }

        if (active)
        {
            textTyper.UpdateText();
        }
    }

    /// <summary>
    /// Only the gamepad types act here, and only while this screen is selected. Focus moves to the
    /// first answer in the answer phase, and to the continue button otherwise, so navigation has a
    /// start.
    /// </summary>
    void OnInputDeviceChanged(InputDeviceType device)
    {
        switch (device)
        {
            case InputDeviceType.Joycon:
            case InputDeviceType.Playstation:
            case InputDeviceType.Xbox:
                if (ScreensManager.SelectedScreen == this)
                {
                    if (isAnswerPhase)
                    {
                        GameManager.EventSystem.SetSelectedGameObject(selectables[0].gameObject);
                    }
                    else
                    {
                        GameManager.EventSystem.SetSelectedGameObject(continueButton.gameObject);
                    }
                }
                break;
        }
    }

    #endregion

    /// <summary>
    /// Hides the chaos and order images, the dialogue group and all four portraits. Show calls this
    /// directly as well, so every showing starts hidden even when the object was already enabled.
    /// </summary>
    void OnEnable()
    {
        chaosImage.canvasRenderer.SetAlpha(0);
        orderImage.canvasRenderer.SetAlpha(0);
        dialogueCanvasGroup.SetVisibile(false);
        mainLeftPortrait.canvasRenderer.SetAlpha(0);
        backupLeftPortrait.canvasRenderer.SetAlpha(0);
        mainRightPortrait.canvasRenderer.SetAlpha(0);
        backupRightPortrait.canvasRenderer.SetAlpha(0);
    }

    void OnDisable()
    {
        reactionObjects.ForEach((GameObject obj) => obj.SetActive(false));
    }

    /// <summary>
    /// Keys 1 to 5 click answers 0 to 4, but only for buttons that are active and only while
    /// answers can be chosen.
    /// </summary>
    private void Update()
    {
        if (canSelectAnswer)
        {
            if (Input.GetKeyDown(KeyCode.Alpha1) && selectables[0].gameObject.activeSelf) selectables[0].onClick?.Invoke();
            if (Input.GetKeyDown(KeyCode.Alpha2) && selectables[1].gameObject.activeSelf) selectables[1].onClick?.Invoke();
            if (Input.GetKeyDown(KeyCode.Alpha3) && selectables[2].gameObject.activeSelf) selectables[2].onClick?.Invoke();
            if (Input.GetKeyDown(KeyCode.Alpha4) && selectables[3].gameObject.activeSelf) selectables[3].onClick?.Invoke();
            if (Input.GetKeyDown(KeyCode.Alpha5) && selectables[4].gameObject.activeSelf) selectables[4].onClick?.Invoke();
        }
    }

    /// <summary>
    /// A press is ignored while the screen is inactive or while Time.time is not past
    /// inputIgnoreTime. The first press during typing snaps the text, and a later press, at least
    /// 0.1 s on, continues. In the answer phase, a press on a gamepad only moves focus to the first
    /// answer.
    /// </summary>
    public void TryToContinue()
    {
        if (!active || inputIgnoreTime >= Time.time)
        {
            return;
        }

        if (canSnap)
        {
            SnapTextPhase();
            AudioManager.PlayClip(continueClip);
        }
        else if (canContinue && !isAnswerPhase)
        {
            // Both flags are cleared before the broadcast, so a second press before the next phase
            // arrives does nothing.
            canSnap = false;
            canContinue = false;
            AbstractMessenger<DialogueMessages>.Broadcast(DialogueMessages.ContinueDialogue);
            AudioManager.PlayClip(continueClip);
        }
        else
        {
            if (isAnswerPhase && InputManager.IsGamepad)
            {
                GameManager.EventSystem.SetSelectedGameObject(selectables[0].gameObject);
            }
        }
    }

    /// <summary>
    /// This path has no active or ignore-time check. When the line is complete, it asks the manager
    /// to skip the dialogue; while typing, it only snaps. During answers both flags are false, so
    /// it does nothing.
    /// </summary>
    public void TryToSkip()
    {
        if (canContinue)
        {
            canSnap = false;
            canContinue = false;
            dialogueManager.SkipDialogue();
        }
        else if (canSnap)
        {
            SnapTextPhase();
            AudioManager.PlayClip(continueClip);
        }
    }

    #region Visuals

    /// <summary>
    /// Resets the flags and visuals and hides skip and the arrow until the first phase. It clears a
    /// pending Hide trigger so the screen does not hide at once, plays the Show animation and then
    /// runs the callback. OnEnable runs last to blank the portraits.
    /// </summary>
    public void Show(Action OnShowCallback)
    {
        active = true;
        canContinue = false;
        AudioManager.PlayClip(showScreenClip);
        Show();

        skipButton.gameObject.SetActive(false);
        continueArrowObj.SetActive(false);
        statusNameLocalizer.TextComponent.canvasRenderer.SetAlpha(0);
        ResetToDefault();
        anim.ResetTrigger(hash_Hide);
        OnShowScreen?.Invoke();
        StartCoroutine(anim.PlayAndExecute(hash_Show, OnShowCallback));
        OnEnable();
    }

    public void Close(Action OnClosedCallback)
    {
        // When the object is already inactive, nothing plays and OnClosedCallback is not called.
        if (!gameObject.activeSelf)
        {
            return;
        }

        AudioManager.PlayClip(hideScreenClip);
        anim.ResetTrigger(hash_Hide);

        // Only after the hide animation does the screen mark itself inactive and close.
        // OnScreenHidden fires before the caller's callback.
        StartCoroutine(anim.PlayAndExecute(hash_Hide, () => {
                                                                active = false;
                                                                Close();
                                                                OnScreenHidden?.Invoke();
                                                                OnClosedCallback?.Invoke();
                                                            }));
    }

    /// <summary>
    /// Clears every input flag and the animator triggers and portrait bools, so a newly loaded game
    /// starts from a neutral screen.
    /// </summary>
    protected override void OnWillLoadGame()
    {
        active = false;
        canSnap = false;
        canContinue = false;
        isAnswerPhase = false;
        canSelectAnswer = false;

        answersCanvasGroup.SetVisibile(false);
        anim.ResetTrigger(hash_Show);
        anim.ResetTrigger(hash_Hide);
        anim.SetBool(hash_LeftPortraitActive, false);
        anim.SetBool(hash_RightPortraitActive, false);

        base.OnWillLoadGame();
    }

    /// <summary>
    /// Stores the phase, which ChangeLargePortraits, ReactionRoutine and SnapTextPhase read later,
    /// and opens a 0.1 s input-ignore window.
    /// </summary>
    void ShowTextPhase(TextPhase phase)
    {
        textPhase = phase;
        RefreshInputIngoreTime();

        // The side that is not emphasised stays faintly visible at 0.25 alpha, and None fades both
        // sides out.
        switch (phase.chaosDisplay)
        {
            case TextPhase.ChaosDisplay.None:
                chaosImage.CrossFadeAlpha(0, fadeTime, true);
                orderImage.CrossFadeAlpha(0, fadeTime, true);
                break;
            case TextPhase.ChaosDisplay.Chaos:
                AudioManager.PlayClip(chaosMomentClip);
                chaosImage.CrossFadeAlpha(1, fadeTime, true);
                orderImage.CrossFadeAlpha(0.25f, fadeTime, true);
                break;
            case TextPhase.ChaosDisplay.Order:
                AudioManager.PlayClip(chaosMomentClip);
                chaosImage.CrossFadeAlpha(0.25f, fadeTime, true);
                orderImage.CrossFadeAlpha(1, fadeTime, true);
                break;
        }

        // These show by default; SetAnswers hides them again when an answer qualifies.
        skipButton.gameObject.SetActive(true);
        continueArrowObj.SetActive(true);

        if (InputManager.IsGamepad)
        {
            lastSelected = continueButton.gameObject;
            GameManager.EventSystem.SetSelectedGameObject(lastSelected);
        }

        chaosIcon.ClearHighlight();

        // With no answers, isAnswerPhase keeps its current value. AnswerClicked and OnWillLoadGame
        // are the places that clear it.
        if (phase.answers != null && phase.answers.Length > 0)
        {
            SetAnswers(phase.answers);
        }

        // SnapTextPhase can cut this routine short through StopAllCoroutines.
        StartCoroutine(TextPhaseRoutine(phase));
    }

    public void RefreshInputIngoreTime()
    {
        inputIgnoreTime = Time.time + inputIgnoreDuration;
    }

    /// <summary>
    /// Hides every button, then fills the buttons in order with the answers whose conditions are
    /// met, adding buttons when needed. Example: with A met, B not met and C met, button 0 shows A,
    /// button 1 shows C, and selectableIndex ends at 2. If no answer qualifies, the flags and the
    /// skip button stay unchanged.
    /// </summary>
    public void SetAnswers(DialogueAnswer[] answers)
    {
        selectables.ForEach((Button b) => b.gameObject.SetActive(false));
        int selectableIndex = 0;
        for (int i = 0; i < answers.Length; i++)
        {
            if(answers[i].ConditionsAreMet())
            {
                // The pool grows by one only when every existing button is in use.
                if (selectableIndex == selectables.Count)
                {
                    selectables.Add(Instantiate(answerButtonPrefab, answersCanvasGroup.transform));
                    answerLocalizers.Add(selectables[selectableIndex].GetComponentInChildren<TextLocalizer>());
                }

                Button button = selectables[selectableIndex];
                TextLocalizer localizer = answerLocalizers[selectableIndex++];
                DialogueAnswer answer = answers[i];

                // The indicator lights if any shown answer changes chaos; ShowAnswerChaos and
                // ResetToDefault fade it out again.
                if (answer.chaosChange != 0)
                {
                    chaosAnswerIndicator.CrossFadeAlpha(1,0.15f,true);
                }

                localizer.TextComponent.fontSize = enlarged ? handheldAnswerTextSize : defaultAnswerTextSize;
                localizer.SetKey(answers[i].hash.ToString());
                // Reused buttons drop their old listeners so they can't fire earlier answers. The
                // lambda captures answer, which is declared inside the loop, so each button keeps
                // its own answer.
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() => AnswerClicked(answer));
                button.gameObject.SetActive(true);

                canContinue = false;
                isAnswerPhase = true;
                skipButton.gameObject.SetActive(false);
                continueArrowObj.SetActive(false);
            }
            // This call sits inside the loop and runs after each input answer, met or not, so the
            // last call sees the full set of active buttons.
            PrepareNavigation();
        }
    }

    /// <summary>
    /// Ignored until the answers are visible. All flags and focus are cleared first, so a second
    /// click or key press can't pick again. Answers that change chaos go through ShowAnswerChaos
    /// before the manager is told; other answers are passed on at once.
    /// </summary>
    void AnswerClicked(DialogueAnswer answer)
    {
        if (!canSelectAnswer)
        {
            return;
        }

        GameManager.EventSystem.SetSelectedGameObject(null);

        canSnap = false;
        canContinue = false;
        isAnswerPhase = false;
        canSelectAnswer = false;

        AudioManager.PlayClip(continueClip);
        answersCanvasGroup.SetVisibile(false);
        if (answer.chaosChange != 0)
        {
            StartCoroutine(ShowAnswerChaos(answer));
        }
        else
        {
            dialogueManager.SelectAnswer(answer);
        }        
    }

    /// <summary>
    /// A positive change highlights the chaos side and calls AddChaos. A negative one calls
    /// AddOrder with the value unchanged; for example, -2 gives Highlight(false) and AddOrder(-2).
    /// After about 1.63 s the indicator fades, any label change is shown, and then the answer is
    /// passed on.
    /// </summary>
    IEnumerator ShowAnswerChaos(DialogueAnswer answer)
    {
         // Highlights chaos icon and adds or takes chaos
        if (answer.chaosChange != 0)
        {
            chaosIcon.Highlight(answer.chaosChange > 0);

            if (answer.chaosChange > 0)
                chaosManager.AddChaos(answer.chaosChange);
            else if (answer.chaosChange < 0)
                chaosManager.AddOrder(answer.chaosChange);
        }

        yield return new WaitForSeconds(1.63f);
        chaosAnswerIndicator.CrossFadeAlpha(0, 0.15f, true);

        if (chaosManager.WillChangeLabel())
        {
            yield return ShowChaosChange(answer.chaosChange > 0);
        }

        StartCoroutine(answersCanvasGroup.FadeOut(fadeTime));
        dialogueManager.SelectAnswer(answer);
    }

    /// <summary>
    /// Shows the new chaos level name for one second and fades it out, then waits a quarter second
    /// before the caller goes on.
    /// </summary>
    IEnumerator ShowChaosChange(bool isChaos)
    {
        statusNameLocalizer.SetKey(chaosManager.GetChaosLevelNameKey());
        statusNameLocalizer.TextComponent.CrossFadeAlpha(1, 0.15f, false);
        yield return YieldReturns.oneSecond;
        statusNameLocalizer.TextComponent.CrossFadeAlpha(0, 0.15f, false);
        yield return YieldReturns.quarterSecond;
    }

    /// <summary>
    /// Finishes the current phase at once. The speakers are recorded from the phase, and
    /// StopAllCoroutines stops TextPhaseRoutine along with any other coroutine this component
    /// started. The steps that routine would run after typing are repeated here. canContinue stays
    /// true only when there are no answers.
    /// </summary>
    void SnapTextPhase()
    {
        RefreshInputIngoreTime();
        canSnap = false;
        canContinue = true;
        leftSpeaker = textPhase.leftSpeaker;
        rightSpeaker = textPhase.rightSpeaker;
        StopAllCoroutines();
        textTyper.SnapText();

        if (isAnswerPhase)
        {
            answersCanvasGroup.SetVisibile(true);
            if (InputManager.IsGamepad)
            {
                lastSelected = selectables[0].gameObject;
                GameManager.EventSystem.SetSelectedGameObject(lastSelected);
            }
            canSnap = false;
            canContinue = false;
            canSelectAnswer = true;
        }
        else
        {
            if (InputManager.IsGamepad)
            {
                lastSelected = continueButton.gameObject;
                GameManager.EventSystem.SetSelectedGameObject(lastSelected);
            }
        }
    }

    // Overriding to add global actions
    public override void Select()
    {
        // Focus starts on the first answer during the answer phase and on the continue button
        // otherwise. Each global action is unsubscribed before subscribing, so repeated Select
        // calls leave a single handler.
        if (isAnswerPhase)
        {
            lastSelected = firstSelected = selectables[0].gameObject;
        }
        else
        {
            lastSelected = firstSelected = continueButton.gameObject;
        }
        globalActions.OnSkipDialogue -= TryToSkip;
        globalActions.OnSkipDialogue += TryToSkip;
        globalActions.OnEnlargeText -= EnlargeTextPress;
        globalActions.OnEnlargeText += EnlargeTextPress;

        if (InputManager.IsGamepad)
        {
            GameManager.EventSystem.SetSelectedGameObject(lastSelected);
        }
    }

    /// <summary>
    /// Acts as a press of the size toggle, but only while the toggle is visible in the hierarchy.
    /// </summary>
    void EnlargeTextPress()
    {
        if (sizeToggle.gameObject.activeInHierarchy)
        {
            sizeToggle.OnSubmit(null);
        }
    }

    public override void Deselect()
    {
        globalActions.OnSkipDialogue -= TryToSkip;
        globalActions.OnEnlargeText -= EnlargeTextPress;
        base.Deselect();
    }

    // Make sure that sprite pivot(s) are central to sprite(s)
    void CentralizeMain()
    {
        // Each image is set to the sprite's pixel size, given a pivot equal to the sprite's own
        // pivot as a fraction and placed at its parent's origin. Example: a 400×800 sprite with
        // its pivot at (200, 100) gets a pivot of (0.5, 0.125).
        if (mainLeftPortrait.sprite != null)
        {
            mainLeftPortrait.SetNativeSize();
            Rect rect = mainLeftPortrait.sprite.rect;
            Vector2 pivot = mainLeftPortrait.sprite.pivot;
            Vector2 normalizedPivot = new Vector2(pivot.x / rect.width, pivot.y / rect.height);
            mainLeftPortrait.rectTransform.pivot = normalizedPivot;
            mainLeftPortrait.rectTransform.localPosition = Vector3.zero;
        }

        if (mainRightPortrait.sprite != null)
        {
            mainRightPortrait.SetNativeSize();
            Rect rect = mainRightPortrait.sprite.rect;
            Vector2 pivot = mainRightPortrait.sprite.pivot;
            Vector2 normalizedPivot = new Vector2(pivot.x / rect.width, pivot.y / rect.height);
            mainRightPortrait.rectTransform.pivot = normalizedPivot;
            mainRightPortrait.rectTransform.localPosition = Vector3.zero;
        }        
    }

    /// <summary>
    /// Same alignment for the backup images; ChangeLargePortraits runs it before the backups fade
    /// in, so they appear in place.
    /// </summary>
    void CentralizeBackups()
    {
        if (backupLeftPortrait.sprite != null)
        {
            backupLeftPortrait.SetNativeSize();
            Rect rect = backupLeftPortrait.sprite.rect;
            Vector2 pivot = backupLeftPortrait.sprite.pivot;
            Vector2 normalizedPivot = new Vector2(pivot.x / rect.width, pivot.y / rect.height);
            backupLeftPortrait.rectTransform.pivot = normalizedPivot;
            backupLeftPortrait.rectTransform.localPosition = Vector3.zero;
        }

        if (backupRightPortrait.sprite != null)
        {
            backupRightPortrait.SetNativeSize();
            Rect rect = backupRightPortrait.sprite.rect;
            Vector2 pivot = backupRightPortrait.sprite.pivot;
            Vector2 normalizedPivot = new Vector2(pivot.x / rect.width, pivot.y / rect.height);
            backupRightPortrait.rectTransform.pivot = normalizedPivot;
            backupRightPortrait.rectTransform.localPosition = Vector3.zero;
        }
    }

    // Sets visual values to their default
    void ResetToDefault()
    {
        // Only the right sprites are cleared here; the left portraits are blanked by alpha in
        // OnEnable. CrossFadeAlpha with zero duration hides the names immediately.
        // UnloadUnusedAssets lets sprites that are no longer referenced be freed.
        chaosAnswerIndicator.canvasRenderer.SetAlpha(0);
        leftNameLocalizer.SetKey(string.Empty);
        rightNameLocalizer.SetKey(string.Empty);
        dialogueText.text = string.Empty;
        mainRightPortrait.sprite = null;
        backupRightPortrait.sprite = null;
        leftPortraitScaler.transform.localScale = Vector3.one * fadedScaleMultiplier;
        rightPortraitScaler.transform.localScale = Vector3.one * fadedScaleMultiplier;
        mainRightPortrait.canvasRenderer.SetColor(listenerColor);
        backupRightPortrait.canvasRenderer.SetColor(listenerColor);
        mainRightPortrait.canvasRenderer.SetAlpha(0);
        backupRightPortrait.canvasRenderer.SetAlpha(0);
        leftNameText.CrossFadeAlpha(0, 0, true);
        rightNameText.CrossFadeAlpha(0, 0, true);
        answersCanvasGroup.SetVisibile(false);
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Input can't snap while portraits change, and canSnap is true only while TypeText runs. After
    /// typing, the answers fade in before they can be picked; without answers, the line becomes
    /// continuable.
    /// </summary>
    IEnumerator TextPhaseRoutine(TextPhase phase)
    {
        canSnap = false;
        canContinue = false;

        reactionObjects.ForEach((GameObject obj) => obj.SetActive(false));
        yield return ChangeLargePortraits();

        // Brings layouts up to date after the portrait and name changes, before typing starts.
        Canvas.ForceUpdateCanvases();
        if (phase.barkClip) AudioManager.PlayClip(phase.barkClip, true, 0.75f);

        if (phase.reactionType != TextPhase.ReactionType.None)
        {
            // A reaction extends the input-ignore window to one second, so the reaction isn't
            // skipped at once.
            inputIgnoreTime = Time.time + 1f;
            StartCoroutine(ReactionRoutine());
        }

        canSnap = true;
        yield return textTyper.TypeText(phase.hash.ToString());
        canSnap = false;

        if (isAnswerPhase)
        {
            yield return answersCanvasGroup.FadeIn(fadeTime);
            canSelectAnswer = true;
            if (InputManager.IsGamepad)
            {
                lastSelected = selectables[0].gameObject;
                GameManager.EventSystem.SetSelectedGameObject(lastSelected);
            }
        }
        else
        {
            if (InputManager.IsGamepad)
            {
                lastSelected = continueButton.gameObject;
                GameManager.EventSystem.SetSelectedGameObject(lastSelected);
            }
            canSnap = false;
            canContinue = true;
        }
    }

    /// <summary>
    /// The reaction container moves under the speaking side's portrait parent. Passing false keeps
    /// the local offset rather than the world position, and x is mirrored for the right side; for
    /// example, (50, 120, 0) becomes (-50, 120, 0). activeSpeaker was set to this phase's speaker
    /// by ChangeLargePortraits just before. Reactions stay on until the next phase or OnDisable.
    /// </summary>
    IEnumerator ReactionRoutine()
    {
        Transform reactionsParent = textPhase.speakerIsLeft ? mainLeftPortrait.transform.parent : mainRightPortrait.transform.parent;
        reactionsContainer.SetParent(reactionsParent, false);
        Vector3 offset = activeSpeaker.reactionOffset;

        if (!textPhase.speakerIsLeft)
        {
            offset.x = -offset.x;
        }

        reactionsContainer.localPosition = offset;
        switch (textPhase.reactionType)
        {
            case TextPhase.ReactionType.Angry:
                reactionObjects[0].SetActive(true);
                break;
            case TextPhase.ReactionType.Happy:
                reactionObjects[1].SetActive(true);
                break;
            case TextPhase.ReactionType.Distressed:
                reactionObjects[2].SetActive(true);
                break;
            case TextPhase.ReactionType.Surprised:
                reactionObjects[3].SetActive(true);
                break;
            case TextPhase.ReactionType.Question:
                reactionObjects[4].SetActive(true);
                break;
        }

        yield return YieldReturns.oneSecond;
    }

    /// <summary>
    /// A new speaker first fades the whole dialogue group out and clears the names and text. Each
    /// side then either fades out on a speaker change or cross-fades to the backup on a sprite
    /// change. After the fades and one frame, the new sprites move to the main images, tints are
    /// applied and the group fades back in.
    /// </summary>
    IEnumerator ChangeLargePortraits()
    {
        bool mustWaitForFade = false;
        DialogueSpeaker phaseSpeaker = textPhase.speakerIsLeft ? textPhase.leftSpeaker : textPhase.rightSpeaker;

        if (activeSpeaker != phaseSpeaker)
        {
            yield return dialogueCanvasGroup.FadeOut(fadeTime);
            leftNameText.canvasRenderer.SetAlpha(0);
            rightNameText.canvasRenderer.SetAlpha(0);
            dialogueText.SetText(string.Empty, true);
        }

        // If left speaker changes, cross fades to default
        if (textPhase.leftSpeaker != leftSpeaker)
        {
            anim.SetBool(hash_LeftPortraitActive, false);
            if (mainLeftPortrait.canvasRenderer.GetAlpha() > 0)
            {
                mustWaitForFade = true;
                mainLeftPortrait.CrossFadeAlpha(0, fadeTime, false);
            }
            leftSpeaker = textPhase.leftSpeaker;
        }

        // Else if portrait changes, does fast cross fade
        else if (textPhase.leftSpeaker && textPhase.leftSprite != mainLeftPortrait.sprite)
        {
            backupLeftPortrait.sprite = textPhase.leftSprite;
            // The backup takes the main image's tint so the cross-fade does not flash between
            // speaker and listener colours.
            backupLeftPortrait.canvasRenderer.SetColor(mainLeftPortrait.canvasRenderer.GetColor());
            mustWaitForFade = true;
            mainLeftPortrait.CrossFadeAlpha(0, fadeTime, false);
            backupLeftPortrait.CrossFadeAlpha(1, fadeTime, false);
        }

        // If right speaker changes, cross fades to default
        if (textPhase.rightSpeaker != rightSpeaker)
        {
            anim.SetBool(hash_RightPortraitActive, false);
            if (mainRightPortrait.canvasRenderer.GetAlpha() > 0)
            {
                mustWaitForFade = true;
                mainRightPortrait.CrossFadeAlpha(0, fadeTime, false);
            }
            rightSpeaker = textPhase.rightSpeaker;
        }

        // Else if portrait changes, does fast cross fade
        else if (textPhase.rightSpeaker && textPhase.rightSprite != mainRightPortrait.sprite)
        {
            backupRightPortrait.sprite = textPhase.rightSprite;
            backupRightPortrait.canvasRenderer.SetColor(mainRightPortrait.canvasRenderer.GetColor());
            mustWaitForFade = true;
            mainRightPortrait.CrossFadeAlpha(0, fadeTime, false);
            backupRightPortrait.CrossFadeAlpha(1, fadeTime, false);
        }

        FadeOutNames();
        CentralizeBackups();

        if (mustWaitForFade)
        {
            yield return new WaitForSeconds(fadeTime);
        }

        yield return null;

        // The main sprite is swapped while the backup still covers it. The backup is then hidden
        // and the main shown in the same frame, so the swap isn't visible.
        mainLeftPortrait.sprite = textPhase.leftSprite;
        mainRightPortrait.sprite = textPhase.rightSprite;
        backupLeftPortrait.canvasRenderer.SetColor(mainLeftPortrait.canvasRenderer.GetColor());
        backupRightPortrait.canvasRenderer.SetColor(mainRightPortrait.canvasRenderer.GetColor());
        backupLeftPortrait.canvasRenderer.SetAlpha(0);
        backupRightPortrait.canvasRenderer.SetAlpha(0);
        activeSpeaker = phaseSpeaker;
        leftSpeaker = textPhase.leftSpeaker;
        rightSpeaker = textPhase.rightSpeaker;
        CentralizeMain();

        // A side without a sprite keeps its portrait bool off and stays hidden.
        if (mainLeftPortrait.sprite)
        {
            anim.SetBool(hash_LeftPortraitActive, true);
            mainLeftPortrait.canvasRenderer.SetAlpha(1);
            mainLeftPortrait.canvasRenderer.SetColor(textPhase.speakerIsLeft ? Color.white : listenerColor);
        }

        if (mainRightPortrait.sprite)
        {
            anim.SetBool(hash_RightPortraitActive, true);
            mainRightPortrait.canvasRenderer.SetAlpha(1);
            mainRightPortrait.canvasRenderer.SetColor(!textPhase.speakerIsLeft ? Color.white : listenerColor);
        }

        FadeInNames();

        yield return YieldReturns.dotSecond;

        yield return dialogueCanvasGroup.FadeIn(fadeTime);
    }

    // Fades in speaker's name and puts speaker on top of queue
    void FadeInNames()
    {
        // Left speaker is current speaker
        if (textPhase.speakerIsLeft)
        {
            // The speaker's canvas sorts at -3, above the listener's at -4, and is scaled to full
            // size.
            leftPortraitCanvas.sortingOrder = -3;
            rightPortraitCanvas.sortingOrder = -4;
            leftPortraitScaler.ScaleTo(Vector3.one);
            rightPortraitScaler.ScaleTo(Vector3.one * fadedScaleMultiplier);

            // The key is set and the name faded in only when the name isn't fully visible. The
            // same speaker keeps a steady name this way, since FadeOutNames leaves a matching name
            // alone.
            if (leftNameText.canvasRenderer.GetAlpha() < 1f)
            {
                leftNameLocalizer.SetKey(GetSpeakerKey(textPhase.speakerName));
                leftNameText.CrossFadeAlpha(1,fadeTime,false);
            }
        }

        // Right speaker is current speaker
        else
        {
            leftPortraitCanvas.sortingOrder = -4;
            rightPortraitCanvas.sortingOrder = -3;
            leftPortraitScaler.ScaleTo(Vector3.one * fadedScaleMultiplier);
            rightPortraitScaler.ScaleTo(Vector3.one);

            if (rightNameText.canvasRenderer.GetAlpha() < 1f)
            {
                rightNameLocalizer.SetKey(GetSpeakerKey(textPhase.speakerName));
                rightNameText.CrossFadeAlpha(1, fadeTime, false);

            }
        }
    }

    // Fades out speaker's name and puts speaker on bottom of queue
    void FadeOutNames()
    {
        // Left speaker is current speaker
        if (textPhase.speakerIsLeft)
        {
            // The speaker's own name fades only when its key differs from the new one. For
            // example, speakerName "guard" gives "UNIT/NAME/GUARD", and a name already showing
            // that key stays.
            if (leftNameText.canvasRenderer.GetAlpha() > 0 && leftNameLocalizer.Key != GetSpeakerKey(textPhase.speakerName))
            {
                leftNameText.CrossFadeAlpha(0, fadeTime, false);
            }
            
            if (rightNameText.canvasRenderer.GetAlpha() > 0)
            {
                rightNameText.CrossFadeAlpha(0, fadeTime, false);
            }
        }

        // Right speaker is current speaker
        else
        {
            if (rightNameText.canvasRenderer.GetAlpha() > 0 && rightNameLocalizer.Key != GetSpeakerKey(textPhase.speakerName))
            {
                rightNameText.CrossFadeAlpha(0, fadeTime, false);
            }

            if (leftNameText.canvasRenderer.GetAlpha() > 0)
            {
                leftNameText.CrossFadeAlpha(0, fadeTime, false);
            }
        }
    }

    // Returns key for speaker name
    string GetSpeakerKey(string speakerName) => "UNIT/NAME/" + speakerName.ToUpper();

    #endregion

}
