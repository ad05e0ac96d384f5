// The story's set pieces and the way out of the game, as the editor's scenes hold them (host, no Unity
// counterpart). On the managers root the CinematicManager. In SCN_Village: a forest trail that opens the two-act
// cinematic at the forest's edge (Ending/ForestEdge, played in SCN_Forest, it ends in the extra objectives tutorial
// that starts the forest battle; once seen, Guides/ForestTrail leads straight to the battle's setup), the bell tower
// whose events play the SceneAnimation keyed by Ending/BellRings, a memory stone (PlayMemory) and the way into
// Aurora's dream: the ending path starts at the mines' exit, not built yet, so the village's "DreamGate" leads
// there for now (Brigandine and Fren join on the way, as the story between has them join). The scenes:
// SCN_MemoryPlayer; SCN_AuroraDream (a 14 x 10 grid that holds the battle tutorial's tiles, its camera bounds,
// AuroraDream with its warrior and archer shades; the battle, Ending/DreamBattle, loaded with the battle tutorial, has a
// fire tile that shades die in and no win, its defeat dispatches the dream's scripted end);
// SCN_Outro and SCN_ToBeContinued. The credits and ReloadScene stand in GameScenes.cs.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.StandIn;
using static Host.SceneKit;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>
        /// These are the scene names the builders below answer to. RegisterEnding binds each one to
        /// its builder.
        /// </summary>
        public const string MemoryScene = "SCN_MemoryPlayer";
        public const string DreamScene = "SCN_AuroraDream";
        public const string OutroScene = "SCN_Outro";
        public const string ToBeContinuedScene = "SCN_ToBeContinued";

        static void RegisterEnding()
        {
            Engine.RegisterScene(MemoryScene, MemoryBuilder);
            Engine.RegisterScene(DreamScene, DreamBuilder);
            Engine.RegisterScene(OutroScene, OutroBuilder);
            Engine.RegisterScene(ToBeContinuedScene, ToBeContinuedBuilder);
        }

        static void EndingParts(Transform root)
        {
            Add<CinematicManager>(Go("CinematicManager", root));
        }

        static void EndingInVillage(Transform village)
        {
            WorldInteractable("ForestTrail", village, new Vector3(-3f, 5f, 0f), "Ending/ToForestEdge");
            // Looked up by the name given just above. First throws if no child interactable is
            // named ForestTrail, and GetComponentsInChildren without true skips inactive ones.
            Set(village.GetComponentsInChildren<Interactable>().First(i => i.name == "ForestTrail"), "reactionCollection", Load<ReactionCollection>("Guides/ForestTrail"));
            WorldInteractable("BellTower", village, new Vector3(-1f, 5f, 0f), "Ending/RingBell");
            // Built inactive and switched on only after SceneAnimation has its animator, clip and
            // dispatcher, the same pattern as AuroraDream.
            GameObject bell = Go("BellAnimation", village, false);
            Add<SceneAnimation>(bell, "anim", bell.AddComponent<Animator>(), "clip", Load<AnimationClip>("Ending/BellClip"),
                "eventDispatcherReference", Load<EventDispatcherReference>("Ending/BellRings"));
            bell.SetActive(true);
            WorldInteractable("MemoryStone", village, new Vector3(1f, 5f, 0f), "Ending/RecallMemory");
            WorldInteractable("DreamGate", village, new Vector3(3f, 5f, 0f), "Ending/ToDream");
        }

        // The memory's lines appear one by one in the middle of a dark screen.
        static void MemoryBuilder()
        {
            // Stays inactive until MemoryPlayer has its text field.
            GameObject go = Ui("MemoryPlayer", NewCanvas("Canvas"), false);
            Add<MemoryPlayer>(go, "text", MakeText("MemoryText", go.transform));
            go.SetActive(true);
        }

        // AuroraDream is built inactive and switched on last, so that its Awake finds its dispatcher. Its Start readies
        // the party through the battle tutorial on the managers root (Tutorials.cs), which the battle's load starts.
        static void DreamBuilder()
        {
            GameObject view = Go("CameraSettings");
            // x 6.5 and z 4.5 are (14 - 1) / 2 and (10 - 1) / 2 for the grid built below. The
            // camera tilts down 30 degrees and turns 45 for the isometric view.
            view.transform.SetPositionAndRotation(new Vector3(6.5f, 0f, 4.5f), Quaternion.Euler(30f, 45f, 0f));
            // The bounds run from -20 to 20 on x and from -12 to 12 on y, a 40 x 24 rect centred
            // on the origin.
            Add<CameraSettings>(view, "cameraType", CameraSettings.CameraType.Isometric, "boundsRect", new Rect { x = -20f, y = -12f, width = 40f, height = 24f });
            BattleGrid(14, 10);
            GameObject go = Go("AuroraDream", null, false);
            // The continue event is a SceneEvent on the same object, added first so that
            // AuroraDream can hold it.
            Add<AuroraDream>(go, "continueEvent", Add<SceneEvent>(go, "eventCollection", Load<EventCollection>("Ending/DreamContinue")),
                "eventDispatcherReference", Load<EventDispatcherReference>("Ending/DreamDefeated"),
                "warriorUnit", Load<Unit>("Ending/DreamWarrior"), "archerUnit", Load<Unit>("Ending/DreamArcher"));
            go.SetActive(true);
        }

        // The ship sails for the outro animator's one state, then the scene event leads on; the party's decisions
        // (Ending/* booleans) pick the lines shown.
        static void OutroBuilder()
        {
            GameObject go = Ui("Outro", NewCanvas("Canvas"));
            Add<SceneEvent>(go, "eventCollection", Load<EventCollection>("Ending/OutroEvents"));
            Animator anim = go.AddComponent<Animator>();
            anim.runtimeAnimatorController = Load<RuntimeAnimatorController>("Ending/OutroAnimator");
            Add<OutroScene>(go, "anim", anim, "savedFairy", Load<global::Boolean>("Ending/SavedFairy"), "savedElves", Load<global::Boolean>("Ending/SavedElves"),
                "banishedFren", Load<global::Boolean>("Ending/BanishedFren"), "absorbedNythrondaar", Load<global::Boolean>("Ending/AbsorbedNythrondaar"),
                "auroraOrderText0", Localized("AuroraOrder", go.transform, "OUTRO/AURORAORDER"), "auroraChaosText0", Localized("AuroraChaos", go.transform, "OUTRO/AURORACHAOS"));
        }

        /// <summary>
        /// Returns the TextMeshProUGUI of a label that MakeLocalized builds with the given key.
        /// </summary>
        static TextMeshProUGUI Localized(string name, Transform parent, string key)
        {
            return MakeLocalized(name, parent, key).GetComponent<TextMeshProUGUI>();
        }

        static void ToBeContinuedBuilder()
        {
            Transform canvas = NewCanvas("Canvas");
            // Stays inactive until the screen and its button listeners are in place, and is
            // switched on last.
            GameObject go = Ui("ToBeContinued", canvas, false);
            Transform buttons = Ui("Buttons", go.transform).transform;
            Button continueButton = MakeButton("ContinueButton", buttons), discord = MakeButton("DiscordButton", buttons), wishlist = MakeButton("WishlistButton", buttons);
            MakeLocalized("Label", continueButton.transform, "UI/CONTINUE");
            // Continue leads to CreditsScene. The three buttons share one CanvasGroup, the one the
            // screen holds.
            ToBeContinuedScene screen = Add<ToBeContinuedScene>(go, "sceneName", CreditsScene, "disableOnStart", false, "m_CanBeClosed", false,
                "firstSelected", continueButton.gameObject, "textGraphic", Localized("Text", go.transform, "ENDING/TOBECONTINUED"),
                "canvasGroup", buttons.gameObject.AddComponent<CanvasGroup>());
            // The handlers are the screen's own methods, so the screen must be added before they
            // are hooked.
            continueButton.onClick.AddListener(screen.ContinueButton);
            discord.onClick.AddListener(screen.DiscordButton);
            wishlist.onClick.AddListener(screen.WishlistButton);
            go.SetActive(true);
        }
    }
}
