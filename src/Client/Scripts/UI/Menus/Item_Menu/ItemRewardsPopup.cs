/*
 * Shows the items just received, adds them to the inventory and hands control back through a
 * callback when closed. ShowItemRewards builds one ItemButton per reward and relies on
 * StartInitialization having cached the inventory. Close clears the buttons, runs the stored
 * continuation and closes the screen, but only while isOpen is set.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ItemRewardsPopup : ScreenBase
{
    public static ItemRewardsPopup Instance;

    public bool isOpen = false;
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Transform itemsContainer;
    [SerializeField]
    private AudioClip itemsReceivedClip;

    System.Action OnContinue;
    private Inventory inventory;

    protected override void AwakeInitialization()
    {
        Instance = this;

        closeButton.onClick.AddListener(CloseButton);
    }

    protected override void StartInitialization()
    {
        inventory = Inventory.Instance;
    }

    public void ShowItemRewards(ItemReward[] rewards, System.Action OnContinue)
    {
        this.OnContinue = OnContinue;
        AudioManager.PlayClip(itemsReceivedClip, true);
        for (int i = 0; i < rewards.Length; i++)
        {
            ItemReward reward = rewards[i];
            // Rewards without an item get neither a button nor an inventory entry.
            if (reward.item == null)
            {
                continue;
            }
            ItemButton itemButton = Instantiate(ResourcesLibrary.Instance.itemButtonTemplate, itemsContainer);
            itemButton.SetItemReward(reward, true);
            // Mirrors the doubling that SetItemReward displays, so the amount added matches the
            // amount shown.
            if (GameManager.IsStoryMode && reward.item.canBeStoryDoubled)
            {
                inventory.AddItem(reward.item, reward.amount * 2);
            }
            else
            {
                inventory.AddItem(reward.item, reward.amount);
            }
        }

        Show();

        isOpen = true;
    }

    private IEnumerator DelayedActive()
    {
        yield return null;
        isOpen = true;
    }

    private void ClearButtons()
    {
        for (int i = 0; i < itemsContainer.childCount; i++)
        {
            Destroy(itemsContainer.GetChild(i).gameObject);
        }
    }

    #region Close
    public override bool Close()
    {
        if (!isOpen)
        {
            return false;
        }
        // Cleared before the callback runs, so a second Close from the callback or the button
        // returns false instead of repeating the close.
        isOpen = false;
        ClearButtons();
        OnContinue?.Invoke();
        return base.Close();
    }

    private void CloseButton()
    {
        if (!isOpen)
        {
            return;
        }
        Close();
    }
    #endregion
}
