// The party in SCN_Village and its screen on the managers root, as the editor's scene and persistent canvas hold
// them (host, no Unity counterpart): the Innkeeper, whose dialogue (Party/Innkeeper) heals the party
// (FullyHealParty), poisons it with the stew (PoisonParty, hard mode), gives a Tome of Might and a Potion of Undo,
// calls the friends in (ModifyParty) and starts a brawl (GiveChaos); the LearnSkillScreen that the victory screen
// opens when a unit may learn a skill with the skill and customization tutorials it starts (under the tutorials'
// parent), and the skill button the customization's skill list clones.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static partial class GameScenes
    {
        static void PartyInVillage(Transform village)
        {
            GameObject innkeeper = Go("Innkeeper", village);
            innkeeper.transform.position = new Vector3(0f, 3f, 0f);
            innkeeper.AddComponent<BoxCollider2D>();
            Interactive(innkeeper.AddComponent<Interactable>(), "Party/TalkToInnkeeper");
        }

        static void PartyScreens(Transform canvas, Transform prefabs)
        {
            GameObject go = Ui("LearnSkillScreen", canvas);
            Backdrop(go);
            // Below the tutorials, whose pages teach it.
            Transform tutorials = Object.FindObjectOfType<TutorialManager>().transform.parent;
            // Taking the index of the tutorials' parent puts the screen just before it. UI
            // siblings later in order draw on top, so the tutorials stay above the screen.
            go.transform.SetSiblingIndex(tutorials.GetSiblingIndex());
            go.AddComponent<Animator>();
            // There are two skill cards, each with two action point images.
            List<SkillCard> cards = Widgets<SkillCard>("SkillCard", go.transform, 2);
            cards.ForEach(card => Set(card, "actionPoints", Many<Image>("ActionPoint", card.transform, 2)));
            LearnSkillScreen screen = Add<LearnSkillScreen>(go, "skillCards", cards);
            Parts(screen, typeof(TextLocalizer));
            // The VictoryScreen must already exist and be active, or this field gets null.
            Set(Object.FindObjectOfType<VictoryScreen>(), "learnSkillScreen", screen);
            SkillButton skillButton = Widget<SkillButton>("SkillButton", prefabs);
            skillButton.bobber = Add<SelectableScaler>(skillButton.gameObject, "selectable", skillButton);
            Set(Object.FindObjectOfType<ResourcesLibrary>(), "skillButtonTemplate", skillButton);

            // The first skill learned and the customization that follows teach themselves, beside the other tutorials.
            CustomizationTutorial customization = Add<CustomizationTutorial>(Ui("CustomizationTutorial", tutorials),
                "customizationScreen", Object.FindObjectOfType<CustomizationScreen>());
            // The screen and the skill tutorial share the one customization tutorial.
            Set(screen, "customizationTutorial", customization);
            Add<SkillTutorial>(Ui("SkillTutorial", tutorials), "customizationTutorial", customization, "learnSkillScreen", screen);
        }
    }
}
