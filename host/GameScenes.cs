// The game's scenes as Unity's player loads them from the editor's scene files (host; no Unity counterpart):
// each builder places the scene's root objects with the game's components, and sets the project-typed
// references, scene names and data assets the editor set. Engine-typed fields are left to the blanks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using InControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.StandIn;
using static Host.SceneKit;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>
        /// These names are both the keys given to Engine.RegisterScene below and the values written
        /// into components' scene-name fields, such as nextSceneName, sceneName, creditsSceneName
        /// and introSceneName. A rename must therefore match on both sides.
        /// </summary>
        public const string FirstScene = "SCN_Logos";
        public const string MainMenuScene = "SCN_MainMenu";
        public const string TransitionScene = "SCN_Transition";
        public const string ReloadScene = "ReloadScene";
        public const string CreditsScene = "SCN_Credits";
        public const string OpeningMovieScene = "SCN_OpeningMovie";
        public const string IntroScene = "SCN_Intro";
        public const string WorldMapScene = "SCN_WorldMap";

        /// <summary>
        /// Managers loads each name as a PlayerUnit from "Units/" plus the name, keeping this order
        /// in PartyManager's units list. A name added here needs an asset at that path.
        /// CustomizationScreenBuilder builds four unit slots, the same count as these names.
        /// </summary>
        public static readonly string[] PartyUnits = { "Aurora", "Fren", "Brigandine", "Hellaron" };

        // The repository root: the first folder holding Game.sln above the program, the working folder or this source.
        public static string RepoRoot
        {
            // Each of the three starts is walked upward through its parents to the root before the
            // next start is tried, and the first folder holding Game.sln wins. For example, a
            // program in <repo>/bin/Debug checks Debug, then bin, then <repo>.
            get
            {
                foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory(), SourceFolder() })
                {
                    for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    {
                        if (File.Exists(Path.Combine(dir.FullName, "Game.sln")))
                        {
                            return dir.FullName;
                        }
                    }
                }
                // This is reached only when none of the three walks finds the file. The message
                // names only the program folder, although the working folder and the source folder
                // were searched too.
                throw new DirectoryNotFoundException("Game.sln not found above " + AppContext.BaseDirectory);
            }
        }

        /// <summary>
        /// CallerFilePath makes the compiler fill in the path of this source file, so the third
        /// search start is the folder this file was built from. That still works when the program
        /// and the working folder lie outside the repository.
        /// </summary>
        static string SourceFolder([CallerFilePath] string file = "")
        {
            return Path.GetDirectoryName(file);
        }

        /// <summary>
        /// Passing null leaves the persistent data path to the engine's own setting.
        /// </summary>
        public static void Register()
        {
            Register(null);
        }

        // Paths as the player sets them: dataPath = src/Assets (Resources load from its Resources folders);
        // persistentDataPath = the given folder, else the engine's setting (UNITY_PERSISTENT_DATA_PATH or its default).
        public static void Register(string persistentDataPath)
        {
            // RepoRoot is evaluated here, so a missing Game.sln throws before any scene is
            // registered.
            Engine.SetPaths(Path.Combine(RepoRoot, "src", "Assets"), persistentDataPath);
            Engine.RegisterScene(FirstScene, Logos);
            Engine.RegisterScene(MainMenuScene, MainMenuBuilder);
            // The transition scene builds no objects: its builder is an empty lambda.
            Engine.RegisterScene(TransitionScene, () => { });
            // The reload scene holds one Reload component whose sceneName leads back to the main
            // menu. PauseMenu and Credits name this scene as their target.
            Engine.RegisterScene(ReloadScene, () => Add<Reload>(Go("Reload"), "sceneName", MainMenuScene));
            Engine.RegisterScene(CreditsScene, CreditsBuilder);
            Engine.RegisterScene(OpeningMovieScene, OpeningMovieBuilder);
            Engine.RegisterScene(IntroScene, IntroBuilder);
            Engine.RegisterScene(WorldMapScene, WorldMapBuilder);
            Engine.RegisterScene(VillageScene, VillageBuilder);
            Engine.RegisterScene(GardenScene, GardenBuilder);
            Engine.RegisterScene(ShrineScene, ShrineBuilder);
            Engine.RegisterScene(ForestScene, ForestBuilder);
            Engine.RegisterScene(WarmachineScene, WarmachineBuilder);
            Engine.RegisterScene(MinesScene, MinesBuilder);
            Engine.RegisterScene(MinesBattleScene, MinesBattleBuilder);
            RegisterEnding();
        }

        // A full-screen raycast target, as the editor's popups and screens have behind their panels.
        static void Backdrop(GameObject go)
        {
            // The cast needs an object made by Ui, which carries a RectTransform; a plain
            // transform would throw. Anchors at 0 and 1 with a zero sizeDelta stretch the rect
            // over its parent, and the Image added last is the graphic that catches the raycasts.
            var rect = (RectTransform)go.transform;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
            go.AddComponent<Image>();
        }

        /// <summary>
        /// Without a parent, the canvas is a root object made by Go; with one, it is a UI child
        /// made by Ui. In both cases only a Canvas is added, and the transform is returned so
        /// callers can hang UI under it.
        /// </summary>
        static Transform NewCanvas(string name, Transform parent = null)
        {
            GameObject go = parent == null ? Go(name) : Ui(name, parent);
            go.AddComponent<Canvas>();
            return go.transform;
        }

        static void Logos()
        {
            Transform canvas = NewCanvas("Canvas");
            GameObject logos = Ui("Logos", canvas);
            // This builds three images, Logo1 to Logo3, under the Logos object whose transform
            // LogosScene receives as logosTransform.
            for (int i = 1; i <= 3; i++)
            {
                Ui("Logo" + i, logos.transform).AddComponent<Image>();
            }
            // The saving warning after the logos (its text localized: the scene's own LocalizationManager), and the loading
            // bar's canvas while the menu loads.
            Add<LocalizationManager>(Go("LocalizationManager"));
            Transform warning = NewCanvas("SavingWarningCanvas");
            Label("SavingWarning", warning, "UI/SAVINGWARNING");
            Transform loading = NewCanvas("LoadingCanvas");
            // Each CanvasGroup is created inline as an argument, so every canvas gets its group
            // exactly when LogosScene is filled in. The loading image is built under the loading
            // canvas.
            Add<LogosScene>(Go("LogosScene"), "canvas", canvas.gameObject.AddComponent<CanvasGroup>(),
                "logosTransform", logos.transform, "nextSceneName", MainMenuScene, "savingWarningCanvas", warning.gameObject.AddComponent<CanvasGroup>(),
                "loadingCanvas", loading.gameObject.AddComponent<CanvasGroup>(), "loadingImage", Ui("LoadingImage", loading).AddComponent<Image>());
        }

        static void MainMenuBuilder()
        {
            Add<pan.PlatformManager>(Go("PlatformManager"));
            // Managers builds the persistent root and returns its SaveManager, which the menu
            // needs for its saveManager field.
            SaveManager saveManager = Managers();

            GameObject go = Ui("MainMenu", NewCanvas("MenuCanvas"));
            CanvasGroup group = go.AddComponent<CanvasGroup>();
            Animator animator = go.AddComponent<Animator>();
            Transform main = Ui("MainButtons", go.transform).transform;
            Button start = MakeButton("StartGameButton", main), load = MakeButton("LoadGameButton", main), options = MakeButton("OptionsButton", main),
                credits = MakeButton("CreditsButton", main), quit = MakeButton("QuitGameButton", main);
            Transform modes = Ui("StartGameButtons", go.transform).transform;
            Button hard = MakeButton("HardModeButton", modes), normal = MakeButton("NormalModeButton", modes),
                story = MakeButton("StoryModeButton", modes), back = MakeButton("BackButton", modes);
            Transform links = Ui("LinkGroup", go.transform).transform;
            Button discord = MakeButton("DiscordButton", links), wishlist = MakeButton("WishlistButton", links);
            // selectables lists only the five main buttons, in build order, and firstSelected is
            // the start button. The difficulty buttons and back button are reached only through
            // their named fields.
            MainMenu menu = Add<MainMenu>(go, "disableOnStart", false, "firstSelected", start.gameObject, "m_CanBeClosed", false, "selectables", new[] { start, load, options, credits, quit },
                "startGameButton", start, "loadGameButton", load, "optionsButton", options, "creditsButton", credits, "quitGameButton", quit,
                "hardModeButton", hard, "normalModeButton", normal, "storyModeButton", story, "backButton", back,
                "canvasGroup", group, "mainButtons", main.gameObject, "startGameButtons", modes.gameObject, "linkGroup", links.gameObject,
                "animator", animator, "creditsSceneName", CreditsScene, "saveManager", saveManager);
            MenuLabels(start, load, options, credits, quit);
            // The two link buttons are not MainMenu fields, so their clicks are wired here
            // straight to the menu's handler methods.
            discord.onClick.AddListener(menu.DiscordButton);
            wishlist.onClick.AddListener(menu.WishlistButton);
            // LoginScreen sits on the same object as MainMenu.
            Add<LoginScreen>(go);
        }

        // The persistent root the menu scene holds (kept by GameManager's DontDestroyOnLoad): managers and screens.
        static SaveManager Managers()
        {
            GameObject root = Go("GameManager");
            // introSceneName points at the opening movie scene, not at IntroScene.
            Add<GameManager>(root, "introSceneName", OpeningMovieScene);
            // The InControl input module and the game's InputManager share the EventSystem's
            // object. InputParts later finds that InputManager by type and puts the VirtualCursor
            // on this same object.
            GameObject events = Go("EventSystem", root.transform);
            events.AddComponent<EventSystem>();
            events.AddComponent<InControlInputModule>();
            events.AddComponent<global::InputManager>();
            Add<pan.StringMap>(Go("StringMap", root.transform));
            Add<LocalizationManager>(Go("LocalizationManager", root.transform));
            Add<AudioManager>(Go("AudioManager", root.transform));
            Add<ScreensManager>(Go("ScreensManager", root.transform));
            Add<ResourcesLibrary>(Go("ResourcesLibrary", root.transform));
            Add<Inventory>(Go("Inventory", root.transform));
            // The Prefabs holder parents the prefab objects that PlayParts, BattleParts,
            // HudScreens, ItemScreens and PartyScreens build.
            Transform prefabs = Go("Prefabs", root.transform, false).transform;
            var units = new List<Unit>();
            for (int i = 0; i < PartyUnits.Length; i++)
            {
                // The list is typed as Unit but filled with PlayerUnit assets, one per party name.
                units.Add(Load<PlayerUnit>("Units/" + PartyUnits[i]));
            }
            Add<PartyManager>(Go("PartyManager", root.transform), "units", units);
            Add<ChaosManager>(Go("ChaosManager", root.transform));
            Add<Achievements>(Go("Achievements", root.transform));

            // The persistent canvas draws above the scenes' own canvases.
            Transform canvas = NewCanvas("Canvas", root.transform);
            // Canvases made by NewCanvas keep the default sortingOrder of 0, so 1 puts this canvas
            // over them.
            canvas.GetComponent<Canvas>().sortingOrder = 1;
            // PlayParts adds the HUD as the canvas's first child. UI siblings draw in order, so
            // every screen added after it draws above it.
            PlayParts(root.transform, canvas, prefabs);
            BattleParts(root.transform, canvas, prefabs);
            EndingParts(root.transform);
            GameObject optionsScreen = Ui("OptionsMenu", canvas);
            Backdrop(optionsScreen);
            OptionsMenu options = Add<OptionsMenu>(optionsScreen);
            Parts(options, typeof(TextLocalizer), typeof(UISelectEventListener), typeof(TipElement));
            // The rows the pad walks through, top to bottom as their labels: each row's object is a selectable with its listener.
            var rows = new List<Selectable>();
            // Each named field must already hold a listener when this loop runs, because its
            // gameObject is read at once. That requires the Parts call above to come first. Each
            // listener's object gets a new Selectable, kept in the order given here.
            foreach (string row in new[] { "soundSelectEventListener", "musicSelectEventListener", "sfxSelectEventListener", "resolutionSelectEventListener",
                "fullScreenModeSelectEventListener", "mirrorGridUpToggleEventListener", "constrainCursorEventListener", "vSyncEventListener",
                "gameModeEventListener", "gridStyleEventListener", "tileFillEventListener", "languageSelectEventListener" })
            {
                rows.Add(Get<UISelectEventListener>(options, row).gameObject.AddComponent<Selectable>());
            }
            Set(options, "selectables", rows);
            // The resolution row's arrows are its - and + buttons.
            Set(options, "leftResolutionButton", Get<Button>(options, "decreaseResolutionButton"));
            Set(options, "rightResolutionButton", Get<Button>(options, "increaseResolutionButton"));
            // The Slider default range is 0 to 1, so raising maxValue to 100 makes the three
            // volumes run from 0 to 100.
            foreach (string slider in new[] { "soundVolumeSlider", "musicVolumeSlider", "sfxVolumeSlider" })
            {
                Get<Slider>(options, slider).maxValue = 100f;
            }
            OptionsLabels(options);
            HudScreens(canvas, prefabs);
            PuzzleScreens(canvas);
            ItemScreens(canvas, prefabs);
            Tutorials(canvas);
            PartyScreens(canvas, prefabs);
            GameObject pause = Ui("PauseMenu", canvas);
            Backdrop(pause);
            // Pausing leads to ReloadScene, the same scene the credits end on.
            Add<PauseMenu>(pause, "sceneName", ReloadScene);
            // The options open over the pause menu.
            optionsScreen.transform.SetAsLastSibling();
            SaveManager saveManager = SaveScreen(canvas);
            GameObject popup = Ui("MessagePopup", canvas);
            Backdrop(popup);
            Button confirm = MakeButton("ConfirmButton", popup.transform), cancel = MakeButton("CancelButton", popup.transform);
            // The popup's message, confirm label and cancel label are text objects made inside the
            // popup and its two buttons.
            Add<MessagePopup>(popup, "messageLabel", MakeText("Message", popup.transform), "confirmButton", confirm, "cancelButton", cancel,
                "confirmLabel", MakeText("ConfirmLabel", confirm.transform), "cancelLabel", MakeText("CancelLabel", cancel.transform));
            GameObject fader = Ui("ScreenFader", canvas);
            // The fader's Image and CanvasGroup sit on its own object.
            Add<ScreenFader>(fader, "image", fader.AddComponent<Image>(), "canvasGroup", fader.AddComponent<CanvasGroup>());
            // SceneController reads the fader off the object built just above, so the fader must
            // exist first.
            Add<SceneController>(Go("SceneController", root.transform), "screenFader", fader.GetComponent<ScreenFader>());
            TesterParts(root.transform);
            // Last, so that it outlives the others' OnDestroy when the root goes (ReloadScene), as they read it there.
            Add<GlobalActionsListener>(Go("GlobalActionsListener", root.transform));
            return saveManager;
        }

        // The play pieces the start already reads: OptionsMenu reads PlayerController.Instance, PartyManager.Start
        // prepares its units through BattleScreen's snapshots and FacingArrowsManager, a save reads QuestLog.
        // The HUD panels are kept off-screen by the game's animators outside play: here a hidden group holds them.
        static void PlayParts(Transform root, Transform canvas, Transform prefabs)
        {
            GameObject hud = Ui("HUD", canvas);
            CanvasGroup hidden = hud.AddComponent<CanvasGroup>();
            hidden.alpha = 0f;
            hidden.interactable = hidden.blocksRaycasts = false;
            GameObject camera = Go("CameraController", root);
            GameObject lens = Go("GameCamera", camera.transform);
            Camera gameCamera = lens.AddComponent<Camera>();
            gameCamera.orthographic = true;
            // There are two raycasters on the one camera. 3D colliders are filtered by
            // Layers.TileMask and 2D colliders by Layers.DefaultMask, so pointer events can reach
            // both kinds.
            lens.AddComponent<PhysicsRaycaster>().eventMask = Layers.TileMask;
            lens.AddComponent<Physics2DRaycaster>().eventMask = Layers.DefaultMask;
            // CameraActionsListener is created inline on the controller's object, and the
            // raycasters are read back from the lens built above.
            Add<CameraController>(camera, "cameraActions", camera.AddComponent<CameraActionsListener>(), "camera", gameCamera,
                "physicsRaycaster", lens.GetComponent<PhysicsRaycaster>(), "physics2DRaycaster", lens.GetComponent<Physics2DRaycaster>());
            GameObject player = Go("PlayerController", root);
            // One listener instance is shared by BattleScreen and LookDirectionArrows, so both
            // react to the same input source.
            BattleActionsListener battleActions = player.AddComponent<BattleActionsListener>();
            Add<PlayerController>(player);
            GameObject battle = Ui("BattleScreen", hud.transform);
            Parts(Add<BattleTooltip>(Ui("BattleTooltip", battle.transform)), typeof(TextLocalizer), typeof(UISelectEventListener));
            // The snapshot prefab is a UnitSnapshot on an object under the Prefabs holder, not
            // under the HUD.
            Add<BattleSnapshots>(Ui("BattleSnapshots", battle.transform), "snapshotPrefab", Add<UnitSnapshot>(Prefab("UnitSnapshot", prefabs)));
            BattleScreen battleScreen = Add<BattleScreen>(battle, "battleActions", battleActions);
            // The arrows are a child of the player object and need battleScreen, so they are built
            // after BattleScreen. They are then set into PlayerController's field after that
            // component exists.
            Set(player.GetComponent<PlayerController>(), "lookDirectionArrows", Add<LookDirectionArrows>(Go("LookDirectionArrows", player.transform),
                "battleActions", battleActions, "battleScreen", battleScreen));
            Add<FacingArrowsManager>(Go("FacingArrowsManager", root), "arrowPrefab", Add<FacingArrow>(Prefab("FacingArrow", prefabs)));
        }

        static SaveManager SaveScreen(Transform canvas)
        {
            GameObject go = Ui("SaveManager", canvas);
            Backdrop(go);
            TextLocalizer title = MakeLocalized("Title", go.transform);
            var slots = new List<SaveSlot>();
            // The three slots are built in order, each an Image with a SaveSlot and its four text
            // parts. The list becomes SaveManager's selectables in that order.
            for (int i = 1; i <= 3; i++)
            {
                GameObject slot = Ui("SaveSlot" + i, go.transform);
                slot.AddComponent<Image>();
                slots.Add(Add<SaveSlot>(slot, "dateText", MakeText("Date", slot.transform), "playtimeText", MakeText("PlayTime", slot.transform),
                    "locationLocalizer", MakeLocalized("Location", slot.transform), "modeLocalizer", MakeLocalized("Mode", slot.transform)));
            }
            SaveManager saveManager = Add<SaveManager>(go, "titleLocalizer", title, "selectables", slots);
            // The back button is not a SaveManager field. Its click is a lambda that calls Close
            // on the manager captured here, so it must be added after the manager exists.
            MakeButton("BackButton", go.transform).onClick.AddListener(() => saveManager.Close());
            return saveManager;
        }

        // The credits as the scene holds them (GenerateEntries has no caller): a title and a name, the final image below
        // the screen's bottom edge; the container scrolls up until that image reaches it, then the thanks fade in and out.
        static void CreditsBuilder()
        {
            GameObject go = Ui("Credits", NewCanvas("Canvas"));
            SkipBehaviour skip = Add<SkipBehaviour>(Ui("SkipButton", go.transform));
            Transform container = Ui("CreditsContainer", go.transform).transform;
            MakeText("Title", container, "Music");
            MakeText("Name", container, "Kieran Volkov");
            Image final = Ui("FinalImage", container).AddComponent<Image>();
            // The y offset is half the screen height plus 40 below the container's origin. For
            // example, a 1080-pixel-high screen gives -540 - 40 = -580.
            final.transform.localPosition = new Vector3(0f, -UnityEngine.Screen.height / 2f - 40f, 0f);
            // The container moves at verticalSpeed 20, and the scene leads on to ReloadScene. The
            // thank-you text is the TextMeshProUGUI on the localized object built inline.
            Credits credits = Add<Credits>(go, "verticalSpeed", 20f, "skipBehaviour", skip, "sceneName", ReloadScene, "creditsContainer", container, "finalImage", final,
                "thankYouForPlaying", MakeLocalized("ThankYou", go.transform, "CREDITS/THANKYOU").GetComponent<TMPro.TextMeshProUGUI>());
            // The skip button's OnSkip event calls Credits.Continue.
            skip.OnSkip.AddListener(credits.Continue);
        }

        static void OpeningMovieBuilder()
        {
            GameObject go = Go("OpeningMovieScene");
            // SceneEvent and OpeningMovieScene share one object, and the scene receives the
            // SceneEvent made here.
            SceneEvent sceneEvent = Add<SceneEvent>(go, "eventCollection", Load<EventCollection>("Scenes/OpeningMovieEvents"));
            // global:: picks the game's OpeningMovieScene type rather than this class's constant
            // of the same name.
            Add<global::OpeningMovieScene>(go, "sceneEvent", sceneEvent);
        }

        static void IntroBuilder()
        {
            GameObject go = Go("IntroScene");
            Add<SceneEvent>(go, "eventCollection", Load<EventCollection>("Scenes/IntroEvents"));
            // global:: likewise picks the game's IntroScene type over this class's constant. After
            // the intro the game goes to the world map, and the item and Boolean assets are loaded
            // by their Resources paths.
            Add<global::IntroScene>(go, "sceneName", WorldMapScene, "potionItem", Load<Item>("Items/Item_Potion"),
                "etherItem", Load<Item>("Items/Item_Ether"), "scrollInvisItem", Load<Item>("Items/Item_ScrollOfInvisibility"),
                "studiedForTheTripBool", Load<global::Boolean>("Booleans/StudiedForTheTrip"));
        }
    }
}
