/*
 * Popup for choosing how many of a recipe's output to craft. Show fills up to three requirement
 * slots and caps the slider at the smallest owned-to-needed ratio. The slider, the add and remove
 * buttons and shoulder input all pass through UpdateAmountCrafted, which clamps craftAmount and
 * refreshes the labels. ConfirmCraft adds the output, takes away each input times craftAmount,
 * notifies CraftingScreen, closes and shows a singular or plural message.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CraftingPopup : StorePopupBase
{
    /// <summary>
    /// UpdateAmountCrafted keeps this between 1 and slider.maxValue; Show resets it to 1.
    /// </summary>
    private int craftAmount = 1;

    public TextLocalizer itemNameLocalizer;
    public TextMeshProUGUI craftAmountLabel;
    public TextMeshProUGUI maxAmountLabel;
    public Image itemImage;
    public Image[] requiredItemImages;
    public TextLocalizer[] requiredItemNameLocalizers;
    public TextMeshProUGUI[] amountRequiredLabels;

    public Button confirmButton;
    public Button closeButton;
    public Button addButton;
    public Button removeButton;
    public SelectableScaler addButtonBobber;
    public SelectableScaler removeButtonBobber;
    public Slider slider;

    private Recipe recipe;

    protected override void AwakeInitialization()
    {
        base.AwakeInitialization();

        confirmButton.onClick.AddListener(ConfirmCraft);
        closeButton.onClick.AddListener(ClosePopup);
        addButton.onClick.AddListener(IncreaseAmountCount);
        removeButton.onClick.AddListener(ReduceAmountCrafted);
        slider.onValueChanged.AddListener(UpdateAmountCrafted);
    }

    public void Show(Recipe recipe)
    {
        itemImage.sprite = recipe.outputItem.Icon; // Image of the item to be crafted
        itemNameLocalizer.SetKey(recipe.outputItem.nameIdentifier);
        this.recipe = recipe;

        slider.value = 1;
        removeButton.interactable = false;
        craftAmount = 1;
        craftAmountLabel.text = "1";

        // Starts as large as possible so the first requirement's ratio sets the cap. With no
        // requirements it stays at int.MaxValue.
        slider.maxValue = int.MaxValue;

        // Requirement spaces
        for (int i = 0; i < 3; i++) {
            if (i < recipe.requiredItems.Length && recipe.requiredItems[i] != null) {
                requiredItemImages[i].enabled = true;
                requiredItemImages[i].sprite = recipe.requiredItems[i].Icon;
                requiredItemNameLocalizers[i].SetKey(recipe.requiredItems[i].nameIdentifier);
                // Shows owned over the amount needed for a single craft.
                amountRequiredLabels[i].text = recipe.requiredItems[i].amountOwned + "/" + recipe.amountNeeded[i];

                // Integer division gives whole crafts; for example 7 owned and 3 needed gives 2.
                int maxItemBuyAmount = recipe.requiredItems[i].amountOwned / recipe.amountNeeded[i];
                // With ratios of 2 and 5 across two requirements, the cap becomes 2.
                slider.maxValue = Mathf.Min(slider.maxValue, maxItemBuyAmount);
            } else {
                requiredItemImages[i].enabled = false;
                requiredItemNameLocalizers[i].SetText("----");
                amountRequiredLabels[i].text = "--";
            }
        }

        // Adjust min and max accepted value
        if (slider.maxValue == 1) {
            // With a maximum of 1, a minimum of 1 would leave the slider with no range. Setting
            // the minimum to 0 and normalizedValue to 1 keeps the handle full at value 1.
            slider.minValue = 0;
            slider.normalizedValue = 1;
            addButton.interactable = false;
        } else {
            slider.minValue = 1;
            addButton.interactable = true;
        }

        maxAmountLabel.text = slider.maxValue.ToString();

        Show(); // Shows the popup
    }

    protected override void ConfirmActionPerformed()
    {
        // Confirm input goes through the button's onClick, so it runs the same ConfirmCraft
        // listener as a click.
        confirmButton.onClick?.Invoke();
    }

    private void ConfirmCraft()
    {
        Item item = recipe.outputItem;
        Item[] requiredItems = recipe.requiredItems;

        // The output is added before the inputs are removed.
        Inventory.Instance.AddItem(item, craftAmount);

        // Removes the items that are needed for crafting
        for (int i = 0; i < requiredItems.Length; i++)
            Inventory.Instance.RemoveItem(requiredItems[i], recipe.amountNeeded[i] * craftAmount);

        CraftingScreen.Instance.RecipeCrafted(recipe);

        Close();

        // Message
        MessagePopup.Instance.ShowMessage(craftAmount == 1 ? DCString.ItemCraftedKey.Localized() : DCString.ItemsCraftedKey.Localized(), PopUpMessageType.ItemCrafted);
    }

    private void IncreaseAmountCount()
    {
        // Setting slider.value clamps it to the slider's range and, when it changes, fires
        // onValueChanged, which also calls UpdateAmountCrafted. The explicit call repeats that
        // with the same value.
        float value = ++slider.value;
        UpdateAmountCrafted(value);
    }

    private void ReduceAmountCrafted()
    {
        float value = --slider.value;
        UpdateAmountCrafted(value);
    }

    private void UpdateAmountCrafted(float value)
    {
        // A slider value of 0, possible when minValue is 0, still gives a craftAmount of 1.
        craftAmount = (int)Mathf.Clamp(value, 1, slider.maxValue);
        craftAmountLabel.text = craftAmount.ToString();

        // The buttons' state comes from the raw value, not from the clamped craftAmount.
        removeButton.interactable = value > 1;
        addButton.interactable = value < slider.maxValue;

        // Update required amounts
        for (int requirementIndex = 0; requirementIndex < 3; requirementIndex++) {
            if (requirementIndex < recipe.requiredItems.Length && recipe.requiredItems[requirementIndex] != null) {
                // Shows owned over the total for the chosen amount; 7 owned, 3 needed and 2 crafts
                // give "7/6".
                amountRequiredLabels[requirementIndex].text = recipe.requiredItems[requirementIndex].amountOwned + "/" + (recipe.amountNeeded[requirementIndex] * craftAmount).ToString();
            }
        }
    }

    protected override void ShoulderActionPerformed(float value)
    {
        // Prevents the value from changing too much
        if (Mathf.Clamp(slider.value + value, 0, slider.maxValue) != slider.value)
        {
            slider.value += value;
            UpdateAmountCrafted(slider.value);
        }
    }
}
