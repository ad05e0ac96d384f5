// SCN_Forest as the editor's scene file holds it, and the battle pieces the managers root holds for every battle
// (host; no Unity counterpart). The map calls BattleSetup before the battle scene loads, and PlayerController,
// CameraController and BattleScreen outlive scenes, so BattleManager with its judge and setup, AIController and the
// grid highlighter sit on the managers root beside them. BattleIntro holds BattleScreen and has its own animator
// (Animators/BattleIntro): its setup and battle-start animations bring the battle HUD in, and back on after
// BattleScreen hid itself on a load (through its own animator, Animators/BattleScreen). The scene holds the grid.
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static partial class GameScenes
    {
        public const string ForestScene = "SCN_Forest";

        // The forest: a 9 x 6 grid.
        static void ForestBuilder()
        {
            GameObject view = Go("CameraSettings");
            view.transform.SetPositionAndRotation(new Vector3(4f, 0f, 2.5f), Quaternion.Euler(30f, 45f, 0f));
            Add<CameraSettings>(view, "cameraType", CameraSettings.CameraType.Isometric, "boundsRect", new Rect { x = -20f, y = -12f, width = 40f, height = 24f });
            BattleGrid(9, 6);
            BattleEndBoard();
            Music(null, "Audio/Music_Battle");
            Add<LocationSetter>(Go("LocationSetter"), "location", Load<Location>("Locations/Forest"));
        }

        // A battle board: a width x height grid of tiles one world unit apart (coordinates x, y at local x, 0, y).
        static void BattleGrid(int width, int height)
        {
            GameObject grid = Go("Grid");
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    GameObject tile = Go("Tile " + x + "," + y, grid.transform);
                    tile.transform.localPosition = new Vector3(x, 0f, y);
                    Add<Tile>(tile, "coordinates", new Vector2(x, y));
                }
            }
            Add<Grid>(grid, "size", new Vector2(width, height));
        }

        static void BattleParts(Transform root, Transform canvas, Transform prefabs)
        {
            GameObject manager = Go("BattleManager", root);
            Add<BattleJudge>(Go("BattleJudge", manager.transform));
            Add<BattleSetup>(Go("BattleSetup", manager.transform));
            Add<BattleManager>(manager, "showBombTutorial", Load<global::Boolean>("Booleans/ShowBombTutorial"));
            Add<AIController>(Go("AIController", root));
            Highlighter(root, prefabs);
            CameraController camera = root.GetComponentInChildren<CameraController>(true);
            Get<Camera>(camera, "camera").gameObject.AddComponent<CameraShake>();
            ResourcesLibrary library = root.GetComponentInChildren<ResourcesLibrary>(true);
            Set(library, "actionPointSprite", Load<Sprite>("Sprites/ActionPoint"));
            Set(library, "blankActionPointSprite", Load<Sprite>("Sprites/ActionPointSpent"));
            Set(library, "statusEffectIcons", System.Array.ConvertAll(new[] { "Unaware", "Bleed", "Focus", "GreaterFocus", "Guard", "GreaterGuard", "Burn", "Evasion",
                "Restrain" }, status => Load<Sprite>("Sprites/StatusIcon_" + status)));
            UnitSnapshot snapshot = Get<UnitSnapshot>(root.GetComponentInChildren<BattleSnapshots>(true), "snapshotPrefab");
            Set(snapshot, "actionPointGlows", Many<Image>("APGlow", snapshot.transform, 2));
            BattleScreen screen = root.GetComponentInChildren<BattleScreen>(true);
            GameObject intro = Ui("BattleIntro", canvas);
            screen.transform.SetParent(intro.transform, false);
            GameObject popUp = Prefab("DamagePopUp", prefabs);
            Add<AutoDestroy>(popUp, "lifeTime", 1f);
            Set(screen, "damagePopUp", Add<DamagePopUp>(popUp, "text", MakeText("Text", popUp.transform)));
            Ui("DamageFlash", canvas).AddComponent<Image>().gameObject.AddComponent<DamageFlash>();
            BattleHud(screen, intro, prefabs);
            BattleEndParts(root, canvas, screen, prefabs);
            ActionParts(root, canvas);
        }

        // The highlighter's pools as its editor Setup command made them, from its particle and marker prefabs.
        static void Highlighter(Transform root, Transform prefabs)
        {
            GameObject particles = Prefab("TileParticles", prefabs);
            particles.AddComponent<ParticleSystem>();
            GameObject path = Prefab("PathHighlight", prefabs);
            Go("Particles", path.transform).AddComponent<ParticleSystem>();
            GridHighlighter highlighter = Add<GridHighlighter>(Go("GridHighlighter", root), "particlesPrefab", particles, "pathHighlightPrefab", path);
            typeof(GridHighlighter).GetMethod("EditorSetup", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(highlighter, null);
        }

        // The intro's banners and start button beside the battle HUD; inside BattleScreen the unit panels, the action bar.
        static void BattleHud(BattleScreen screen, GameObject introObject, Transform prefabs)
        {
            GameObject go = screen.gameObject;
            CanvasGroup group = go.AddComponent<CanvasGroup>();
            group.alpha = 0f;
            group.interactable = group.blocksRaycasts = false;
            go.AddComponent<Animator>().runtimeAnimatorController = Load<RuntimeAnimatorController>("Animators/BattleScreen");
            introObject.AddComponent<Animator>().runtimeAnimatorController = Load<RuntimeAnimatorController>("Animators/BattleIntro");
            Transform banners = introObject.transform;
            Transform setup = Banner("SetupBanner", banners), start = Banner("StartBanner", banners), phase = Banner("PhaseBanner", banners);
            MakeLocalized("SetupText", setup, "UI/SETUPFORCES");
            Button startButton = MakeButton("StartBattleButton", banners);
            startButton.gameObject.AddComponent<CanvasGroup>();
            MakeLocalized("Label", startButton.transform, "UI/STARTBATTLE");
            BattleIntro intro = Add<BattleIntro>(introObject, "startBattleButton", startButton, "battleActions", Get<BattleActionsListener>(screen, "battleActions"),
                "phaseImages", Many<Image>("PhaseImage", phase, 4), "playerPhaseColors", new Color[3], "enemyPhaseColors", new Color[3],
                "phaseTextLocalizer", MakeLocalized("PhaseText", phase), "phaseTextBGLocalizer", MakeLocalized("PhaseShadow", phase),
                "startBattleLocalizers", new[] { MakeLocalized("StartText", start) });
            startButton.onClick.AddListener(intro.PlayBattleStartAnim);
            UnitPanels(go.transform, prefabs);
            ActionBar(go.transform);
            GameObject arrow = Ui("ActiveUnitArrow", go.transform);
            Ui("Arrow", arrow.transform).AddComponent<Image>();
            arrow.AddComponent<ActiveUnitArrow>();
        }

        static Transform Banner(string name, Transform parent)
        {
            GameObject banner = Ui(name, parent);
            banner.AddComponent<CanvasGroup>().alpha = 0f;
            return banner.transform;
        }

        // The playing unit's panel and the inspected unit's panel: name, HP, MP, focus, attributes, AP icons.
        static void UnitPanels(Transform parent, Transform prefabs)
        {
            GameObject go = Ui("BattleScreenUnits", parent);
            go.AddComponent<Animator>();
            GameObject icon = Prefab("StatusEffectIcon", prefabs);
            var fields = new List<object> { "statusEffectIconPrefab", Add<StatusEffectIcon>(icon, "statusIcon", icon.AddComponent<Image>()) };
            foreach (var (field, name) in new[] { ("unit", "Unit"), ("selectedUnit", "Inspected") })
            {
                Transform panel = Ui(name + "Panel", go.transform).transform;
                fields.AddRange(new object[] { field + "NameText", MakeLocalized(name + "Name", panel), field + "HealthValue", MakeText(name + "HP", panel),
                    field + "ManaValue", MakeText(name + "MP", panel), field + "FuryValue", MakeText(name + "Focus", panel),
                    field + "MightValue", MakeText(name + "Might", panel), field + "FinesseValue", MakeText(name + "Finesse", panel),
                    field + "ArmorValue", MakeText(name + "Armor", panel), field + "ActionPoints", Many<Image>(name + "AP", panel, 2),
                    field + "FuryBarFills", Many<Image>(name + "FocusBar", panel, 2), field + "StatusEffectsGrid", Ui(name + "Statuses", panel).transform });
            }
            Add<BattleScreenUnits>(go, fields.ToArray());
        }

        // The action bar: attack, focus and three skill buttons, move, guard, items and end turn, their AP icons.
        static void ActionBar(Transform parent)
        {
            GameObject go = Ui("BattleScreenActions", parent);
            var skills = new List<SkillActionButton>();
            foreach (string name in new[] { "AttackButton", "FocusButton", "Skill1Button", "Skill2Button", "Skill3Button" })
            {
                GameObject button = Ui(name, go.transform);
                GameObject cost = Ui("Cost", button.transform);
                skills.Add(Add<SkillActionButton>(button, "skillIcon", Ui("Icon", button.transform).AddComponent<Image>(), "resourceCostGroup", cost,
                    "resourceText", MakeText("Resource", cost.transform), "resourceValue", MakeText("Value", cost.transform)));
            }
            Button move = MakeButton("MoveButton", go.transform), guard = MakeButton("GuardButton", go.transform);
            Button items = MakeButton("ItemsButton", go.transform), endTurn = MakeButton("EndTurnButton", go.transform);
            var buttons = new List<Selectable>(skills) { move, guard, items, endTurn };
            Add<BattleScreenActions>(go, "attackButton", skills[0], "focusButton", skills[1], "skillButtons", skills.GetRange(2, 3),
                "moveButton", move, "guardButton", guard, "itemsButton", items, "endTurnButton", endTurn, "buttons", buttons,
                "moveAPIcons", Many<Image>("MoveAP", move.transform, 2), "guardAPIcons", Many<Image>("GuardAP", guard.transform, 2),
                "focusAPIcons", Many<Image>("FocusAP", skills[1].transform, 2), "consumptionAPIcons", Many<Image>("CostAP", go.transform, 2));
        }
    }
}
