/*
 * Runs a repeat-the-sequence gem puzzle. Before it starts, a gem click only plays the wrong sound:
 * the first one opens a dialogue, and later ones, while the puzzle task is active, move the camera
 * to the origin and hand StartPuzzle to a scene animation. Each round picks distinct random gem
 * indices and flashes them in order with colliders off, then checks the player's clicks against
 * that list. A wrong click replays the same order, and a full match starts a longer round. After
 * three rounds it sets the solved flag and opens the closing dialogue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AldaranndillPuzzle : MonoBehaviour
{
    public static AldaranndillPuzzle Instance;

    /// <summary>
    /// False until StartPuzzle runs. It switches the hover colors and makes clicks count against
    /// clickOrder instead of starting the camera move.
    /// </summary>
    private bool puzzleStarted = false;

    public GameObject skipButton;

    #region COLORS SO

    [SerializeField] private Color normalBlueColor = Color.cyan;
    [SerializeField] private Color highlightBlueColor = Color.blue;
    [SerializeField] private Color invisibleBlueColor = Color.blue;
    [SerializeField] private Color normalYellowColor = Color.yellow;
    [SerializeField] private Color highlightYellowColor = Color.yellow;
    [SerializeField] private Color failRedColor = Color.red;

    #endregion

    #region 

    [SerializeField] private Dialogue interactDialogue;

    [SerializeField] private GameObject correctParticle;
    [SerializeField] private GameObject errorParticle;

    [SerializeField] private Task solvePuzzleTask;
    [SerializeField] private Boolean solvedBoolean;
    [SerializeField] private Boolean triedToSolveBoolean;

    #endregion

    #region  AUDIO
    [SerializeField] private AudioClip startClip;
    [SerializeField] private AudioClip completedClip;
    [SerializeField] private AudioClip[] rightClips;
    [SerializeField] private AudioClip wrongClip;
    [SerializeField] private AudioClip[] hoverClips;

    #endregion

    [SerializeField] private Dialogue dialogue;

    private bool canClickGems = true;

    /// <summary>
    /// Rounds left and the length of the next click order. Each completed round takes one from the
    /// first and adds one to the second, so the rounds ask for 4, 5 and 6 gems.
    /// </summary>
    private int sequencesLeft = 3;
    private int sequenceLength = 4;

    /// <summary>
    /// Position in clickOrder of the next gem the player must click. It is reset to 0 for each new
    /// order and on a wrong click.
    /// </summary>
    private int currentOrderIndex = 0;

    [SerializeField] private EventDispatcherReference startPuzzleEvent;

    [SerializeField] private List<AldaranndillGem> gems;

    /// <summary>
    /// Holds indices into gems, so the list order set by OnValidate decides which object each index
    /// means.
    /// </summary>
    private List<int> clickOrder = new List<int>();

    private CameraController mainCamera;

    private void Awake()
    {
        Instance = this;
        if(skipButton) { skipButton.SetActive(false); }
    }
    private void Start()
    {
        mainCamera = CameraController.Instance;

        gems.ForEach((gem) => {

            // Callbacks are assigned, not added, so this puzzle replaces any earlier listener on
            // each gem.
            gem.OnClick = new System.Action<AldaranndillGem>(OnGemClick);
            gem.OnHoverEnd = new System.Action<AldaranndillGem>(OnGemHoverEnd);
            gem.OnHoverStart = new System.Action<AldaranndillGem>(OnGemHoverStart);

            SetGemColor(gem, normalBlueColor);

        });

    }

    private void OnDisable()
    {

        // Broadcast on every disable, whether or not StartPuzzle added the Puzzle state.
        AbstractMessenger<SystemMessages>.Broadcast<GameState>(SystemMessages.RemoveGameState, GameState.Puzzle);

    }

    public void StartPuzzle()
    {

        puzzleStarted = true;

        // Must run before ShowClickOrder, which plays whatever clickOrder holds.
        CreateNewClickOrder();

        StartCoroutine(ShowClickOrder());

        AbstractMessenger<SystemMessages>.Broadcast<GameState>(SystemMessages.AddGameState, GameState.Puzzle);

    }
    public void MakeGemsYellow()
    {
        AudioManager.PlayClip(startClip);
        gems.ForEach((gem) =>
        {

            FadeGemColor(gem, normalYellowColor);

        });
    }

    private void RestartPuzzle()
    {

        // clickOrder is kept, so the failed sequence is shown again from its first gem.
        currentOrderIndex = 0;

        StartCoroutine(RestartPuzzleRoutine());

    }

    public void FadeOutButtons()
    {
        gems.ForEach((gem) =>
        {
            FadeGemColor(gem, invisibleBlueColor);

        });
    }
    public void PuzzleFinished()
    {
        if(skipButton) { skipButton.SetActive(false); }
        solvedBoolean.isTrue = true;
        gems.ForEach((gem) => {

            FadeGemColor(gem, normalBlueColor);

        });
        AbstractMessenger<SystemMessages>.Broadcast<GameState>(SystemMessages.RemoveGameState, GameState.Puzzle);
        DialogueManager.Instance.OpenDialogue(dialogue, null);
    }

    #region EVENTS

    private void OnGemHoverStart(AldaranndillGem aldaranndillGem)
    {

        if (!canClickGems || aldaranndillGem.hasBeenClicked) { return; }
        AudioManager.PlayClip(hoverClips.GetRandom());

        FadeGemColor(aldaranndillGem, puzzleStarted ? normalBlueColor : highlightBlueColor);

    }

    private void OnGemHoverEnd(AldaranndillGem aldaranndillGem)
    {

        // Before the start, and while input is allowed, the gem always reverts to blue. Otherwise
        // clicked gems keep their highlight, and gems with disabled colliders are left to the
        // running animation.
        if (!canClickGems || puzzleStarted)
        {
            if (aldaranndillGem.hasBeenClicked || !aldaranndillGem.boxCollider2D.enabled) { return; }
        }

        FadeGemColor(aldaranndillGem, puzzleStarted ? normalYellowColor : normalBlueColor);

    }

    private void OnGemClick(AldaranndillGem aldaranndillGem)
    {

        if (!canClickGems || aldaranndillGem.hasBeenClicked) { return; }
        // Setting this before branching keeps a correct gem from counting twice in one round. The
        // pre-start branch clears it again.
        aldaranndillGem.hasBeenClicked = true;

        if (!puzzleStarted)
        {   
            AudioManager.PlayClip(wrongClip);
            aldaranndillGem.hasBeenClicked = false;
            // The flag stays set, so the dialogue opens only once. Each later pre-start click
            // starts the puzzle only while solvePuzzleTask is active.
            if (!triedToSolveBoolean.isTrue)
            {
                triedToSolveBoolean.isTrue = true;
                DialogueManager.Instance.OpenDialogue(interactDialogue, null);
            }
            else{
                if(solvePuzzleTask.active)
                {StartCoroutine(MoveCameraAndStartPuzzle());
                    FadeGemColor(aldaranndillGem, normalYellowColor);
                }
            }
            return;}

        // clickOrder stores list positions: with clickOrder {2,0,5,3}, gems[2] must be clicked
        // first.
        int index = gems.IndexOf(aldaranndillGem);

        if (clickOrder[currentOrderIndex] == index)
        {
            AudioManager.PlayClip(rightClips.GetRandom());
            Instantiate(correctParticle, aldaranndillGem.transform.position, Quaternion.identity);
            Singleton<AuraLights>.Instance.FlashColor(Color.cyan);

            currentOrderIndex++;

            // With 4 entries, the fourth correct click raises the index to 4 and ends the round.
            if (currentOrderIndex == clickOrder.Count)
            {
                StartCoroutine(SequenceCompletedRoutine());
            }
            else
            {
                FadeGemColor(aldaranndillGem, highlightBlueColor);
            }
        }
        else
        {
            AudioManager.PlayClip(wrongClip);
            foreach (var item in gems)
            {
                Instantiate(errorParticle, item.transform.position, Quaternion.identity);
                Singleton<AuraLights>.Instance.FlashColor(Color.red);
            }
            RestartPuzzle();
        }
    }


    #endregion

    private void SetGemColor(AldaranndillGem aldaranndillGem, Color color)
    {

        aldaranndillGem.gemRenderer.color = color;
        aldaranndillGem.glowRenderer.color = color;

    }

    private void FadeGemColor(AldaranndillGem aldaranndillGem, Color color)
    {

        // Stopping the gem's coroutines cancels any fade still running on it, so the newest color
        // wins instead of two fades competing.
        aldaranndillGem.StopAllCoroutines();
        aldaranndillGem.StartCoroutine(aldaranndillGem.gemRenderer.FadeColor(color, 0.1f));
        aldaranndillGem.StartCoroutine(aldaranndillGem.glowRenderer.FadeColor(color, 0.1f));

    }

    private void CreateNewClickOrder()
    {

        currentOrderIndex = 0;
        clickOrder.Clear();
        // Needs at least sequenceLength gems, up to 6 in the last round. With fewer, the retry
        // loop can never find an unused index.
        for (int i = 0; i < sequenceLength; i++)
        {

            while (true)
            {

                int randomIndex = Random.Range(0, gems.Count);

                // Repeats are rejected, so each gem appears at most once per round.
                if (clickOrder.Contains(randomIndex)) { continue; }

                clickOrder.Add(randomIndex);

                break;

            }

        }

    }

    #region COROUTINES

    private IEnumerator MoveCameraAndStartPuzzle()
    {

        float t = 0;

        // Input stays locked while the camera moves.
        canClickGems = false;

        PlayerScreen.Instance.Hide();

        Vector3 startPos = mainCamera.Position;

        if (startPos != Vector3.zero)
        {

            mainCamera.DisableControl();

            while (t < 1)
            {

                // t grows by frame time, so the slerp to the origin takes about one second. The
                // Warp after the loop lands exactly on zero.
                t += Time.deltaTime;
                mainCamera.Warp(Vector3.Slerp(startPos, Vector3.zero, t));
                yield return null;

            }

            mainCamera.Warp(Vector3.zero);

        }

        yield return null;

        canClickGems = true;

        // StartPuzzle is handed to the animation rather than called here, while the gems turn
        // yellow at once.
        SceneAnimation.PlayAnimation(startPuzzleEvent, StartPuzzle);
        MakeGemsYellow();

    }

    private IEnumerator SequenceCompletedRoutine()
    {

        sequencesLeft -= 1;
        sequenceLength += 1;

        GameManager.EventSystem.SetSelectedGameObject(null);
        gems.ForEach((gem) =>
        {

            gem.hasBeenClicked = false;
            // Colliders off block clicks during the pause. ShowClickOrder turns them back on, but
            // after the last round they stay off.
            gem.boxCollider2D.enabled = false;

            FadeGemColor(gem, highlightBlueColor);

        });

        yield return YieldReturns.oneSecond;

        AudioManager.PlayClip(completedClip);

        if (sequencesLeft > 0)
        {
            gems.ForEach((gem) =>
            {

                FadeGemColor(gem, normalYellowColor);

            });

            yield return YieldReturns.halfSecond;

            CreateNewClickOrder();

            StartCoroutine(ShowClickOrder());

        }
        else
        {

            yield return YieldReturns.oneSecond;

            PuzzleFinished();

        }

        yield return YieldReturns.oneSecond;

    }

    private IEnumerator RestartPuzzleRoutine()
    {

        GameManager.EventSystem.SetSelectedGameObject(null);
        gems.ForEach((gem) =>
        {
            gem.hasBeenClicked = false;
            gem.boxCollider2D.enabled = false;
            FadeGemColor(gem, failRedColor);

        });

        yield return YieldReturns.oneSecond;

        // Yielding the enumerator runs ShowClickOrder inside this coroutine, after the one-second
        // red pause.
        yield return ShowClickOrder();

    }

    private IEnumerator ShowClickOrder()
    {

        // Make everything yellow
        gems.ForEach((gem) =>
        {

            gem.hasBeenClicked = false;
            gem.boxCollider2D.enabled = false;
            FadeGemColor(gem, normalYellowColor);

        });

        yield return YieldReturns.oneSecond;

        // Show clicks
        for (int i = 0; i < clickOrder.Count; i++)
        {

            int gemIndex = clickOrder[i];

            AudioManager.PlayClip(rightClips.GetRandom());

            Instantiate(correctParticle, gems[gemIndex].transform.position, Quaternion.identity);

            Singleton<AuraLights>.Instance.FlashColor(Color.cyan);

            // Each step shows the gem blue for half a second, then yellow for half a second, so a
            // 5-gem order takes 5 seconds after the opening one-second wait.
            FadeGemColor(gems[gemIndex], normalBlueColor);

            yield return YieldReturns.halfSecond;

            FadeGemColor(gems[gemIndex], normalYellowColor);

            yield return YieldReturns.halfSecond;

        }

        gems.ForEach((gem) => {

            gem.boxCollider2D.enabled = true;

        });

        if(skipButton)
        {
            if(Debug.isDebugBuild)
            {
                skipButton.SetActive(true);
            }
            else
            {
                skipButton.SetActive(false);

            }
        }

    }

    #endregion

    private void OnValidate()
    {

        // Includes inactive children. Their hierarchy order becomes the index order that
        // clickOrder refers to.
        AldaranndillGem[] gems = GetComponentsInChildren<AldaranndillGem>(true);

        this.gems.Clear();

        for (int i = 0; i < gems.Length; i++)
        {

            this.gems.Add(gems[i]);

        }

    }

}
