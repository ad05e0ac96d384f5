// Items in SCN_Village and their screens on the managers root, as the editor's scene files hold them (host; no
// Unity counterpart): a chest that gives items once (Items/Chest/*), a beggar who takes potions (RemoveItem), a
// crafter (Recipes/*) and a scribe (Stores/*); CraftingScreen with CraftingPopup, ScribeScreen with its
// TransactionPopup (the ItemRewardsPopup that the chest opens stands in StoryScreens).
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>
        /// Sets four interactables in a row along y -3, by x: chest at -4, beggar at -2, crafter at
        /// 2, scribe at 4. Only the chest gets its own reaction collection; the others get an empty
        /// one from Interactive. GuidesInVillage later finds "Crafter" and "Scribe" by name with
        /// First, so renaming them makes that lookup throw.
        /// </summary>
        static void ItemsInVillage(Transform village)
        {
            WorldObject("Chest", village, -4f, "Items/Chest/Events", Load<ReactionCollection>("Items/Chest/Reactions"));
            WorldObject("Beggar", village, -2f, "Items/Beggar");
            WorldObject("Crafter", village, 2f, "Recipes/OpenCrafter");
            WorldObject("Scribe", village, 4f, "Stores/OpenScribe");
        }

        /// <summary>
        /// Same as WorldInteractable except that only x is given and y is fixed at -3, so every
        /// object it places stands on one line.
        /// </summary>
        static void WorldObject(string name, Transform parent, float x, string events, ReactionCollection reactions = null)
        {
            GameObject go = Go(name, parent);
            go.transform.position = new Vector3(x, -3f, 0f);
            go.AddComponent<BoxCollider2D>();
            Interactive(go.AddComponent<Interactable>(), events, reactions);
        }

        /// <summary>
        /// The recipe and store buttons are built under the prefabs parent, not the screens. Each
        /// screen gets its button as buttonPrefab, along with a scroll view made inside it.
        /// </summary>
        static void ItemScreens(Transform canvas, Transform prefabs)
        {
            GameObject crafting = Ui("CraftingScreen", canvas);
            Backdrop(crafting);
            GameObject popup = Ui("CraftingPopup", crafting.transform);
            Backdrop(popup);
            // The popup's icon, name and amount lists are each made with three entries, the same
            // count as the recipe button's lists below.
            CraftingPopup craftingPopup = Add<CraftingPopup>(popup, "disableOnStart", false, "requiredItemImages", Many<Image>("RequiredIcon", popup.transform, 3),
                "requiredItemNameLocalizers", Many<TextLocalizer>("RequiredName", popup.transform, 3),
                "amountRequiredLabels", Many<TextMeshProUGUI>("RequiredAmount", popup.transform, 3));
            Parts(craftingPopup, typeof(TextLocalizer));
            RecipeButton recipeButton = Widget<RecipeButton>("RecipeButton", prefabs);
            // The recipe button's three lists are filled after it is built, one Set each, with
            // children named like the popup's.
            Set(recipeButton, "requiredItemNames", Many<TextMeshProUGUI>("RequiredName", recipeButton.transform, 3));
            Set(recipeButton, "requiredItemsAmount", Many<TextMeshProUGUI>("RequiredAmount", recipeButton.transform, 3));
            Set(recipeButton, "requiredItemsIcons", Many<Image>("RequiredIcon", recipeButton.transform, 3));
            CraftingScreen craftingScreen = Add<CraftingScreen>(crafting, "craftingPopUp", craftingPopup, "buttonPrefab", recipeButton,
                "scrollRectToSlider", ScrollView("RecipesScroll", crafting.transform));
            Parts(craftingScreen, typeof(TextLocalizer));

            // Built the same way as the crafting screen: backdrop, a popup with its own backdrop,
            // and a button prefab.
            GameObject scribe = Ui("ScribeScreen", canvas);
            Backdrop(scribe);
            GameObject transaction = Ui("TransactionPopup", scribe.transform);
            Backdrop(transaction);
            // The transaction popup gets no fields here; only its localized text parts are set.
            TransactionPopup transactionPopup = Add<TransactionPopup>(transaction);
            Parts(transactionPopup, typeof(TextLocalizer));
            StoreButton storeButton = Widget<StoreButton>("StoreButton", prefabs);
            // The store button carries three effect labels.
            Set(storeButton, "effectLabels", Many<TextMeshProUGUI>("Effect", storeButton.transform, 3));
            Add<ScribeScreen>(scribe, "transactionPopUp", transactionPopup, "buttonPrefab", storeButton,
                "scrollRectToSlider", ScrollView("TomesScroll", scribe.transform));
        }
    }
}
