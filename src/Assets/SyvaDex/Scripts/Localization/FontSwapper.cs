/*
 * Applies a language-specific TextMeshPro font and material to one label. OnEnable takes the
 * language from LocalizationManager, or from the system language when no manager exists.
 * UpdateFont also runs on every UpdateLanguageFont broadcast, which Awake registers for. The
 * material variant comes from fontType through LanguageFontDataAsset.GetMaterial, and the stored
 * fontStyle is reapplied after each swap.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FontSwapper : MonoBehaviour
{
	public enum FontType
	{
		Normal,
		Shadowed,
		Outlined
	}

	[SerializeField]
	private TextMeshProUGUI textComponent;

	[SerializeField]
	private LanguageFontDataAsset defaultData;

	[SerializeField]
	private LanguageFontDataAsset chineseData;

	[SerializeField]
	private LanguageFontDataAsset japaneseData;

	[SerializeField]
	private LanguageFontDataAsset russianData;

	[SerializeField]
	private FontType fontType;

	[SerializeField]
	private FontStyles fontStyle;

	/// <summary>
	/// When true, OnValidate forces fontType to Shadowed; when false, fontType keeps its inspector
	/// value.
	/// </summary>
	public bool isShadowed = true;

	private void Awake()
	{
		if (textComponent == null)
		{
			textComponent = GetComponent<TextMeshProUGUI>();
		}
		AbstractMessenger<SystemMessages>.AddHandler<Language>(SystemMessages.UpdateLanguageFont, UpdateFont);
	}

	private void OnEnable()
	{
		// Unmatched system languages stay on English.
		Language language = Language.EN;
		if (LocalizationManager.Instance)
		{
			language = LocalizationManager.Instance.language;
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
		UpdateFont(language);
	}

	private void OnDestroy()
	{
		AbstractMessenger<SystemMessages>.RemoveHandler<Language>(SystemMessages.UpdateLanguageFont, UpdateFont);
	}

	private void UpdateFont(Language language)
	{
		switch (language)
		{
		case Language.CHIN:
			textComponent.font = chineseData.FontAsset;
			textComponent.fontSharedMaterial = chineseData.GetMaterial(fontType);
			break;
		case Language.RUS:
			textComponent.font = russianData.FontAsset;
			textComponent.fontSharedMaterial = russianData.GetMaterial(fontType);
			break;
		case Language.JP:
			textComponent.font = japaneseData.FontAsset;
			textComponent.fontSharedMaterial = japaneseData.GetMaterial(fontType);
			break;
		case Language.EN:
		case Language.GER:
		// English, German, Portuguese and any other value share the default font data.
		default:
			textComponent.font = defaultData.FontAsset;
			textComponent.fontSharedMaterial = defaultData.GetMaterial(fontType);
			break;
		}
		// The saved style, which OnValidate captures from the label, is set after every swap.
		textComponent.fontStyle = fontStyle;
	}

	/// <summary>
	/// Editor callback; overwrites textComponent and fontStyle from this object's own label,
	/// replacing any other assigned component.
	/// </summary>
	private void OnValidate()
	{
		textComponent = GetComponent<TextMeshProUGUI>();
		fontStyle = textComponent.fontStyle;
		if (isShadowed)
		{
			fontType = FontType.Shadowed;
		}
	}
}
