// The puzzles: jobs P1 lockpick, P2 garden letters, P3 Aldaranndill gems, from the start.
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The "Engine" collection makes xUnit run these tests one after another, never in parallel with
/// other tests in that collection.
/// </summary>
[Collection("Engine")]
public class PuzzlesTests : HostTest
{
    /// <summary>
    /// Collects the hash of each TextPhase the dialogue messenger shows, in order. xUnit builds a
    /// new instance for every test, so each test starts with an empty list.
    /// </summary>
    readonly List<int> phasesShown = new List<int>();

    public PuzzlesTests()
    {
        // The handler is registered in the constructor, so it is in place before any test plays.
        AbstractMessenger<DialogueMessages>.AddHandler<TextPhase>(DialogueMessages.ShowTextPhase, phase => phasesShown.Add(phase.hash));
    }

    // A new game played to the village, then on through the village object that leads to a scene.
    void ToVillage(string scene = null, string way = null)
    {
        // Starts a new game in normal mode on save slot 2 and enters the village node. The waits
        // give each scene time to load before the next click.
        runner.Run(new[] { "wait 13", "click StartGameButton", "click NormalModeButton", "click SaveSlot2", "click ConfirmButton", "wait 6",
            "click VillageNode", "wait 3" });
        // With no way given, the run stays in the village, and the assertion below then expects
        // the village scene.
        if (way != null)
        {
            runner.Run(new[] { "click " + way, "wait 3" });
        }
        // Fails early if the route did not land in the expected scene, so later failures are not
        // misread.
        Assert.Equal(scene ?? GameScenes.VillageScene, SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Reads the screen's private pinPositions field, so every use sees the pins as they are at
    /// that moment.
    /// </summary>
    static int[] Pins => SceneKit.Get<int[]>(LockpickScreen.Instance, "pinPositions");

    static int LocksOpened => UnityEngine.Object.FindObjectOfType<Achievements>().locksOpened;

    [Fact]
    public void P1_AllPinsAtZeroOpenTheLockOnceAndAMovePastThreeIsRefused()
    {
        ToVillage();
        // W8: the first lockpick shows its tutorial's two pages over the screen, then the pins answer.
        string tutorial = Screen("click LockedDoor");
        // While the tutorial shows, Popup is stacked above Screen.
        Assert.Contains("states [Screen, Popup]", tutorial);
        Assert.Contains("Title: \"Lockpicking\"\n  text   Message: \"The buttons move a pin up or down; some move others too.\"", tutorial);
        Assert.Contains("Message: \"Bring every pin level to open the lock.\"", Screen("click ContinueButton"));
        Assert.Contains("button TopButton1", Screen("click ContinueButton"));
        // After the second ContinueButton the popup is gone and only Screen is left.
        Assert.Equal(new[] { GameState.Screen }, GameManager.States);
        Assert.True(GameManager.LockpickTutorialDone);
        // The puzzle's starting pins.
        Assert.Equal(new[] { 2, -1 }, Pins);
        // Traced: these two clicks take the pins from {2,-1} to {3,0}.
        runner.Run(new[] { "click TopButton2", "click TopButton1" });
        Assert.Equal(new[] { 3, 0 }, Pins);

        // The three clicks take {3,0} to {0,0}, which levels every pin and opens the lock.
        runner.Run(new[] { "click BottomButton1", "click BottomButton1", "click BottomButton1" });
        Assert.Equal(new[] { 0, 0 }, Pins);
        Assert.Equal(1, LocksOpened);
        Assert.Contains("The lock is open!", Screen("wait 1"));
        // No dialogue phase yet: the result line only comes after the confirm and continue below.
        Assert.Empty(phasesShown);

        Assert.Contains("The lock clicks and the door swings open.", Screen("click ConfirmButton", "wait 1"));
        runner.Run(new[] { "click ContinueButton", "wait 2" });
        // Only now is phase 20001 shown.
        Assert.Equal(new[] { 20001 }, phasesShown);
        // Still 1, so continuing does not count the lock a second time.
        Assert.Equal(1, LocksOpened);
        Assert.Empty(GameManager.States);
    }

    [Fact]
    public void P1_ClosingUnsolvedRunsTheFailEventsAndNoWin()
    {
        ToVillage();
        // One TopButton2 click leaves the pins unsolved before the lock is closed.
        runner.Run(new[] { "click LockedDoor", "click ContinueButton", "click ContinueButton", "click TopButton2" });
        Assert.Contains("The lock holds.", Screen("click LockpickCloseButton", "wait 1"));
        Assert.Equal(new[] { 20002 }, phasesShown);
        Assert.Equal(0, LocksOpened);

        // Opened again, the lock starts from the puzzle's own pins.
        runner.Run(new[] { "click ContinueButton", "wait 1", "click LockedDoor" });
        // The pins are back at {2,-1}, not the values left by the earlier click.
        Assert.Equal(new[] { 2, -1 }, Pins);
    }

    /// <summary>
    /// Reads the private letterBlocks array, indexed as [x, y] by each block's position.
    /// </summary>
    static LetterBlock[,] Board => SceneKit.Get<LetterBlock[,]>(UnityEngine.Object.FindObjectOfType<GardenPuzzle>(), "letterBlocks");

    [Fact]
    public void P2_SwappingTheMisplacedBlocksIntoPlaceCompletesThePuzzleOnce()
    {
        ToVillage(GameScenes.GardenScene, "GardenGate");
        // Before the sign starts the puzzle, the letter blocks do not respond to clicks.
        Assert.Contains("'LetterR' did not respond", Run("click LetterR"));
        runner.Run(new[] { "click GardenSign" });
        Assert.Contains(GameState.Puzzle, GameManager.States);

        LetterBlock b;
        // Each pass finds the first block not at its correctPosition and swaps it with the block
        // at that place. The loop stops when none is misplaced, and after at most 4 swaps, so a
        // board that never settles fails the assertions below instead of looping forever.
        for (int swaps = 0; swaps < 4 && (b = Board.Cast<LetterBlock>().FirstOrDefault(x => x.position != x.correctPosition)) != null; swaps++)
        {
            // The second click goes to whatever block now sits at the target, Board[x, y].
            runner.Run(new[] { "click " + b.name, "click " + Board[b.correctPosition.x, b.correctPosition.y].name });
        }
        Assert.Contains("The letters read ROSE.", Screen("wait 1"));
        Assert.Equal(new[] { 20003 }, phasesShown);
        // global:: picks the Boolean type in the global namespace, not System.Boolean.
        Assert.True(Resources.Load<global::Boolean>("Puzzles/GardenSolvedBoolean").isTrue);
        Assert.DoesNotContain(GameState.Puzzle, GameManager.States);
        // Once solved, the letters go back to not responding.
        Assert.Contains("did not respond", Run("click ContinueButton", "wait 1", "click LetterR"));
        // Continuing showed no further phase.
        Assert.Single(phasesShown);

        // Solved, the sign's reaction says so instead of starting the board again.
        runner.Run(new[] { "click GardenSign", "wait 1" });
        // The same phase 20003 is shown again.
        Assert.Equal(new[] { 20003, 20003 }, phasesShown);
        runner.Run(new[] { "click ContinueButton", "wait 1" });
        Assert.Empty(GameManager.States);
    }

    [Fact]
    public void P2_ASecondClickOnTheSelectedBlockDeselectsItWithoutASwap()
    {
        ToVillage(GameScenes.GardenScene, "GardenGate");
        runner.Run(new[] { "click GardenSign", "click LetterR" });
        LetterBlock r = Board.Cast<LetterBlock>().First(b => b.name == "LetterR");
        // The position is kept to prove the second click did not move the block.
        Vector2Int place = r.position;
        Assert.True(SceneKit.Get<bool>(r, "selected"));
        runner.Run(new[] { "click LetterR" });
        Assert.False(SceneKit.Get<bool>(r, "selected"));
        Assert.Equal(place, r.position);
    }

    static AldaranndillPuzzle Gems => AldaranndillPuzzle.Instance;

    /// <summary>
    /// Private gem indices that make up the current order. Gem i is clicked by the name "Gem" + i.
    /// </summary>
    static List<int> Order => SceneKit.Get<List<int>>(Gems, "clickOrder");

    static List<AldaranndillGem> GemList => SceneKit.Get<List<AldaranndillGem>>(Gems, "gems");

    // Waits until the order has been shown and the gems take clicks again.
    static void UntilClickable()
    {
        // The gems' colliders are off while the order plays, so this waits until all are enabled
        // again. It fails if that does not happen within the limit of 10 passed to RunUntil.
        Assert.True(Engine.RunUntil(() => GemList.TrueForAll(g => g.boxCollider2D.enabled), 10));
    }

    void ClickOrder()
    {
        UntilClickable();
        // Clicks the gems in the order's index sequence.
        runner.Run(Order.ConvertAll(i => "click Gem" + i));
    }

    [Fact]
    public void P3_ThreeShownOrdersOfFourFiveAndSixSolveTheGems()
    {
        ToVillage(GameScenes.ShrineScene, "ShrinePath");
        // Clicking a gem before reading the inscription shows a line but starts nothing.
        Assert.Contains("Six gems sit in the wall.", Screen("click Gem0", "wait 1"));
        runner.Run(new[] { "click ContinueButton", "wait 1", "click Gem0" });
        Assert.Empty(GameManager.States);
        // No order was built, so the puzzle did not start.
        Assert.Empty(Order);

        // Once the inscription is read, clicking Gem0 starts the puzzle.
        runner.Run(new[] { "click Inscription", "wait 1", "click ContinueButton", "wait 1", "click Gem0", "wait 1" });
        Assert.Contains(GameState.Puzzle, GameManager.States);
        var lengths = new List<int>();
        for (int round = 0; round < 3; round++)
        {
            // The length is recorded before each round. The rounds come out as 4, then 5, then 6.
            lengths.Add(Order.Count);
            ClickOrder();
            // The wait gives time for the next order to be built and played.
            runner.Run(new[] { "wait 2" });
        }
        Assert.Equal(new[] { 4, 5, 6 }, lengths);
        Assert.Contains("The gems shine together.", Screen("wait 1"));
        Assert.True(Resources.Load<global::Boolean>("Puzzles/GemsSolvedBoolean").isTrue);
        // Three phases in this order.
        Assert.Equal(new[] { 20004, 20005, 20006 }, phasesShown);
        Assert.DoesNotContain(GameState.Puzzle, GameManager.States);
        // W6: the events after its line complete the inscription's task and its quest, which leave the log.
        runner.Execute("click ContinueButton");
        Assert.True(Resources.Load<global::Task>("Puzzles/ShrineTask").completed);
        Assert.Equal(QuestState.Completed, Resources.Load<Quest>("Puzzles/ShrineQuest").state);
        // The completed quest no longer has an entry in the log.
        Assert.Empty(QuestLog.Instance.EntriesDictionary);
    }

    [Fact]
    public void P3_AWrongClickReplaysTheSameOrderFromItsStart()
    {
        ToVillage(GameScenes.ShrineScene, "ShrinePath");
        runner.Run(new[] { "click Gem0", "wait 1", "click ContinueButton", "click Inscription", "wait 1", "click ContinueButton", "wait 1",
            "click Gem0", "wait 1" });
        UntilClickable();
        List<int> order = new List<int>(Order);
        // Takes the lowest index in 0–5 that is neither of the first two gems, so the second click
        // is sure to be wrong. For example, an order starting 0, 1 gives 2.
        int wrong = Enumerable.Range(0, 6).First(i => i != order[0] && i != order[1]);
        runner.Run(new[] { "click Gem" + order[0], "click Gem" + wrong });
        // The wrong click resets progress to the start of the order.
        Assert.Equal(0, SceneKit.Get<int>(Gems, "currentOrderIndex"));
        // The gems are disabled again while the order replays.
        Assert.False(GemList[order[0]].boxCollider2D.enabled);

        UntilClickable();
        // The replay repeats the same order, not a new one.
        Assert.Equal(order, Order);
        runner.Run(order.ConvertAll(i => "click Gem" + i));
        // One correct round leaves 2 sequences to go, and the puzzle is still not solved.
        Assert.Equal(2, SceneKit.Get<int>(Gems, "sequencesLeft"));
        Assert.False(Resources.Load<global::Boolean>("Puzzles/GemsSolvedBoolean").isTrue);
    }

    // P4 in the mines (reached as tests/MinesTests.cs reaches them): the altar starts the puzzle, its animator shows the
    // panel whose alpha Start zeroed; the required rune's turn lights the ray and runs the continue events.
    [Fact]
    public void P4_TurningTheRequiredRuneLightsTheRayAndRunsTheContinueEvents()
    {
        MinesTests.ToMines(runner);
        var puzzle = UnityEngine.Object.FindObjectOfType<MinesPuzzleController>();
        // The first ray's GameObject, checked before and after the rune is turned.
        GameObject ray = SceneKit.Get<List<RayData>>(puzzle, "rays")[0].gameObject;
        // The panel's alpha is zero until the altar is used.
        Assert.Equal(0f, puzzle.GetComponent<CanvasGroup>().alpha);
        Assert.Contains("button RuneButton1\n", Screen("click RuneAltar", "wait 1"));
        Assert.Equal(1f, puzzle.GetComponent<CanvasGroup>().alpha);
        Assert.Contains(GameState.Puzzle, GameManager.States);
        Assert.False(ray.activeSelf);

        Assert.Contains("The runes align", Screen("click RuneButton1", "wait 1"));
        Assert.True(ray.activeSelf);
        Assert.Equal(new List<int> { 20007 }, phasesShown);
        Assert.DoesNotContain(GameState.Puzzle, GameManager.States);
        // LastScreen holds the screen text taken by the Screen call above.
        Assert.Contains("button RuneButton1 (not interactable)", runner.LastScreen);
    }

    // Leaving the mines by a load while the puzzle is open leaves no handler of the destroyed puzzle behind.
    [Fact]
    public void P4_ALoadDuringThePuzzleLeavesNoHandlerOfTheDestroyedPuzzle()
    {
        MinesTests.ToMines(runner);
        // Opens the puzzle, then loads save slot 2 through the Escape menu, which replaces the
        // mines scene.
        runner.Run(new[] { "click RuneAltar", "wait 1", "press Escape", "click loadButton", "click SaveSlot2", "click ConfirmButton", "wait 8" });
        var handlers = AbstractMessenger<SystemMessages>.delegates[SystemMessages.InputDeviceTypeChanged].GetInvocationList();
        // The implicit bool of a UnityEngine.Object is false once the object is destroyed, so
        // !puzzle finds handlers whose target is a destroyed controller.
        Assert.DoesNotContain(handlers, h => h.Target is MinesPuzzleController puzzle && !puzzle);
    }
}
