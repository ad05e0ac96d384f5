// Items: jobs I1, I2, I3 in the village, from the start: the chest, the beggar, the crafter, the scribe.
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Runs in the Engine collection, never alongside other engine tests.
/// </summary>
[Collection("Engine")]
public class ItemsTests : HostTest
{
    /// <summary>
    /// Each access loads the asset again; amountOwned is game state, so tests read the counts
    /// before and after an action.
    /// </summary>
    static Item Potion => Resources.Load<Item>("Items/Item_Potion");
    static Item Ether => Resources.Load<Item>("Items/Item_Ether");
    static Item Herb => Resources.Load<Item>("Items/Item_Herb");
    static Equipment Might => Resources.Load<Equipment>("Items/Item_TomeOfMight");
    static Equipment Finesse => Resources.Load<Equipment>("Items/Item_TomeOfFinesse");

    // The scribe's first visit: the scribe tutorial's four pages over its store.
    static readonly string[] ScribeTutorial = { "click Scribe", "click ContinueButton", "click ContinueButton", "click ContinueButton", "click ContinueButton" };

    // A new game in the first slot, in the village, the chest opened and its popup closed.
    void ChestOpened(string mode = "NormalModeButton")
    {
        // mode names the difficulty button to click. The chest is opened and its popup closed, so
        // each test starts with the chest's items.
        runner.Run(new[] { "wait 13", "click StartGameButton", "click " + mode, "click SaveSlot1", "wait 6", "click VillageNode", "wait 3", "click Chest", "click closeButton" });
        Assert.Equal(GameScenes.VillageScene, SceneManager.GetActiveScene().name);
        // An empty state stack shows no screen or popup is left open.
        Assert.Empty(GameManager.States);
    }

    /// <summary>
    /// Story mode. The chest adds 4 potions, sets herbs to 5 and gives the Tome of Finesse, once
    /// only. The beggar's take after a save is undone by loading that save.
    /// </summary>
    [Fact]
    public void I1_TheChestGivesOnceTheBeggarTakesAndALoadRestoresByHash()
    {
        runner.Run(new[] { "wait 13", "click StartGameButton", "click StoryModeButton", "click SaveSlot1", "wait 6", "click VillageNode", "wait 3" });
        int potions = Potion.amountOwned;
        string popup = Screen("click Chest");
        Assert.True(ItemRewardsPopup.Instance.isOpen);
        Assert.Contains("  text   amountText: \"4\"\n  text   nameLocalizer: \"Potion\"", popup);
        Assert.Equal(potions + 4, Potion.amountOwned);
        Assert.Equal(5, Herb.amountOwned);
        Assert.Contains(Finesse, Inventory.Instance.GetEquipment());

        // A second open shows no item names and leaves the potion count unchanged.
        Assert.DoesNotContain("nameLocalizer", Screen("click closeButton", "click Chest"));
        Assert.Equal(potions + 4, Potion.amountOwned);

        Assert.Contains("Game saved.", Screen("press Escape", "click saveButton", "click SaveSlot1", "click ConfirmButton"));
        // The beggar takes 2 potions: potions + 4 becomes potions + 2.
        runner.Run(new[] { "click ConfirmButton", "press Escape", "click Beggar" });
        Assert.Equal(potions + 2, Potion.amountOwned);
        runner.Run(new[] { "press Escape", "click loadButton", "click SaveSlot1", "click ConfirmButton", "wait 3" });
        Assert.Equal(potions + 4, Potion.amountOwned);
        Assert.Equal(5, Herb.amountOwned);
        // U shows the inventory, with the restored count of potions + 4.
        Assert.Contains("  text   amountText: \"" + (potions + 4) + "\"\n  text   nameLocalizer: \"Potion\"", Screen("press U"));
    }

    /// <summary>
    /// Two potions of the first recipe cost 4 herbs, 2 each: 5 herbs leave 1. With 1 herb left, the
    /// second recipe cannot even be picked.
    /// </summary>
    [Fact]
    public void I2_CraftingTwoPotionsSpendsFourHerbsAndAShortRecipeCannotBeConfirmed()
    {
        ChestOpened();
        int potions = Potion.amountOwned;
        Assert.Contains("craftAmountLabel: \"2\"", Screen("click Crafter", "click ContinueButton", "click ContinueButton", "click ContinueButton", "click ContinueButton", "click RecipeButton(Clone)", "click addButton"));
        Assert.Contains("Items crafted.", Screen("click confirmButton"));
        Assert.Equal(1, Herb.amountOwned);
        Assert.Equal(potions + 2, Potion.amountOwned);

        // Closes the "Items crafted." popup, so only the craft screen stays.
        runner.Execute("click ConfirmButton");
        Assert.Contains("did not respond", Said("click RecipeButton(Clone) 2"));
        Assert.Equal(new[] { GameState.Screen }, GameManager.States);
        Assert.Equal(1, Herb.amountOwned);
    }

