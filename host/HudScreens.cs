// The in-game HUD and the screens it opens, on the managers root as the editor's persistent canvas holds them
// (host; no Unity counterpart): PlayerScreen with its quest log, the customization, glossary and dialogue screens
// (each covering the scene: a backdrop takes the clicks on its place), and the interactable tooltip.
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
        /// Each screen becomes a child of the persistent canvas in build order, with later ones
        /// drawing above earlier ones. The glossary builder runs twice, once for the glossary and
        /// once for the journal, each with its own data asset name and open message.
        /// </summary>
        static void HudScreens(Transform canvas, Transform prefabs)
        {
            InputParts(canvas);
            PlayerHud(canvas, prefabs);
            CustomizationScreenBuilder(canvas, prefabs);
            GlossaryScreenBuilder(canvas, prefabs, "GlossaryScreen", "Glossary", SystemMessages.OpenGlossary);
            GlossaryScreenBuilder(canvas, prefabs, "JournalScreen", "Journal", SystemMessages.OpenJournal);
            DialogueScreenBuilder(canvas);
            GameObject tooltip = Ui("InteractableTooltip", canvas);
            Add<InteractableTooltip>(tooltip, "textLocalizer", MakeLocalized("Text", tooltip.transform));
            StoryScreens(canvas);
        }

        // The input manager's pad sprite maps and the virtual cursor beside it on the event system, off until a pad is used.
        static void InputParts(Transform canvas)
        {
            // The lookup relies on Managers having built the EventSystem object with its
            // InputManager before HudScreens runs. The Xbox map is set both as the active map and
            // as the Xbox field, so the first active map is the Xbox one.
            InputManager input = UnityEngine.Object.FindObjectOfType<InputManager>();
            GamepadSpriteMap xbox = Load<GamepadSpriteMap>("Input/XboxSpriteMap");
            Set(input, "activeSpriteMap", xbox);
            Set(input, "xboxSpriteMap", xbox);
            Set(input, "playstationSpriteMap", Load<GamepadSpriteMap>("Input/PlaystationSpriteMap"));
            Set(input, "switchSpriteMap", Load<GamepadSpriteMap>("Input/SwitchSpriteMap"));
            GameObject image = Ui("VirtualCursor", canvas);
            image.AddComponent<Image>().sprite = Load<Sprite>("Input/VirtualCursor");
            // The cursor is given the persistent canvas and the image built just above. It sits on
            // the InputManager's object, not under the canvas.
            Add<VirtualCursor>(input.gameObject, "canvas", canvas.GetComponent<Canvas>(), "imageTransform", image.transform).enabled = false;
        }

        // A button's pad prompt: the pad's sprite for it, shown while a pad is in use.
        static void Prompt(Component button, GamepadButton padButton)
        {
            GameObject go = Ui("Prompt", button.transform);
            // The prompt is a child of the button. Its Image is the target whose sprite
            // UIInputDeviceImageSwap sets for the given pad button.
            Add<UIInputDeviceImageSwap>(go, "targetImage", go.AddComponent<Image>(), "gamepadButton", padButton);
            // The three device flags are combined with OR, so the prompt is listed as visible on
            // each of those pad types.
            Add<UIInputDeviceVisibility>(go, "visibleOnDevices", InputDeviceType.Xbox | InputDeviceType.Playstation | InputDeviceType.Joycon);
        }

        // PlayerScreen: its animator shows and hides it (Animators/PlayerScreen); the quest log sits inside it.
        static void PlayerHud(Transform canvas, Transform prefabs)
        {
            GameObject go = Ui("PlayerScreen", canvas);
            go.AddComponent<CanvasGroup>();
            go.AddComponent<Animator>().runtimeAnimatorController = Load<RuntimeAnimatorController>("Animators/PlayerScreen");
            Transform group = Ui("TopRightGroup", go.transform).transform;
            Button options = MakeButton("OptionsButton", group), glossary = MakeButton("GlossaryButton", group), customize = MakeButton("CustomizeButton", group);
            Button journal = MakeButton("JournalButton", group);
            // The journal button broadcasts OpenJournal through a MessageBroadcaster instead of
            // holding a reference to a screen. OpenJournal is the same message the journal's
            // GlossaryScreen is given as its openMessage.
            journal.onClick.AddListener(Add<MessageBroadcaster>(journal.gameObject, "message", SystemMessages.OpenJournal).Broadcast);
            GameObject toggle = Ui("QuestsToggle", group);
            toggle.AddComponent<Image>();
            // The quests toggle starts switched on.
            toggle.AddComponent<Toggle>().isOn = true;
            Prompt(options, GamepadButton.StartButton);
            Prompt(glossary, GamepadButton.LeftArrow);
            Prompt(customize, GamepadButton.UpArrow);
            Prompt(toggle.transform, GamepadButton.DownArrow);
            GameObject points = Ui("UnspentPoints", group);
            GameObject box = Ui("LocationBox", go.transform);
            TextLocalizer location = MakeLocalized("Location", box.transform);
            // LocationBox gets its own rect, the text's rect and the localizer, all from the box
            // and its child.
            LocationBox locationBox = Add<LocationBox>(box, "rectTransform", box.transform, "textRectTransform", location.transform, "textLocalizer", location);
            GameObject quests = Ui("QuestLog", go.transform);
            GameObject entry = Prefab("QuestLogEntry", prefabs);
            entry.AddComponent<Toggle>();
            // The entry prefab gets its Toggle before QuestLogEntry is added, and its title text
            // is a child of that prefab object. The division prefab is a bare object under the
            // Prefabs holder.
            Add<QuestLog>(quests, "contentTransform", Ui("Content", quests.transform).transform, "scrollRect", ScrollView("Scroll", quests.transform),
                "questLogEntryPrefab", Add<QuestLogEntry>(entry, "titleText", MakeText("Title", entry.transform)), "questLogDivisionPrefab", Prefab("QuestLogDivision", prefabs));
            // QuestManager shares the QuestLog's object.
            Add<QuestManager>(quests);
            Add<PlayerScreen>(go, "topRightGroup", group.gameObject, "optionsButton", options, "glossaryButton", glossary, "customizeButton", customize,
                "questsToggle", toggle.GetComponent<Toggle>(), "unspentPointsGroup", points, "unspentPointsText", MakeText("Points", points.transform),
                "locationBox", locationBox);
        }

        static void CustomizationScreenBuilder(Transform canvas, Transform prefabs)
        {
            GameObject go = Ui("CustomizationScreen", canvas);
            go.AddComponent<Animator>().runtimeAnimatorController = Load<RuntimeAnimatorController>("Animators/CustomizationScreen");
            Button close = MakeButton("CloseButton", go.transform);
            GameObject character = Ui("CharacterPanel", go.transform), items = Ui("ItemsPanel", go.transform);
            List<UseItemUnitSlot> unitSlots = Widgets<UseItemUnitSlot>("UnitSlot", items.transform, 4);
            // Each slot's scaleBobber is a new SelectableScaler on the slot's own object, pointed
            // back at that slot.
            unitSlots.ForEach(slot => slot.scaleBobber = Add<SelectableScaler>(slot.gameObject, "selectable", slot));
            Add<CustomizationItems>(go, "disableOnStart", false, "unitSlots", unitSlots,
                "slider", ScrollView("ItemsScroll", items.transform), "potionOfUndo", Load<PotionOfUndo>("Items/Item_PotionOfUndo"));
            GameObject equipment = Ui("CustomizationEquipment", character.transform), skills = Ui("CustomizationSkills", character.transform);
            List<EquipmentSlot> tomeSlots = Widgets<EquipmentSlot>("TomeSlot", character.transform, 3);
            // Every tome slot gets three effect labels, named Effect1 to Effect3 under the slot.
            tomeSlots.ForEach(slot => Set(slot, "effectLabels", Many<TextMeshProUGUI>("Effect", slot.transform, 3)));
            ItemButton itemButton = Widget<ItemButton>("ItemButton", prefabs);
            Set(itemButton, "effectLabels", Many<TextMeshProUGUI>("Effect", itemButton.transform, 3));
            // The ResourcesLibrary found here is the one Managers created before calling
            // HudScreens. It receives the items panel's button as its template.
            Set(UnityEngine.Object.FindObjectOfType<ResourcesLibrary>(), "itemButtonTemplate", itemButton);
            // The tome list's own button prefab, so that its clones are told apart from the items panel's.
            ItemButton tomeButton = Widget<ItemButton>("TomeButton", prefabs);
            Set(tomeButton, "effectLabels", Many<TextMeshProUGUI>("Effect", tomeButton.transform, 3));
            CustomizationEquipment tomes = Add<CustomizationEquipment>(equipment, "disableOnStart", false, "equipmentSlots", tomeSlots, "itemButtonPrefab", tomeButton);
            List<SkillSlot> skillSlots = Widgets<SkillSlot>("SkillSlot", character.transform, 3);
            foreach (SkillSlot slot in skillSlots)
            {
                Set(slot, "actionPointsIcons", Many<Image>("ActionPoint", slot.transform, 2));
                // Many returns components, and ConvertAll maps them to their GameObjects. Each
                // skill slot gets two action-point icons and four effect groups, with four
                // localizers and four value texts.
                Set(slot, "effectGroups", Array.ConvertAll(Many<RectTransform>("EffectGroup", slot.transform, 4), t => t.gameObject));
                Set(slot, "effectLocalizers", Many<TextLocalizer>("Effect", slot.transform, 4));
                Set(slot, "effectValues", Many<TextMeshProUGUI>("EffectValue", slot.transform, 4));
            }
            CustomizationSkills skillWindow = Add<CustomizationSkills>(skills, "disableOnStart", false, "customizationEquipment", tomes,
                "skillSlots", skillSlots);
            // The two panels refer to each other. Skills is built with tomes, and tomes is given
            // skills afterwards through Set, because neither can be passed into the other's Add.
            Set(tomes, "customizationSkills", skillWindow);
            GameObject attributes = Ui("CustomizationAttributes", character.transform);
            // Each of the three attributes gets one row and ten nodes, numbered 1 to 10, plus
            // three particle objects.
            Add<CustomizationAttributes>(attributes, "mightAttributeRow", Widget<AttributeRow>("MightRow", attributes.transform),
                "finesseAttributeRow", Widget<AttributeRow>("FinesseRow", attributes.transform), "armorAttributeRow", Widget<AttributeRow>("ArmorRow", attributes.transform),
                "mightNodes", Widgets<AttributeNode>("MightNode", attributes.transform, 10), "finesseNodes", Widgets<AttributeNode>("FinesseNode", attributes.transform, 10),
                "armorNodes", Widgets<AttributeNode>("ArmorNode", attributes.transform, 10),
                "availableParticles", Array.ConvertAll(Many<RectTransform>("AvailableParticles", attributes.transform, 3), t => t.gameObject));
            // The unit-change fields take arrays, so each gets a one-button array.
            CustomizationScreen screen = Add<CustomizationScreen>(go, "closeButton", close, "itemsPanel", items, "characterPanel", character,
                "changeUnitLeft", new[] { MakeButton("PreviousUnitButton", go.transform) }, "changeUnitRight", new[] { MakeButton("NextUnitButton", go.transform) },
                "tipLabel", MakeText("Tip", go.transform), "cogniText", MakeText("Cogni", go.transform));
            Parts(screen, typeof(TextLocalizer));
            // Backdrop puts its Image on the screen's root. Children draw over their parent's
            // graphic, so the panels stay in front of it.
            Backdrop(go);
        }

        // A scroll view with the game's slider link on it.
        static ScrollRectToSliderValue ScrollView(string name, Transform parent)
        {
            // The ScrollRect and its slider link share one object, and only the link is returned.
            GameObject go = Ui(name, parent);
            go.AddComponent<ScrollRect>();
            return go.AddComponent<ScrollRectToSliderValue>();
        }

        // A widget of the game's own UI (a slot, a row, a button prefab) with its text localizers.
        static T Widget<T>(string name, Transform parent) where T : Component
        {
            GameObject go = Ui(name, parent);
            // Only Selectable types get an Image, which becomes their targetGraphic. For any other
            // type, image stays null and no graphic is added.
            Image image = typeof(Selectable).IsAssignableFrom(typeof(T)) ? go.AddComponent<Image>() : null;
            T widget = Add<T>(go);
            if (widget is Selectable selectable)
            {
                selectable.targetGraphic = image;
            }
            Parts(widget, typeof(TextLocalizer));
            return widget;
        }

        static List<T> Widgets<T>(string name, Transform parent, int count) where T : Component
        {
            var list = new List<T>();
            // Names are numbered from 1. For example, Widgets("UnitSlot", items, 4) builds
            // UnitSlot1 to UnitSlot4, with list index 0 holding UnitSlot1.
            for (int i = 1; i <= count; i++)
            {
                list.Add(Widget<T>(name + i, parent));
            }
            return list;
        }

        // A glossary screen (the glossary, or the journal that shares its types): a tab per category with its new-entries count,
        // an entry button per visible entry (marked while new) and the opened entry's title and paragraphs.
        static void GlossaryScreenBuilder(Transform canvas, Transform prefabs, string name, string data, SystemMessages openMessage)
        {
            GameObject go = Ui(name, canvas);
            Transform tabs = Ui("Tabs", go.transform).transform;
            var tabButtons = new List<Button>();
            var tabHighlights = new List<GameObject>();
            var tabCounts = new List<TextMeshProUGUI>();
            // There are two tabs. The index i - 1 reads back the button and highlight just added,
            // so the three lists stay aligned by tab.
            for (int i = 1; i <= 2; i++)
            {
                tabButtons.Add(MakeButton("Tab" + i, tabs));
                MakeLocalized("Name", tabButtons[i - 1].transform);
                tabHighlights.Add(Ui("NewEntries", tabButtons[i - 1].transform));
                tabCounts.Add(MakeText("Count", tabHighlights[i - 1].transform));
            }
            GlossaryEntryButton entryButton = Widget<GlossaryEntryButton>("EntryButton", prefabs);
            // The NewMarker child holds the localized GLOSSARY/NEW text and is given to the entry
            // button as its highlightObject.
            GameObject marker = Ui("NewMarker", entryButton.transform);
            MakeLocalized("New", marker.transform, "GLOSSARY/NEW");
            Set(entryButton, "highlightObject", marker);
            GameObject title = Ui("HorizontalTitle", go.transform), vertical = Ui("VerticalTitle", go.transform);
            // data is the asset path passed to Load<Glossary>: "Glossary" or "Journal".
            Add<GlossaryScreen>(go, "glossary", Load<Glossary>(data), "openMessage", openMessage, "closeButton", MakeButton("CloseButton", go.transform), "tabs", tabButtons,
                "tabHighlight", tabHighlights, "tabUpdatedCount", tabCounts, "entryButtonPrefab", entryButton,
                "paragrapthEntryPrefab", Widget<GlossaryEntryParagrapth>("Paragraph", prefabs), "horizontalTitleGroup", title, "horizontalTitleText", MakeText("Title", title.transform),
                "verticalTitleGroup", vertical, "verticalTitleText", MakeText("Title", vertical.transform),
                "tabsContainer", tabs, "scrollRectToSlider", ScrollView("Scroll", go.transform));
            Backdrop(go);
        }

        // DialogueScreen and DialogueManager on one object (DialogueManager.Awake reads the screen beside it).
        static void DialogueScreenBuilder(Transform canvas)
        {
            GameObject go = Ui("DialogueScreen", canvas);
            go.AddComponent<Animator>();
            GameObject answers = Ui("Answers", go.transform);
            answers.AddComponent<CanvasGroup>();
            // Five answer buttons, each with a localized text, sit under Answers, whose transform
            // becomes the selectablesContainer.
            for (int i = 1; i <= 5; i++)
            {
                MakeLocalized("Text", MakeButton("Answer" + i, answers.transform).transform);
            }
            // The answer prefab's button hangs under its own AnswerPrefab holder, made with false.
            Button answerPrefab = MakeButton("AnswerButton", Ui("AnswerPrefab", go.transform, false).transform);
            MakeLocalized("Answer", answerPrefab.transform);
            GameObject box = Ui("DialogueBox", go.transform);
            TextLocalizer leftName = MakeLocalized("LeftName", box.transform), rightName = MakeLocalized("RightName", box.transform);
            TextMeshProUGUI text = MakeText("DialogueText", box.transform);
            // TextTyper shares the dialogue text's object and targets that text.
            Add<TextTyper>(text.gameObject, "targetText", text);
            // Each name field gets the TextMeshProUGUI on its localizer's object. reactionObjects
            // starts as an empty list.
            DialogueScreen screen = Add<DialogueScreen>(go, "dialogueText", text, "answersCanvasGroup", answers.GetComponent<CanvasGroup>(),
                "answerButtonPrefab", answerPrefab, "selectablesContainer", answers.transform, "skipButton", MakeButton("SkipButton", go.transform),
                "continueButton", MakeButton("ContinueButton", go.transform), "dialogueCanvasGroup", box.AddComponent<CanvasGroup>(),
                "leftNameText", leftName.GetComponent<TextMeshProUGUI>(), "leftNameLocalizer", leftName, "rightNameText", rightName.GetComponent<TextMeshProUGUI>(),
                "rightNameLocalizer", rightName, "reactionObjects", new List<GameObject>(), "chaosIcon", Add<ChaosIcon>(Ui("ChaosIcon", go.transform)));
            Parts(screen, typeof(TextLocalizer), typeof(ScaleTransitioner));
            // AddComponent runs Awake at once on an active object, so DialogueScreen must already
            // be on the object before DialogueManager is added.
            Add<DialogueManager>(go);
            Backdrop(go);
        }
    }
}
