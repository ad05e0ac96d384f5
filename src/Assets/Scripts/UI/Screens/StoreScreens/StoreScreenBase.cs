/*
 * Shared base for store screens built on SelectablesScreen. The displayed cogni follows the
 * inventory through the InventoryCogniChanged message and is also refreshed on every Show. The
 * class also shows and hides a localized tip. Closing plays a sound, deactivates every listed
 * entry and resumes dialogue when a dialogue state is active.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public abstract class StoreScreenBase<T> : SelectablesScreen<T> where T : Selectable
{
    #region INSPECTOR VARIABLES
    [SerializeField] protected AudioClip closeClip;
    [SerializeField] protected TextMeshProUGUI tipText;
    [SerializeField] protected TextMeshProUGUI cogniValue;
    [SerializeField] protected GameObject tipGroup;
    [SerializeField] protected GameObject cogniGroup;
    [SerializeField] protected Button closeButton;
    [SerializeField] protected ScrollRectToSliderValue rectToSlider;
    [SerializeField] protected T buttonPrefab;
    #endregion

    #region INITIALIZATION
    protected override void AwakeInitialization()
    {
        tipText.text = "";
        closeButton.onClick.AddListener(() => Close());
        tipGroup.SetActive(false);
        // This handler is removed again in OnDestroy.
        AbstractMessenger<SystemMessages>.AddHandler<int>(SystemMessages.InventoryCogniChanged, UpdateCogniText);
    }
    public override void Show()
    {
        base.Show();
        // Refreshing on Show covers cogni changes made while the screen was closed, if the message
        // did not already update it.
        UpdateCogniText(Inventory.Instance.Cogni);
    }
    #endregion

    #region TERMINATION
    public override bool Close()
    {
        AudioManager.PlayClip(closeClip);
        // Entries are deactivated, not destroyed, so they remain under the container.
        for (int i = 0; i < selectablesContainer.childCount; i++)
        {
            selectablesContainer.GetChild(i).gameObject.SetActive(false);
        }
        base.Close();
        // When the game states include Dialogue, closing the store tells the dialogue to continue.
        if (GameManager.States.Contains(GameState.Dialogue))
        {
            AbstractMessenger<DialogueMessages>.Broadcast(DialogueMessages.ContinueDialogue);
        }
        lastSelected = null;
        // Always returns true, whatever base.Close returned.
        return true;
	}
    #endregion

    #region SCREEN FUNCTIONS
    public void SetTip(string key)
    {
        tipText.text = LocalizationManager.GetString(key);
        tipGroup.SetActive(true);
    }
    /// <summary>
    /// Virtual, so a derived store can display cogni differently.
    /// </summary>
    protected virtual void UpdateCogniText(int cogni)
    {
        cogniValue.text = cogni.ToString();
    }
    public void HideTip()
    {
        tipGroup.SetActive(false);
    }
	protected override void OnDestroy()
	{
        base.OnDestroy();
		AbstractMessenger<SystemMessages>.RemoveHandler<int>(SystemMessages.InventoryCogniChanged, UpdateCogniText);
	}
	#endregion
}