    /// <summary>
    /// Selling Finesse gives 150 cogni; buying Might for 100 leaves 50, too little for the second
    /// tome. Selling Might back gives 50, so the total reaches 100 and the tome leaves the item
    /// list.
    /// </summary>
    [Fact]
    public void I3_SellingTheFoundTomeBuysTheCheaperOneButNotTheDearer()
    {
        ChestOpened();
        // W8: the first visit starts the scribe tutorial over the store, whose end leaves the store the top screen.
        string tutorial = Screen("click Scribe");
        Assert.Contains("states [Screen, Screen]", tutorial);
        Assert.Contains("Title: \"Scribes\"\n  text   Message: \"Scribes sell tomes and buy the ones you find.\"", tutorial);
        Assert.Contains("Message: \"Equip tomes on your units in the customization screen.\"", Screen("click ContinueButton", "click ContinueButton", "click ContinueButton"));
        Assert.DoesNotContain("ContinueButton", Screen("click ContinueButton"));
        Assert.Equal(new[] { GameState.Screen }, GameManager.States);
        Assert.True(Resources.Load<global::Boolean>("Guides/ScribeTutorialDone").isTrue);
        Assert.Contains("Disenchant Tome of Finesse for 150 cogni?", Screen("click sellButton", "click StoreButton(Clone)"));
        runner.Run(new[] { "click ConfirmButton", "click ConfirmButton", "click buyButton" });
        // This first sale sets the cogni total and turns cogni on.
        Assert.Equal(150, Inventory.Instance.Cogni);
        Assert.True(GameManager.CogniEnabled);

        Assert.Contains("Decipher Tome of Might for 100 cogni?", Screen("click StoreButton(Clone)"));
        runner.Run(new[] { "click ConfirmButton", "click ConfirmButton" });
        Assert.Equal(50, Inventory.Instance.Cogni);
        Assert.Equal(1, Might.amountOwned);
        Assert.True(Might.purchased);
        // The second store button does not respond with 50 cogni, and Finesse is not owned again.
        Assert.Contains("did not respond", Said("click StoreButton(Clone) 2"));
        Assert.Equal(0, Finesse.amountOwned);

        runner.Run(new[] { "click sellButton", "click StoreButton(Clone)", "click ConfirmButton" });
        Assert.Equal(100, Inventory.Instance.Cogni);
        Assert.Equal(0, Might.amountOwned);
        Assert.DoesNotContain(Might, Inventory.Instance.items);
    }

    /// <summary>
    /// The 50-cogni reward adds nothing until a scribe visit enables cogni; the same reward then
    /// pays 50.
    /// </summary>
    [Fact]
    public void Cogni_ARewardPaysCogniOnlyOnceTheScribeVisitHasEnabledIt()
    {
        ChestOpened();
        var reward = new Rewards { cogni = 50 };
        reward.ApplyInventoryRewards();
        Assert.Equal(0, Inventory.Instance.Cogni);
        // Append adds closeButton after the tutorial's clicks, so the store is closed once the
        // tutorial is read.
        runner.Run(ScribeTutorial.Append("click closeButton").ToArray());
        reward.ApplyInventoryRewards();
        Assert.Equal(50, Inventory.Instance.Cogni);
    }

    /// <summary>
    /// The second recipe needs 3 herbs and 1 potion. 5 herbs give floor(5 / 3) = 1 craft, while the
    /// potions allow at least 4, so the maximum is 1 and add is disabled. Confirming leaves 2
    /// herbs, one potion fewer and one ether more.
    /// </summary>
    [Fact]
    public void Crafting_TheScarcestIngredientBoundsTheAmountAndEachIsSpent()
    {
        ChestOpened();
        int potions = Potion.amountOwned, ethers = Ether.amountOwned;
        string popup = Screen("click Crafter", "click ContinueButton", "click ContinueButton", "click ContinueButton", "click ContinueButton", "click RecipeButton(Clone) 2");
        Assert.Contains("maxAmountLabel: \"1\"", popup);
        Assert.Contains("button addButton (not interactable)", popup);
        runner.Run(new[] { "click confirmButton" });
        Assert.Equal(2, Herb.amountOwned);
        Assert.Equal(potions - 1, Potion.amountOwned);
        Assert.Equal(ethers + 1, Ether.amountOwned);
    }

    [Fact]
    public void RemoveItem_TakesTheLastPotionsOffTheListAndStopsAtZero()
    {
        ChestOpened();
        // Starting at the count and stepping by 2 while above -2 clicks at least once more than
        // emptying needs. With 4 potions: 4, 2, 0 gives 3 clicks; with 5: 5, 3, 1, -1 gives 4.
        for (int i = Potion.amountOwned; i > -2; i -= 2)
        {
            runner.Execute("click Beggar");
        }
        Assert.Equal(0, Potion.amountOwned);
        Assert.DoesNotContain(Potion, Inventory.Instance.items);
        Assert.DoesNotContain("\"Potion\"", Screen("press U"));
    }

    /// <summary>
    /// The player sells Finesse, buys Might, closes the store and saves to slot 1. After a load,
    /// the 50 cogni and the purchased, owned Might come back, and the scribe lists it as purchased.
    /// </summary>
    [Fact]
    public void Load_RestoresABoughtTomeAsPurchased()
    {
        ChestOpened();
        runner.Run(ScribeTutorial);
        runner.Run(new[] { "click sellButton", "click StoreButton(Clone)", "click ConfirmButton", "click ConfirmButton", "click buyButton",
            "click StoreButton(Clone)", "click ConfirmButton", "click ConfirmButton", "click closeButton",
            "press Escape", "click saveButton", "click SaveSlot1", "click ConfirmButton", "click ConfirmButton", "press Escape" });
        runner.Run(new[] { "press Escape", "click loadButton", "click SaveSlot1", "click ConfirmButton", "wait 3" });
        Assert.Equal(50, Inventory.Instance.Cogni);
        Assert.True(Might.purchased);
        Assert.Equal(1, Might.amountOwned);
        // The purchased tome's store button does not respond to a second buy.
        Assert.Contains("Purchased", Screen("click Scribe"));
        Assert.Contains("did not respond", Said("click StoreButton(Clone)"));
    }
}
