/*
 * Loads a JSON text resource into a table from keys to translations and serves strings for the
 * current language. Awake claims the singleton, parses the file, and flattens its nested groups
 * into an array of TextData rows plus a dictionary from each key to its row index. While the
 * static firstSet flag is false, Awake also picks a language from the system language.
 * UpdateLanguage notifies every registered StringMapComponent through OnTranslate, and the
 * language setter raises onLanguageChanged when the value is in range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

namespace pan
{
	[Serializable]
	public class TextData {
		/// <summary>
		/// Sized from LanguageExtension when the row is created, with one slot per Language indexed
		/// by the enum's integer value.
		/// </summary>
		private string[] texts = new string[LanguageExtension.languages.Length];

		public String this[Language lang]
		{
		  get { return this[(int)lang]; }
		  set { this[(int)lang] = value; }
		}
		public String this[int lang]
		{
		  get { return texts[lang]; }
		  set { texts[lang] = value; }
		}
	}

	public class StringMap : MonoBehaviour
	{
		/// <summary>
		/// Static, so the chosen language outlives scene loads and is shared by all instances.
		/// </summary>
		private static Language _language = Language.English;
		private static bool firstSet=false;
		/// <summary>
		/// Components register here through AddPiece and RemovePiece, and UpdateLanguage walks this
		/// list.
		/// </summary>
		private static List<StringMapComponent> pieces = new List<StringMapComponent>();

		public string jsonFileAddress = "Textdata";
		public static Action onLanguageChanged;

		public static StringMap instance;
		Dictionary<string, int> textDataDic;
		TextData[] textDataList;

		private JSONNode jsonData;

		public Font standardFont;
		public FontData fontData;

		private static Language language
		{
			
			get => _language;
			// The value is always stored, but listeners fire only when it lies between 0 and
			// lastLanguage.
			set
			{
				_language = value;
				if ((int) value < 0 || (int) value > (int) LanguageExtension.lastLanguage)
					return;
				var changed = onLanguageChanged;
				if (changed == null)
					return;
				changed();
			}
		}

		public static bool IsContraryDirectionWriting()
		{
			return language == Language.Thai;
		}

		private void Awake()
		{
			// A second StringMap disables itself and builds no table, so static lookups keep using
			// the first one's data.
			if (instance)
			{
				enabled = false;
				return;
			} 
			instance = this;
		 
			loadJson();

			//creates the data structure
			var jsonNodesSize = getJsonNodesSize();
			textDataList = new TextData[jsonNodesSize];
			textDataDic = new Dictionary<string, int>();
			int i = 0, j = 0;
		   
			// Expects an array of groups, each an array of entries whose first item is the key,
			// with one field per locale code. For example, group 0 with 3 entries and group 1 with
			// 2 gives rows 0 to 4. A key repeated anywhere makes Dictionary.Add throw.
			while (jsonData[i] != null)
			{
				var position = 0;
				while (jsonData[i][position] != null)
				{
					textDataDic.Add((string)jsonData[i][position][0], j);
					textDataList[j] = new TextData();
					foreach (var lang in LanguageExtension.languages)
						textDataList[j][lang] = (string)jsonData[i][position][lang.LocaleCode()];

					position++;
					j++;
				}
				i++;
			}

			 if (!firstSet)
			 {

				// Unlike SetLanguageBySystem, this covers fewer languages and maps
				// ChineseTraditional to ChineseSimplified. Any other system language keeps the
				// English default.
				if ( Application.systemLanguage== SystemLanguage.English)
				{
					SetLanguage(Language.English);
				}
				else if ( Application.systemLanguage== SystemLanguage.Portuguese)
				{
					SetLanguage(Language.Portuguese);
				}
				else if ( Application.systemLanguage == SystemLanguage.Russian)
				{
					SetLanguage(Language.Russian);
				}
				else if ( Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.ChineseTraditional)
				{
                    SetLanguage(Language.ChineseSimplified);
				}
				else if (Application.systemLanguage == SystemLanguage.Japanese)
				{
					SetLanguage(Language.Japanese);
				}
				else if ( Application.systemLanguage == SystemLanguage.German)
				{
					SetLanguage(Language.German);
				}
				firstSet = true;
			   
			}
		}

		/// <summary>
		/// Walks the same nesting as Awake to count the entries, so the row array can be allocated
		/// before it is filled.
		/// </summary>
		int  getJsonNodesSize()
		{
           int i = 0, j = 0;
		   
			while (jsonData[i] != null)
			{
				var position = 0;
				while (jsonData[i][position] != null)
				{
					position++;
					j++;
				}
				i++;
			}

			return j;
		}

        void loadJson()
		{
			// Throws NullReferenceException if no resource exists at jsonFileAddress.
			var textAsset = Resources.Load(jsonFileAddress).ToString();
			jsonData = JSON.Parse(textAsset.Trim());

			int i = 0;
			while (jsonData[0][i] != null)
			{
				i++;
			}
		}

		internal List<string> GetLookupListFor(string v)
		{
			var items = new List<string> ();
			// Collects consecutive numbered keys starting at 0 and stops at the first gap: with
			// tip0, tip1 and tip3 defined, "tip" yields tip0 and tip1.
			for (var i=0; instance.textDataDic.ContainsKey (v+i); ++i) {
				items.Add (v + i);
			}
			return  items ;
		}

		internal static void UpdateTextField (Text txt, string str)
		{
			txt.text = str;
			UpdateTextField (txt);
		}

		internal static void UpdateTextField (Text txt)
		{
			IsContraryDirectionWriting();
		}

		internal static int GetLanguageIndex ()
		{
			return (int)language;
		}

		public static Language GetLanguage ()
		{
			return language;
		}

		public static void SetLanguage (Language lang)
		{
			UpdateLanguage (lang);
		}

		public static void SetLanguage (SystemLanguage lang)
		{
			UpdateLanguage (lang.ToLanguage ());
		}

		public void jumpToNextLanguage (bool next)
		{
			Language lang = language;
			if (next) {
				// Wraps past the end to English and below 0 to lastLanguage. Assigning language
				// directly raises onLanguageChanged but does not call OnTranslate on the
				// registered pieces.
				lang=lang+1;
				if ((int)lang >= LanguageExtension.languages.Length)
					lang = Language.English;
			} else {
				lang=lang-1;
				if ((int)lang < 0)
					lang = LanguageExtension.lastLanguage;
			}
			language = lang;
		}

		public void SetLanguageIndexByGeneralManager (int langIndex)
		{
			var old = language;
			// langIndex follows the order of Enum.GetValues, and a value out of range throws
			// IndexOutOfRangeException.
			language = (Enum.GetValues(typeof(Language)) as Language[])[langIndex];
		}

		public static void UpdateLanguage (Language lang)
		{
			// The language is set before the loop so every piece reads the new value. A piece that
			// adds or removes itself during OnTranslate changes the list inside the foreach, which
			// throws InvalidOperationException.
			language = lang;
			foreach (var piece in pieces) {
				piece.OnTranslate ();
			}
		}

		internal static string getText(string key)
		{
			// Returns marker strings instead of throwing: "instance null" before any StringMap has
			// woken, "Arg Null" for a null key, and the key with a leading * when the key is
			// unknown.
			if (instance == null)
			{
				return "instance null";
			}

			if (key == null)
				return "Arg Null";

			if (instance.textDataDic.ContainsKey(key))
				return instance.textDataList[instance.textDataDic[key]][language];
			else
				return "*"+key;
		}

		internal static void SetLanguageBySystem()
		{
			// Falls back to English for any system language not listed, and maps both Chinese and
			// ChineseTraditional to ChineseTraditional.
			if ( Application.systemLanguage == SystemLanguage.Portuguese) {
				SetLanguage (Language.Portuguese);
			} else if ( Application.systemLanguage == SystemLanguage.German) {
				SetLanguage (Language.German);
			} else if ( Application.systemLanguage == SystemLanguage.ChineseSimplified) {
				  SetLanguage(Language.ChineseSimplified);
   
			} else if ( Application.systemLanguage == SystemLanguage.Italian) {
				SetLanguage (Language.Italian);
			} else if ( Application.systemLanguage == SystemLanguage.Russian) {
				SetLanguage (Language.Russian);
			} else if ( Application.systemLanguage == SystemLanguage.Chinese|| Application.systemLanguage == SystemLanguage.ChineseTraditional) {
				SetLanguage (Language.ChineseTraditional);
			} else if ( Application.systemLanguage == SystemLanguage.Thai) {
				SetLanguage (Language.Thai);
			} else if ( Application.systemLanguage == SystemLanguage.Spanish) {
				SetLanguage (Language.Spanish);
			} else if ( Application.systemLanguage == SystemLanguage.Japanese) {
				SetLanguage (Language.Japanese);
			} else if ( Application.systemLanguage == SystemLanguage.Korean) {
				SetLanguage (Language.Korean);
			} else if ( Application.systemLanguage == SystemLanguage.Polish) {
				SetLanguage (Language.Polish);
			} else if ( Application.systemLanguage == SystemLanguage.French) {
				SetLanguage (Language.French);
			} else if ( Application.systemLanguage == SystemLanguage.Turkish) {
				SetLanguage (Language.Turkish);
			} else {
				SetLanguage (Language.English);
			}
		}

		internal static void AddPiece(StringMapComponent stringMapComponent)
		{
			pieces.Add(stringMapComponent);
		}

		internal static void RemovePiece(StringMapComponent stringMapComponent)
		{
			pieces.Remove(stringMapComponent);
		}
	}
}
