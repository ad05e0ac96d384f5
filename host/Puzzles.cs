// The puzzles as the editor's scenes hold them (host; no Unity counterpart): the LockpickScreen on the managers
// root, a locked door and the ways to the garden and the shrine in the village, SCN_Garden with the letter
// puzzle and SCN_Shrine with the Aldaranndill gem puzzle. Their data is under Resources/Puzzles.
using System.Collections.Generic;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    public static partial class GameScenes
    {
        public const string GardenScene = "SCN_Garden";
        public const string ShrineScene = "SCN_Shrine";

        // Built inactive and switched on last, so that the screen's Awake finds its pins and buttons set.
        static void PuzzleScreens(Transform canvas)
        {
            GameObject go = Ui("LockpickScreen", canvas, false);
            Backdrop(go);
            go.AddComponent<Animator>().runtimeAnimatorController = Load<RuntimeAnimatorController>("Puzzles/LockpickScreenAnimator");
            var pins = new Transform[2];
            var tops = new LockpickButton[2];
            var bottoms = new LockpickButton[2];
            for (int i = 0; i < pins.Length; i++)
            {
                pins[i] = Ui("Pin" + (i + 1), go.transform).transform;
                Ui("Top", pins[i]);
                Ui("Bottom", pins[i]);
                tops[i] = Widget<LockpickButton>("TopButton" + (i + 1), go.transform);
                bottoms[i] = Widget<LockpickButton>("BottomButton" + (i + 1), go.transform);
            }
            Add<LockpickScreen>(go, "animLength", 0.5f, "pinTransforms", pins, "topButtons", tops, "bottomButtons", bottoms,
                "closeButton", MakeButton("LockpickCloseButton", go.transform), "tutorialAsset", Load<LastPrincess.Tutorial.TutorialAsset>("Guides/LockpickTutorial"));
            go.SetActive(true);
        }

        static void PuzzlesInVillage(Transform village)
        {
            WorldInteractable("LockedDoor", village, new Vector3(-3f, -2f, 0f), "Puzzles/LockedDoor");
            WorldInteractable("GardenGate", village, new Vector3(0f, -2f, 0f), "Puzzles/ToGarden");
            WorldInteractable("ShrinePath", village, new Vector3(3f, -2f, 0f), "Puzzles/ToShrine");
        }

        static void WorldInteractable(string name, Transform parent, Vector3 position, string events, ReactionCollection reactions = null)
        {
            GameObject go = Go(name, parent);
            go.transform.position = position;
            go.AddComponent<BoxCollider2D>();
            Interactive(go.AddComponent<Interactable>(), events, reactions);
        }

        // The letter board (2 x 2, "ROSE" in place), started by the sign through its dispatcher asset; once solved, the
        // sign's reaction says so instead.
        static void GardenBuilder()
        {
            Add<CameraSettings>(Go("CameraSettings"), "cameraType", CameraSettings.CameraType.SideView);
            GameObject go = Go("GardenPuzzle", null, false);
            string[] letters = { "R", "O", "S", "E" };
            for (int i = 0; i < letters.Length; i++)
            {
                GameObject block = Go("Letter" + letters[i], go.transform);
                block.transform.localPosition = new Vector3(i / 2 * 1.5f - 0.75f, 0.75f - i % 2 * 1.5f, 0f);
                Add<LetterBlock>(block, "spriteRenderer", block.AddComponent<SpriteRenderer>(), "interactionCollider", block.AddComponent<BoxCollider2D>());
            }
            Add<SceneEvent>(go, "eventCollection", Load<EventCollection>("Puzzles/GardenSolved"));
            Add<GardenPuzzle>(go, "size", new Vector2Int(2, 2), "startPuzzleEvent", Load<EventDispatcherReference>("Puzzles/StartGardenPuzzle"));
            go.SetActive(true);
            WorldInteractable("GardenSign", null, new Vector3(0f, -3f, 0f), "Puzzles/GardenSign", Load<ReactionCollection>("Puzzles/GardenSignReactions"));
            WorldInteractable("ExitToVillage", null, new Vector3(3f, -3f, 0f), "Puzzles/ToVillage");
        }

        // Six gems, each with its glow and its particles; the SceneAnimation that the puzzle's start event plays;
        // the inscription that sets the puzzle's task active.
        static void ShrineBuilder()
        {
            Add<CameraSettings>(Go("CameraSettings"), "cameraType", CameraSettings.CameraType.SideView);
            GameObject go = Go("AldaranndillPuzzle", null, false);
            var gems = new List<AldaranndillGem>();
            for (int i = 0; i < 6; i++)
            {
                GameObject gem = Go("Gem" + i, go.transform);
                gem.transform.localPosition = new Vector3(i * 1.5f - 3.75f, 1f, 0f);
                SpriteRenderer glow = Go("Glow", gem.transform).AddComponent<SpriteRenderer>();
                Go("Particles", gem.transform).AddComponent<ParticleSystem>();
                gems.Add(Add<AldaranndillGem>(gem, "gemRenderer", gem.AddComponent<SpriteRenderer>(), "glowRenderer", glow, "boxCollider2D", gem.AddComponent<BoxCollider2D>()));
            }
            EventDispatcherReference start = Load<EventDispatcherReference>("Puzzles/StartShrinePuzzle");
            Add<AldaranndillPuzzle>(go, "skipButton", Go("SkipButton", go.transform, false), "gems", gems, "startPuzzleEvent", start,
                "interactDialogue", Load<Dialogue>("Puzzles/GemsDialogue"), "dialogue", Load<Dialogue>("Puzzles/GemsSolvedDialogue"),
                "solvePuzzleTask", Load<global::Task>("Puzzles/ShrineTask"), "solvedBoolean", Load<global::Boolean>("Puzzles/GemsSolvedBoolean"),
                "triedToSolveBoolean", Load<global::Boolean>("Puzzles/GemsTriedBoolean"));
            go.SetActive(true);
            Add<SceneAnimation>(Go("GemsAnimation"), "eventDispatcherReference", start);
            WorldInteractable("Inscription", null, new Vector3(0f, -3f, 0f), "Puzzles/Inscription");
            WorldInteractable("ExitToVillage", null, new Vector3(3f, -3f, 0f), "Puzzles/ToVillage");
        }

        // The mines' rune puzzle (P4), for SCN_Mines to place by one line: two runes and one required ray on a panel
        // whose animator restores the alpha that the puzzle's Start zeroes. The altar dispatches its start event;
        // the scene event on the panel answers with StartPuzzle (a Unity event) and the animator's Show.
        static void RunePuzzle(Transform mines)
        {
            GameObject go = Ui("RunePuzzle", NewCanvas("RuneCanvas", mines), false);
            go.AddComponent<CanvasGroup>();
            Animator animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = Load<RuntimeAnimatorController>("Puzzles/RunePuzzleAnimator");
            var runes = new List<Rune>();
            for (int i = 0; i < 2; i++)
            {
                var ways = new List<bool>(new bool[12]) { [0] = true };
                runes.Add(Add<Rune>(Ui("Rune" + (i + 1), go.transform), "ways", ways, "rotateButton", MakeButton("RuneButton" + (i + 1), go.transform)));
            }
            RayData ray = Add<RayData>(Ui("Ray1", go.transform), "required", true, "link0", new Vector2Int(0, 1), "link1", new Vector2Int(1, 0));
            MinesPuzzleController puzzle = Add<MinesPuzzleController>(go, "runes", runes, "rays", new[] { ray }, "redRays", new[] { ray },
                "continueSceneEvent", Add<SceneEvent>(Go("ContinueEvent", go.transform), "eventCollection", Load<EventCollection>("Puzzles/RunesSolved")));
            var start = ScriptableObject.CreateInstance<ExecuteUnityEvent>();
            start.unityEvent.AddListener(puzzle.StartPuzzle);
            var show = ScriptableObject.CreateInstance<SetAnimatorTrigger>();
            show.anim = animator;
            show.triggerName = "Show";
            var events = ScriptableObject.CreateInstance<EventCollection>();
            events.events = new GameEvent[] { start, show };
            Add<SceneEvent>(go, "eventCollection", events, "sceneEventReference", Load<EventDispatcherReference>("Puzzles/StartRunePuzzle"));
            go.SetActive(true);
            WorldInteractable("RuneAltar", mines, new Vector3(0f, -3f, 0f), "Puzzles/RuneAltar");
        }
    }
}
