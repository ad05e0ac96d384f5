// The tutorials on the managers root and the village's glossary unlocks, as the editor's scene files hold them (host;
// no Unity counterpart): under the tutorials' parent the TutorialManager with its input blocker, overlay and popup
// (its ContinueButton), set before the tutorials' Awake, the tutorials the story starts (crafting, battle, extra
// objectives, chaos, scribe), and the forest BattleManager's bomb tutorial (Guides/BombTutorial); in SCN_Village a
// notice board whose events unlock glossary and journal entries and set ShowBombTutorial (Guides/NoticeBoard), and the
// crafter's and the scribe's first use, which start their tutorials once (Guides/Crafter, Guides/Scribe).
using System.Linq;
using UnityEngine;
using LastPrincess.Tutorial;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static partial class GameScenes
    {
        static void Tutorials(Transform canvas)
        {
            var parent = (RectTransform)Ui("Tutorials", canvas).transform;
            parent.anchorMin = Vector2.zero;
            parent.anchorMax = Vector2.one;
            parent.sizeDelta = Vector2.zero;
            GameObject blocker = Ui("InputBlocker", parent);
            Backdrop(blocker);
            GameObject overlay = Ui("Overlay", parent);
            GameObject popup = Ui("TutorialPopup", parent);
            Button next = MakeButton("ContinueButton", popup.transform);
            TutorialPopup tutorialPopup = Add<TutorialPopup>(popup, "continueButton", next.gameObject, "titleLocalizer", MakeLocalized("Title", popup.transform),
                "messageLocalizer", MakeLocalized("Message", popup.transform), "transform", popup.transform);
            Add<TutorialManager>(Go("TutorialManager", parent), "popup", tutorialPopup, "continueButton", next, "inputBlocker", blocker,
                "overlay", overlay.AddComponent<CanvasGroup>());
            Add<CraftingTutorial>(Ui("CraftingTutorial", parent), "crafter", Load<Crafter>("Recipes/Crafter"),
                "craftingScreen", Object.FindObjectOfType<CraftingScreen>());
            Set(Object.FindObjectOfType<BattleManager>(), "bombTutorial", Load<TutorialAsset>("Guides/BombTutorial"));

            // The battle tutorials point at the battle HUD's buttons and the game camera; the tutorials' own camera places their popups.
            Ui("TutorialCamera", parent).AddComponent<Camera>();
            Camera gameCamera = Get<Camera>(Object.FindObjectOfType<CameraController>(), "camera");
            BattleScreenActions actions = Object.FindObjectOfType<BattleScreenActions>();
            var skills = Get<System.Collections.Generic.List<SkillActionButton>>(actions, "skillButtons");
            Add<BattleTutorial>(Ui("BattleTutorial", parent), "battleCamera", gameCamera, "startBattleButton", Get<Button>(Object.FindObjectOfType<BattleIntro>(), "startBattleButton"),
                "attackButton", Get<SkillActionButton>(actions, "attackButton"), "skillButton0", skills[0], "skillButton1", skills[1], "skillButton2", skills[2],
                "consumablesButton", Get<Button>(actions, "itemsButton"), "guardButton", Get<Button>(actions, "guardButton"), "moveButton", Get<Button>(actions, "moveButton"),
                "endTurnButton", Get<Button>(actions, "endTurnButton"), "potionItem", Load<Item>("Items/Item_Potion"), "etherItem", Load<Item>("Items/Item_Ether"),
                "fireBombItem", Load<Item>("Items/Item_Bomb"), "inventory", Object.FindObjectOfType<Inventory>(), "auroraSkills", new[] { Load<Skill>("Skills/Volley") },
                "closeConsumablesButton", Get<Button>(Object.FindObjectOfType<BattleItemsWindow>(), "closeButton"));
            Add<ExtraObjectiveTutorial>(Ui("ObjectivesTutorial", parent), "battleScreenCamera", gameCamera);

            // The chaos tutorial's alignment status (its icon and the label it sets) beside its highlights; built inactive so
            // that its Awake hides the status set here. The scribe tutorial opens the scribe's store.
            GameObject chaos = Ui("ChaosTutorial", parent, false);
            GameObject status = Ui("ChaosTutorialStatus", chaos.transform);
            status.AddComponent<ChaosIcon>();
            Add<ChaosTutorial>(chaos, "chaosTutorialStatus", status, "chaosTextLocalizer", MakeLocalized("ChaosStatus", status.transform));
            chaos.SetActive(true);
            Add<ScribeTutorial>(Ui("ScribeTutorial", parent), "scribe", Load<Store>("Stores/Store_Scribe"), "scribeScreen", Object.FindObjectOfType<ScribeScreen>());
        }

        static void GuidesInVillage(Transform village)
        {
            GameObject board = Go("NoticeBoard", village);
            board.transform.position = new Vector3(-1.5f, 2f, 0f);
            board.AddComponent<BoxCollider2D>();
            Interactive(board.AddComponent<Interactable>(), "Guides/NoticeBoard");
            Set(village.GetComponentsInChildren<Interactable>().First(i => i.name == "Crafter"), "reactionCollection", Load<ReactionCollection>("Guides/Crafter"));
            Set(village.GetComponentsInChildren<Interactable>().First(i => i.name == "Scribe"), "reactionCollection", Load<ReactionCollection>("Guides/Scribe"));
        }
    }
}
