/*
 * Fills the crafting or cooking screen for a Crafter and routes recipe button events. Show sets
 * the title, plays a sound, rebuilds the buttons and then shows the screen through the base class.
 * Buttons live in the inherited selectables pool: all are hidden, then reused in order, and a new
 * one is instantiated only when the pool runs out. A recipe that has never been revealed is listed
 * only once it can be made, and listing it marks it revealed. Clicking opens the popup for a
 * makeable recipe and shows an error message otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CraftingScreen : StoreScreenBase<RecipeButton>
{
    public static CraftingScreen Instance;

    public CraftingPopup CraftingPopUp { get { return craftingPopUp; } }

    [SerializeField]
    private CraftingPopup craftingPopUp;
    [SerializeField]
    private TextLocalizer screenTitleLocalizer;
    [SerializeField]
    private AudioClip openAudioClip;

    [SerializeField]
    private ScrollRectToSliderValue scrollRectToSlider;

    protected override void AwakeInitialization()
    {
        base.AwakeInitialization();
        Instance = this;
        craftingPopUp.gameObject.SetActive(false);
    }

    public void Show(Crafter crafter)
    {
        screenTitleLocalizer.SetKey(crafter.isCook ? "UI/COOK" : "UI/CRAFT");
        AudioManager.PlayClip(openAudioClip);

        cogniGroup.SetActive(false);
        PrepareScreen(crafter);
        base.Show();

        Canvas.ForceUpdateCanvases();
    }

    public void RecipeCrafted(Recipe recipe)
    {
        // The recipe argument is not used; requirement info is refreshed on every pooled button,
        // hidden ones included.
        selectables.ForEach(rb => rb.UpdateRequireItemsInfo());
    }

    private void PrepareScreen(Crafter crafter)
    {
        selectables.ForEach((selectable) =>
        {
            selectable.gameObject.SetActive(false);
        });

        List<Recipe> availableRecipes = new List<Recipe>(crafter.recipes);
        // Comparing b to a sorts in descending order, so recipes that can be made (true) come
        // before the rest. List.Sort is not stable, so order within each group may change.
        availableRecipes.Sort((a, b) => b.CanBeMade().CompareTo(a.CanBeMade()));

        var index = 0;
        for (int i = 0; i < availableRecipes.Count; i++)
        {
            var recipe = availableRecipes[i];
            if (!recipe.revealed)
            {
                if (recipe.CanBeMade())
                {
                    recipe.revealed = true;
                }
                else
                {
                    continue;
                }
            }

            // index counts only buttons in use, so the pool grows by exactly one when every
            // existing button already holds a recipe.
            if (index == selectables.Count)
            {
                selectables.Add(Instantiate(buttonPrefab, selectablesContainer));
            }

            var recipeButton = selectables[index++];
            recipeButton.SetRecipe(recipe, RecipeButtonEnter, RecipeButtonClick, RecipeButtonExit);
            recipeButton.gameObject.SetActive(true);
        }
        scrollRectToSlider.Refresh();
    }

    private void RecipeButtonEnter(RecipeButton recipeButton)
    {
        SetTip("UI/CRAFTING/CLICKTOCRAFTITEM");
        var recipe = recipeButton.Recipe;

        UpdateTargetPosition(recipeButton.transform);
        recipe.seen = true;
        recipeButton.highlightGem.SetActive(false);
    }

    private void RecipeButtonClick(RecipeButton recipeButton)
    {
        Recipe recipe = recipeButton.Recipe;

        if (recipe.CanBeMade())
        {
            craftingPopUp.Show(recipe);
        }
        else
        {
            var not_enough_items = LocalizationManager.GetString("UI/CRAFTING/NOTENOUGHITEMS");
            MessagePopup.Instance.ShowMessage(not_enough_items, PopUpMessageType.Error);
        }
    }

    private void RecipeButtonExit(RecipeButton recipeButton)
    {
        HideTip();
    }
}
