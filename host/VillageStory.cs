// The village's story as the editor's scene and persistent canvas hold it (host, no Unity counterpart):
// the Elder, an NPC whose dialogue (Story/Dialogues/Elder) starts the well quest, with its marker and its reaction
// once asked; the old well that completes the quest's tasks, then the quest; the Elder's scene event
// (Story/Events/ElderCalls). The village's load (LoaderSceneReaction: a flag set the first time, then a dispatch of
// Story/Events/VillageReturns), the Elder's thanks that answer it once the well is clear (SceneReaction), and the herbs
// by the cleared well (SetActiveOnCondition), a context pickup (ContextObject). On the managers root: the item rewards
// popup, the context screen and the victory screen that shows a completed quest's rewards.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>
        /// The Elder stands at (-4, 2) and the well at (4, 2). The herbs stand 1.5 to the well's
        /// right, at (5.5, 2).
        /// </summary>
        static void StoryInVillage(Transform village)
        {
            GameObject elder = Go("Elder", village);
            elder.transform.position = new Vector3(-4f, 2f, 0f);
            elder.AddComponent<BoxCollider2D>();
            Interactive(elder.AddComponent<Interactable>(), "Story/Events/TalkToElder", Load<ReactionCollection>("Story/Events/ElderReactions"));
            // The "!" marker is tied to the ClearTheWell quest, the one the Elder's dialogue
            // starts.
            Add<InteractableMarker>(elder, "marker", MakeText("ElderMarker", elder.transform, "!").gameObject,
                "markables", new[] { Load<Quest>("Story/Quests/ClearTheWell") });
            GameObject well = Go("OldWell", village);
            well.transform.position = new Vector3(4f, 2f, 0f);
            well.AddComponent<BoxCollider2D>();
            Interactive(well.AddComponent<Interactable>(), "Story/Events/WellIdle", Load<ReactionCollection>("Story/Events/WellReactions"));
            GameObject calls = Go("ElderCalls", village);
            Add<SceneEvent>(calls, "eventCollection", Load<EventCollection>("Story/Events/ElderReminder"),
                "sceneEventReference", Load<EventDispatcherReference>("Story/Events/ElderCalls"));
            // defaultReaction plays on the village's first load, and the reaction collection
            // covers the loads after it.
            Add<LoaderSceneReaction>(Go("LoaderSceneReaction", village), "defaultReaction", Load<EventCollection>("Story/Events/VillageFirstLoad"),
                "reactionCollection", Load<ReactionCollection>("Story/Events/VillageLoadReactions"));
            // Listens on VillageReturns, the reference that the loader's reactions dispatch.
            Add<SceneReaction>(Go("WellThanks", village), "reactionCollection", Load<ReactionCollection>("Story/Events/WellThanks"),
                "sceneEventReference", Load<EventDispatcherReference>("Story/Events/VillageReturns"));
            GameObject herbs = Go("WellHerbs", village);
            herbs.transform.position = new Vector3(5.5f, 2f, 0f);
            Add<SetActiveOnCondition>(herbs, "conditionCollection", Load<ConditionCollection>("Story/Events/WellCleared"));
            // The pickup gives two herbs and records itself in HerbsPicked. The BoxCollider2D
            // added here serves as its pointer collider.
            Add<ContextObject>(herbs, "textKey", "CONTEXT/WELLHERBS", "boolean", Load<global::Boolean>("Story/Booleans/HerbsPicked"),
                "pointerCollider", herbs.AddComponent<BoxCollider2D>(), "itemRewards", new[] { new ItemReward { item = Load<Item>("Items/Item_Herb"), amount = 2 } });
        }

        /// <summary>
        /// VictoryScreenBuilder runs here, so anything that looks the VictoryScreen up with
        /// FindObjectOfType must run after this.
        /// </summary>
        static void StoryScreens(Transform canvas)
        {
            // The chest of the village's items opens it too: the lead keeps one of the two.
            GameObject rewards = Ui("ItemRewardsPopup", canvas);
            Backdrop(rewards);
            Add<ItemRewardsPopup>(rewards);
            GameObject context = Ui("ContextScreen", canvas);
            context.AddComponent<CanvasGroup>();
            Animator animator = context.AddComponent<Animator>();
            animator.runtimeAnimatorController = Load<RuntimeAnimatorController>("Animators/ContextScreen");
            Parts(Add<ContextScreen>(context, "anim", animator), typeof(TextLocalizer));
            VictoryScreenBuilder(canvas);
        }

        static void VictoryScreenBuilder(Transform canvas)
        {
            GameObject go = Ui("VictoryScreen", canvas);
            Backdrop(go);
            go.AddComponent<Animator>();
            var slots = new List<VictoryUnitSlot>();
            // Four slots named UnitSlot1 to UnitSlot4, at list indices 0 to 3.
            for (int i = 1; i <= 4; i++)
            {
                GameObject slot = Ui("UnitSlot" + i, go.transform);
                slot.AddComponent<Animator>();
                slots.Add(Add<VictoryUnitSlot>(slot));
            }
            Button continueButton = MakeButton("ContinueButton", go.transform);
            GameObject cogni = Ui("CogniEarnedGroup", go.transform);
            VictoryScreen screen = Add<VictoryScreen>(go, "continueButton", continueButton, "retryButton", MakeButton("RetryButton", go.transform),
                "rankContinueButton", MakeButton("RankContinueButton", go.transform), "lootContainer", Ui("Loot", go.transform).transform,
                "continueButtonLocalizer", MakeLocalized("ContinueLabel", continueButton.transform), "unitSlots", slots,
                "cogniEarnedGroup", cogni, "cogniEarnedText", MakeText("Cogni", cogni.transform), "experienceEarnedText", MakeText("Experience", go.transform),
                "rankingGems", Array.ConvertAll(Many<RectTransform>("Gem", go.transform, 3), gem => gem.gameObject),
                "particleSystems", Many<ParticleSystem>("GemParticles", go.transform, 3), "titleTexts", Many<TextMeshProUGUI>("Title", go.transform, 1));
            Parts(screen, typeof(TextLocalizer));
            // Runs after the Animator is added above, because VictoryScreenParts sets that
            // Animator's controller.
            VictoryScreenParts(screen);
        }
    }
}
