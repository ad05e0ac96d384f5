/*
 * Loads every localized string for one language into a key-to-text table and answers lookups
 * through static helpers. Awake keeps only the first instance, picks the language from the saved
 * preference or the system language, and loads it. LoadLanguage refills the table from the
 * Localization asset and then from all DialogueLines assets, and sets the matching pan.StringMap
 * language. It then broadcasts LocalizationChanged and UpdateLanguageFont so labels and fonts
 * refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalizationManager : MonoBehaviour
{
	public static LocalizationManager Instance;

	public Language language;

	/// <summary>
	/// Holds only the current language's text and is rebuilt from scratch on every LoadLanguage.
	/// </summary>
	private Dictionary<string, string> localizedStrings = new Dictionary<string, string>();

	private const string languagePrefsKey = "Language";

	private const string localizationAssetPath = "Localization";

	private const string dialogueLinesPath = "DialogueLines";

	private void Awake()
	{
		// A later copy destroys its whole GameObject at once and skips loading, leaving the first
		// instance in charge.
		if (Instance != null)
		{
			UnityEngine.Object.DestroyImmediate(base.gameObject);
			return;
		}
		Instance = this;
		SetLanguageAsSytemDefault();
		LoadLanguage(language);
	}

	/// <summary>
	/// The saved preference wins; without it the system language is mapped, and an unmatched one
	/// leaves language at its serialized value.
	/// </summary>
	private void SetLanguageAsSytemDefault()
	{
		if (global::pan.PlayerPrefs.HasKey("Language"))
		{
			language = (Language)global::pan.PlayerPrefs.GetInt("Language", 0);
		}
		else if (Application.systemLanguage == SystemLanguage.English)
		{
			language = Language.EN;
		}
		else if (Application.systemLanguage == SystemLanguage.Portuguese)
		{
			language = Language.PT;
		}
		else if (Application.systemLanguage == SystemLanguage.German)
		{
			language = Language.GER;
		}
		else if (Application.systemLanguage == SystemLanguage.Japanese)
		{
			language = Language.JP;
		}
		else if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
		{
			language = Language.CHIN;
		}
		else if (Application.systemLanguage == SystemLanguage.ChineseSimplified)
		{
			language = Language.CHIN;
		}
		else if (Application.systemLanguage == SystemLanguage.Russian)
		{
			language = Language.RUS;
		}
	}

	/// <summary>
	/// Requires Instance. Missing keys are logged and fall back to the text after the last slash:
	/// "UI/START" gives "START", and a key with no slash is returned whole because LastIndexOf
	/// gives -1.
	/// </summary>
	public static string GetString(string stringKey)
	{
		if (Instance.localizedStrings.TryGetValue(stringKey, out var value))
		{
			return value;
		}
		UnityEngine.Debug.Log("Could not find the localized string for " + stringKey);
		return stringKey.Substring(stringKey.LastIndexOf("/") + 1);
	}

	/// <summary>
	/// The key is built from the enum name in upper case under STATUS/NAME/.
	/// </summary>
	public static string GetStatusEffectName(StatusEffectType type)
	{
		return GetString("STATUS/NAME/" + type.ToString().ToUpper());
	}

	public static string GetStatusEffectNameKey(StatusEffectType type)
	{
		return "STATUS/NAME/" + type.ToString().ToUpper();
	}

	public static string GetStatusEffectDescriptionKey(StatusEffectType type)
	{
		return "STATUS/DESC/" + type.ToString().ToUpper();
	}

	public static string GetStatusEffectDescription(StatusEffectType type)
	{
		return GetString("STATUS/DESC/" + type.ToString().ToUpper());
	}

	public static string GetForcedMovementKey(MovementType movementType)
	{
		return "UI/" + movementType.ToString().ToUpper();
	}

	public string GetLanguagePrefsKey()
	{
		return "Language";
	}

	public void LoadLaguageFromSavedOptions()
	{
		SetLanguageAsSytemDefault();
		if (global::pan.PlayerPrefs.HasKey("Language"))
		{
			language = (Language)global::pan.PlayerPrefs.GetInt("Language", 0);
		}
		LoadLanguage(language);
	}

	/// <summary>
	/// Strings go in before dialogues, and the first copy of a key wins, so the Localization asset
	/// overrides dialogue entries that have the same key.
	/// </summary>
	public void LoadLanguage(Language language)
	{
		this.language = language;
		localizedStrings.Clear();
		LoadStrings();
		LoadDialogues();
		if (language == Language.EN)
		{
			global::pan.StringMap.SetLanguage(global::pan.Language.English);
		}
		else if (language == Language.PT)
		{
			global::pan.StringMap.SetLanguage(global::pan.Language.Portuguese);
		}
		else if (language == Language.RUS)
		{
			global::pan.StringMap.SetLanguage(global::pan.Language.Russian);
		}
		else if (language == Language.CHIN)
		{
			global::pan.StringMap.SetLanguage(global::pan.Language.ChineseSimplified);
		}
		else if (language == Language.JP)
		{
			global::pan.StringMap.SetLanguage(global::pan.Language.Japanese);
		}
		else if (language == Language.GER)
		{
			global::pan.StringMap.SetLanguage(global::pan.Language.German);
		}
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.LocalizationChanged);
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.UpdateLanguageFont, language);
	}

	private void LoadStrings()
	{
		foreach (LocalizedString localizedString in Resources.Load<Localization>("Localization").localizedStrings)
		{
			TryToAddString(localizedString);
		}
	}

	private void LoadDialogues()
	{
		// Duplicate keys in dialogue assets are skipped, and the owning asset is logged.
		DialogueLines[] array = Resources.LoadAll<DialogueLines>("DialogueLines");
		foreach (DialogueLines dialogueLines in array)
		{
			foreach (LocalizedString localizedString in dialogueLines.localizedStrings)
			{
				if (!TryToAddString(localizedString))
				{
					UnityEngine.Debug.Log(dialogueLines);
				}
			}
		}
	}

	/// <summary>
	/// Stores the text for the current language only; a key lacking that translation gets "Not
	/// Found:" plus the key, so GetString's slash fallback applies only to keys absent from every
	/// asset.
	/// </summary>
	private bool TryToAddString(LocalizedString localizedString)
	{
		if (localizedStrings.ContainsKey(localizedString.key))
		{
			return false;
		}
		localizedStrings.Add(localizedString.key, localizedString.GetString(language));
		return true;
	}
}
