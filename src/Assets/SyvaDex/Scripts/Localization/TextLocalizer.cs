/*
 * Keeps a TextMeshPro label in step with a localization key, looking the key up on Start, on
 * SetKey and on every LocalizationChanged broadcast. SetText and ClearText drop the key, so later
 * language changes leave that text alone.
 */
using TMPro;
using UnityEngine;

[DisallowMultipleComponent]
public class TextLocalizer : MonoBehaviour
{
	[LocalizationKey]
	[SerializeField]
	private string key = string.Empty;

	[SerializeField]
	private bool addColon;

	[SerializeField]
	private TextMeshProUGUI textComponent;

	public string Key => key;

	public string LocalizedText => textComponent.text;

	public TextMeshProUGUI TextComponent => textComponent;

	private void Awake()
	{
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.LocalizationChanged, UpdateText);
	}

	private void Start()
	{
		if (!string.IsNullOrEmpty(key))
		{
			UpdateText();
		}
	}

	private void OnDestroy()
	{
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.LocalizationChanged, UpdateText);
	}

	public void SetKey(string key)
	{
		this.key = key;
		UpdateText();
	}

	public void SetText(string text)
	{
		textComponent.text = text;
		key = string.Empty;
	}

	public void ClearText()
	{
		textComponent.text = string.Empty;
		key = string.Empty;
	}

	/// <summary>
	/// Without a LocalizationManager the old text is kept; the colon is appended before literal
	/// backslash-n pairs become line breaks.
	/// </summary>
	private void UpdateText()
	{
		if (string.IsNullOrEmpty(key))
		{
			textComponent.text = string.Empty;
			return;
		}
		if (LocalizationManager.Instance == null)
		{
			return;
		}
		string text = LocalizationManager.GetString(key);
		if (addColon)
		{
			text += ":";
		}
		text = text.Replace("\\n", "\n");
		textComponent.text = text;
	}

	/// <summary>
	/// Editor normalisation: underscores become slashes first, then spaces and percent signs become
	/// underscores, so "UI MENU_START" becomes "UI_MENU/START".
	/// </summary>
	private void OnValidate()
	{
		key = key.Replace("_", "/");
		textComponent = GetComponent<TextMeshProUGUI>();
		key = key.Replace(" ", "_");
		key = key.Replace("%", "_");
	}
}
