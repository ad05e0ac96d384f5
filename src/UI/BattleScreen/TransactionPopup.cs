/*
 * A buy or sell popup for an item. Show sets the labels, the slider range and the start amount
 * from the item and the current Cogni. The slider, the add and remove buttons and the shoulder
 * input all go through UpdateTransactionAmount, which recalculates the total. Confirming closes
 * the popup and then moves Cogni and items in the inventory by that total.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TransactionPopup : StorePopupBase {
    private int itemAmount;
    private bool isBuying;
    private Item item;
    public Image itemImage;
    public TextMeshProUGUI itemAmountLabel;
    public TextMeshProUGUI transactionValue;
    public TextMeshProUGUI resultValue;
    public TextMeshProUGUI maxItemTransaction;

    public TextLocalizer itemNameLocalizer;
    public TextLocalizer confirmLocalizer;
    public TextLocalizer valueLabelLocalizer;
    public TextLocalizer resultLabelLocalizer;
    public TextLocalizer actionDescriptionLocalizer;

    public Button confirmButton;
    public Button closeButton;
    public Button addButton;
    public Button removeButton;

    [SerializeField]
    private Slider slider;

    /// <summary>
    /// Total cost or value for the current amount. UpdateTransactionAmount writes it and
    /// ConfirmTransaction reads it.
    /// </summary>
    private int transactionValueNum;

    protected override void AwakeInitialization() {
        base.AwakeInitialization();
        confirmButton.onClick.AddListener( ConfirmTransaction );
        closeButton.onClick.AddListener( ClosePopup );
        addButton.onClick.AddListener( IncreateTransactionAmount );
        removeButton.onClick.AddListener( ReduceTransactionAmount );
        slider.onValueChanged.AddListener( UpdateTransactionAmount );
    }

    public void Show( Item item, bool isBuying ) {
        this.isBuying = isBuying;
        this.item = item;

        itemImage.sprite = item.Icon;
        itemNameLocalizer.SetKey( item.nameIdentifier );
        itemAmountLabel.text = "1";
        itemAmount = 1;

        removeButton.interactable = false;
        // Changing slider.value calls the UpdateTransactionAmount listener, so the amount and
        // labels are also refreshed through that path.
        slider.value = 1;

        UpdateTransactionAmount( 1 );

        actionDescriptionLocalizer.SetKey( isBuying ? DCString.DeciperAmountKey : DCString.DisenchantAmountKey );
        resultLabelLocalizer.SetKey( isBuying ? DCString.RemainingCogniKey : DCString.TotalCogniKey );
        valueLabelLocalizer.SetKey( isBuying ? DCString.CogniCostKey : DCString.ValueKey );
        confirmLocalizer.SetKey( isBuying ? DCString.DeciperKey : DCString.DisenchantKey );

        transactionValue.text = ( isBuying ? item.buyPrice : item.sellValue ).ToString();
        // The result preview uses a single item. When buying it subtracts the price, and when
        // selling it adds the value.
        resultValue.text = ( Inventory.Instance.Cogni + ( isBuying ? -item.buyPrice : item.sellValue ) ).ToString();
        // When buying, the maximum is how many the player can afford. For example, 250 Cogni at a
        // price of 100 gives 2. When selling, the maximum is the amount owned.
        slider.maxValue = isBuying ? Mathf.FloorToInt( Inventory.Instance.Cogni / item.buyPrice ) : item.amountOwned;
        maxItemTransaction.text = slider.maxValue.ToString();
        // With a maximum of 1 or less, the slider and the add button are disabled.
        slider.interactable = slider.maxValue > 1;
        addButton.interactable = slider.maxValue > 1;
        // A maximum of 1 puts the slider at its full value. Otherwise it goes to its minimum.
        slider.normalizedValue = slider.maxValue == 1 ? 1 : 0;

        base.Show();
    }

    protected override void ConfirmActionPerformed() {
        // Runs the confirm button's listeners, so confirming by input takes the same path as a
        // click.
        confirmButton.onClick?.Invoke();
    }

    private void ConfirmTransaction() {
        // The popup closes before the inventory changes.
        Close();

        if ( isBuying ) {
            Inventory.Instance.Cogni -= transactionValueNum;
            Inventory.Instance.AddItem( item, itemAmount );
            MessagePopup.Instance.ShowMessage( itemAmount == 1
                ? DCString.TomeDecipheredKey.Localized()
                : DCString.TomesDecipheredKey.Localized(), PopUpMessageType.ScrollDeciphered );
            return;
        }

        Inventory.Instance.Cogni += transactionValueNum;
        Inventory.Instance.RemoveItem( item, itemAmount );
        MessagePopup.Instance.ShowMessage( DCString.TomeDisenchantedKey.Localized(),
            PopUpMessageType.ScrollDeciphered );
    }

    private void IncreateTransactionAmount() {
        // The slider setter clamps the value to its range and also calls the onValueChanged
        // listener.
        UpdateTransactionAmount( ++slider.value );
    }

    private void ReduceTransactionAmount() {
        UpdateTransactionAmount( --slider.value );
    }

    private void UpdateTransactionAmount( float value ) {
        // Values under 1 are raised to 1, so a transaction always covers at least one item.
        itemAmount = Mathf.FloorToInt( Mathf.Clamp( value, 1, value ) );
        addButton.interactable = value < slider.maxValue;
        removeButton.interactable = value > 1;

        if ( isBuying ) {
            // Buying shows the Cogni left after paying. Selling, below, shows the total after
            // receiving.
            transactionValueNum = item.buyPrice * itemAmount;
            transactionValue.text = transactionValueNum.ToString();
            resultValue.text = ( Inventory.Instance.Cogni - transactionValueNum ).ToString();
            return;
        }

        transactionValueNum = item.sellValue * itemAmount;
        transactionValue.text = transactionValueNum.ToString();
        resultValue.text = ( Inventory.Instance.Cogni + transactionValueNum ).ToString();
    }

    protected override void ShoulderActionPerformed( float value ) {
        // Moves only if clamping to 0 through max changes the value. For example, at 3 of 3, a
        // step of +1 clamps back to 3 and is ignored.
        if ( Mathf.Clamp( slider.value + value, 0, slider.maxValue ) != slider.value ) {
            slider.value += value;
            UpdateTransactionAmount( slider.value );
        }
    }
}
