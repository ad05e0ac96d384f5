// The end of a battle and its HUD as the editor's scene and persistent canvas hold them (host, no Unity
// counterpart): in SCN_Forest the catapult on the phase hooks; on the managers root the battle HUD's preview rows,
// item pop-up, speed toggle sprites, quick select and objectives panel, the game over screen, and the victory
// screen's animator data.
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static Host.SceneKit;

namespace Host
{
    public static partial class GameScenes
    {
        // The catapult aims at a hero's tile before one player phase and lands after it (CatapultAction).
        static void BattleEndBoard()
        {
            Add<CatapultAction>(Go("Catapult"), "nameKey", "BATTLE/CATAPULT", "descriptionKey", "BATTLE/CATAPULTDESC",
                "morningStarUnit", Load<Unit>("BattleEnd/MorningStar"));
        }

        /// <summary>
        /// Wires the battle HUD pieces that hang off the managers root and the persistent canvas.
        /// Every action preview list takes three entries, built under the tooltip's action preview
        /// group.
        /// </summary>
        static void BattleEndParts(Transform root, Transform canvas, BattleScreen screen, Transform prefabs)
        {
            // Passing true includes inactive children, so the tooltip is found even while its HUD
            // is hidden.
            BattleTooltip tooltip = root.GetComponentInChildren<BattleTooltip>(true);
            Transform preview = Get<GameObject>(tooltip, "actionPreviewGroup").transform;
            Set(tooltip, "actionPreviewEffectLabelLocalizers", Many<TextLocalizer>("PreviewEffect", preview, 3));
            Set(tooltip, "actionPreviewEffectValues", Many<TextMeshProUGUI>("PreviewValue", preview, 3));
            Set(tooltip, "actionPreviewGlanceValues", Many<TextMeshProUGUI>("PreviewGlance", preview, 3));
            Set(tooltip, "actionPreviewResistanceLabelLocalizers", Many<TextLocalizer>("PreviewResistance", preview, 3));
            Set(tooltip, "actionPreviewResistanceValues", Many<TextMeshProUGUI>("PreviewResistanceValue", preview, 3));
            // The item pop-up over a unit: its icon two levels down (BattleScreen.ShowItem).
            GameObject itemPopUp = Prefab("ItemPopUp", prefabs);
            Add<AutoDestroy>(itemPopUp, "lifeTime", 1f);
            Ui("ItemIcon", Ui("Frame", itemPopUp.transform).transform).AddComponent<Image>();
            GameObject quick = Ui("QuickUnitSelection", prefabs);
            quick.AddComponent<Image>();
            // Each quick select entry carries its own button and two action point images.
            Add<QuickUnitSelection>(quick, "button", quick.AddComponent<Button>(), "actionPoints", Many<Image>("QuickAP", quick.transform, 2));
            Set(screen, "itemPopUp", itemPopUp);
            // The screen holds the QuickUnitSelection component, not its GameObject, as the prefab
            // it clones.
            Set(screen, "unitSelectionPrefab", quick.GetComponent<QuickUnitSelection>());
            Set(screen, "normalSpeedSprite", Load<Sprite>("Sprites/SpeedNormal"));
            Set(screen, "fastSpeedSprite", Load<Sprite>("Sprites/SpeedFast"));
            // The objectives panel: an entry a battle objective, its checkbox marked once the objective is done.
            GameObject objectives = Ui("BattleScreenObjectives", screen.transform);
            Add<BattleScreenObjectives>(objectives, "battleActions", screen.BattleActions,
                "objectiveEntryPrefab", Add<ObjectiveEntry>(Prefab("ObjectiveEntry", prefabs)));
            ResourcesLibrary library = root.GetComponentInChildren<ResourcesLibrary>(true);
            Set(library, "checkboxSuccess", Load<Sprite>("Sprites/CheckboxSuccess"));
            Set(library, "checkboxFail", Load<Sprite>("Sprites/CheckboxFail"));
            GameObject gameOver = Ui("GameOverScreen", canvas);
            Backdrop(gameOver);
            Add<GameOverScreen>(gameOver, "sceneName", ReloadScene);
        }

        // What the victory screen shows in a battle: its animator's states and the counting clip it polls.
        static void VictoryScreenParts(VictoryScreen screen)
        {
            // GetComponent returns null without an Animator. VictoryScreenBuilder adds one before
            // it calls this.
            screen.GetComponent<Animator>().runtimeAnimatorController = Load<RuntimeAnimatorController>("Animators/VictoryScreen");
            Set(screen, "countingLoopAudioClip", Load<AudioClip>("BattleEnd/CountingLoop"));
        }
    }
}
