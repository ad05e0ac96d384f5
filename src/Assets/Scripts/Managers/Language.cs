/*
 * Maps between the game's Language enum, Unity's SystemLanguage and short locale-code strings that
 * StringMap uses as field names in its JSON text data. A static constructor fills three lookups
 * once, before first use: a code-to-language dictionary, an array with a slot for every
 * SystemLanguage value, and an array of codes indexed by Language. It also exposes the list of all
 * Language values and the one with the highest number. StringMap uses these to size its
 * per-language text arrays and to wrap language cycling.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace pan
{

	public static class  LanguageExtension
	{

		/// <summary>
		/// Indexes localeCodes by the enum's integer value, so a value outside 0 to
		/// languages.Length-1 throws IndexOutOfRangeException. A Language with no case in the
		/// constructor switch returns null.
		/// </summary>
		public static string LocaleCode(this Language lang)
		{
			return localeCodes[(int)lang];
		}
		/// <summary>
		/// An unknown code leaves lang at its default, the enum member with value 0, instead of
		/// failing. A null code throws from the dictionary, and matching is case-sensitive, so
		/// "en-us" is not found.
		/// </summary>
		public static Language LocaleCodeLanguage(string localeCode)
		{
			Language lang;
			LanguageExtension.localeCodeLanguages.TryGetValue(localeCode, out lang);
			return lang;
		}
		/// <summary>
		/// Every SystemLanguage value has a slot, so this lookup never misses; any language without
		/// its own case resolves to English.
		/// </summary>
		public static Language ToLanguage(this SystemLanguage lang)
		{
			return LanguageExtension.systemLanguages[(int)lang];
		}

		static LanguageExtension()
		{
			Dictionary<string, Language> dictionary = new Dictionary<string, Language>();
			dictionary.Add("EN-US", Language.English);
			dictionary.Add("PT-BR", Language.Portuguese);
			dictionary.Add("ZH-CN", Language.ChineseSimplified);
			dictionary.Add("ZH-TW", Language.ChineseTraditional);
			dictionary.Add("DE", Language.German);
			dictionary.Add("F", Language.French);
			dictionary.Add("I", Language.Italian);
			dictionary.Add("S", Language.Spanish);
			dictionary.Add("TR", Language.Turkish);
			dictionary.Add("RU", Language.Russian);
			dictionary.Add("PL", Language.Polish);
			dictionary.Add("TH", Language.Thai);
			dictionary.Add("KO", Language.Korean);
			dictionary.Add("JA", Language.Japanese);
			LanguageExtension.localeCodeLanguages = dictionary;
			// The length is the largest SystemLanguage value plus one, so any SystemLanguage cast
			// to int is a valid index even if the enum has gaps.
			LanguageExtension.systemLanguages = new Language[(int)System.Linq.Enumerable.Max<SystemLanguage>((IEnumerable<SystemLanguage>)System.Linq.Enumerable.Cast<SystemLanguage>(((IEnumerable)Enum.GetValues(typeof(SystemLanguage)))))+ 1];
			LanguageExtension.languages = (Enum.GetValues(typeof(Language)) as Language[]);
			// Enum.GetValues returns members sorted by their underlying number, so this is the
			// member with the highest value.
			LanguageExtension.lastLanguage = LanguageExtension.languages[LanguageExtension.languages.Length - 1];
			foreach (SystemLanguage key in (Enum.GetValues(typeof(SystemLanguage)) as SystemLanguage[]))
			{
				// Both Chinese and ChineseSimplified map to ChineseSimplified here.
				switch (key)
				{
				case SystemLanguage.Russian:
					   LanguageExtension.systemLanguages[(int)key] = Language.Russian;
					   break;

                case SystemLanguage.Italian:
					   LanguageExtension.systemLanguages[(int)key] = Language.Italian;
					   break;

                case SystemLanguage.German:
					   LanguageExtension.systemLanguages[(int)key] = Language.German;
					   break;

                case SystemLanguage.Japanese:
					   LanguageExtension.systemLanguages[(int)key] = Language.Japanese;
					   break;

                case SystemLanguage.Korean:
					   LanguageExtension.systemLanguages[(int)key] = Language.Korean;
					   break;

                case SystemLanguage.Portuguese:
					   LanguageExtension.systemLanguages[(int)key] = Language.Portuguese;
					   break;

                case SystemLanguage.Chinese:
					   LanguageExtension.systemLanguages[(int)key] = Language.ChineseSimplified;
					   break;

                case SystemLanguage.ChineseSimplified:
					   LanguageExtension.systemLanguages[(int)key] = Language.ChineseSimplified;
					   break;

                case SystemLanguage.ChineseTraditional:
					   LanguageExtension.systemLanguages[(int)key] = Language.ChineseTraditional;
					   break;

                case SystemLanguage.Spanish:
					   LanguageExtension.systemLanguages[(int)key] = Language.Spanish;
					   break;

                case SystemLanguage.Thai:
					   LanguageExtension.systemLanguages[(int)key] = Language.Thai;
					   break;

                case SystemLanguage.Turkish:
					   LanguageExtension.systemLanguages[(int)key] = Language.Turkish;
					   break;

                case SystemLanguage.Polish:
					   LanguageExtension.systemLanguages[(int)key] = Language.Polish;
					   break;

                case SystemLanguage.French:
					   LanguageExtension.systemLanguages[(int)key] = Language.French;
					   break;

                default:
					   LanguageExtension.systemLanguages[(int)key] = Language.English;
					   break;
				}
			}
			// These codes must stay identical to the dictionary keys above so that LocaleCode and
			// LocaleCodeLanguage round-trip.
			LanguageExtension.localeCodes = new string[LanguageExtension.languages.Length];
			foreach (Language language in LanguageExtension.languages)
			{
				switch (language)
				{
				case Language.French:
					   LanguageExtension.localeCodes[(int)language] = "F";
					   break;

                case Language.Italian:
					   LanguageExtension.localeCodes[(int)language] = "I";
					   break;

                case Language.German:
					   LanguageExtension.localeCodes[(int)language] = "DE";
					   break;

                case Language.English:
					   LanguageExtension.localeCodes[(int)language] = "EN-US";
					   break;

                case Language.Japanese:
					   LanguageExtension.localeCodes[(int)language] = "JA";
					   break;

                case Language.Korean:
					   LanguageExtension.localeCodes[(int)language] = "KO";
					   break;

                case Language.Spanish:
					   LanguageExtension.localeCodes[(int)language] = "S";
					   break;

                case Language.Portuguese:
					   LanguageExtension.localeCodes[(int)language] = "PT-BR";
					   break;

                case Language.ChineseSimplified:
					   LanguageExtension.localeCodes[(int)language] = "ZH-CN";
					   break;

                case Language.ChineseTraditional:
					   LanguageExtension.localeCodes[(int)language] = "ZH-TW";
					   break;

                case Language.Turkish:
					   LanguageExtension.localeCodes[(int)language] = "TR";
					   break;

                case Language.Russian:
					   LanguageExtension.localeCodes[(int)language] = "RU";
					   break;

                case Language.Polish:
					   LanguageExtension.localeCodes[(int)language] = "PL";
					   break;

                case Language.Thai:
					   LanguageExtension.localeCodes[(int)language] = "TH";
					   break;
				}
			}
		}

		private static Dictionary<string, Language> localeCodeLanguages;

		private static Language[] systemLanguages;

		private static string[] localeCodes;

		/// <summary>
		/// Public and mutable. TextData and StringMap read its length as the number of supported
		/// languages.
		/// </summary>
		public static Language[] languages;

		public static Language lastLanguage;
	}

}
