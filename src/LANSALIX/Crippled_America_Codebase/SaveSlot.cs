/*
 * Shows one save slot's date, playtime, location and play mode, or dashes when the slot has no
 * data. Submit and pointer click both invoke the OnClick callback given to SetSaveData and pass
 * this slot, so keyboard, gamepad and mouse selection behave the same.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SaveSlot : Selectable, ISubmitHandler, IEventSystemHandler, IPointerClickHandler
{
	[NonSerialized]
	private SaveData saveData;

	[SerializeField]
	private TextMeshProUGUI dateText;

	[SerializeField]
	private TextMeshProUGUI playtimeText;

	[SerializeField]
	private TextLocalizer locationLocalizer;

	[SerializeField]
	private TextLocalizer modeLocalizer;

	public Action<SaveSlot> OnClick;

	public SaveData SaveData => saveData;

	/// <summary>
	/// The callback is stored even when savedGame is null, so empty slots are still clickable.
	/// Story mode takes precedence over hard mode, and hard mode over normal.
	/// </summary>
	public void SetSaveData(SaveData savedGame, Action<SaveSlot> OnClick)
	{
		this.OnClick = OnClick;
		saveData = savedGame;
		if (saveData != null)
		{
			dateText.text = savedGame.dateString;
			playtimeText.text = savedGame.playTimeString;
			locationLocalizer.SetKey(savedGame.savedLocationNameKey);
			if (savedGame.isStoryMode)
			{
				modeLocalizer.SetKey("UI/STORYPLAYMODE");
			}
			else if (savedGame.isHardMode)
			{
				modeLocalizer.SetKey("UI/HARDPLAYMODE");
			}
			else
			{
				modeLocalizer.SetKey("UI/NORMALPLAYMODE");
			}
		}
		else
		{
			dateText.SetText("----", syncTextInputBox: true);
			playtimeText.SetText("----", syncTextInputBox: true);
			locationLocalizer.SetText("----");
			modeLocalizer.SetText("----");
		}
	}

	public void OnSubmit(BaseEventData eventData)
	{
		// A slot that was never given data has no callback, so nothing happens.
		OnClick?.Invoke(this);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		OnSubmit(eventData);
	}
}
