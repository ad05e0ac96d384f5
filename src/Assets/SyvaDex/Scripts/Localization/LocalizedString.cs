/*
 * A key with its translations per language. GetString returns the first pair matching the
 * language, else "Not Found:" followed by the key; the constructor seeds one pair, English by
 * default.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class LocalizedString
{
	public string key;

	public List<LanguageStringPair> languageStringPairs = new List<LanguageStringPair>();

	public LocalizedString(string key, string value, Language language = Language.EN)
	{
		this.key = key;
		languageStringPairs.Add(new LanguageStringPair(language, value));
	}

	public string GetString(Language language)
	{
		LanguageStringPair languageStringPair = languageStringPairs.Find((LanguageStringPair lsp) => lsp.language == language);
		if (languageStringPair != null)
		{
			return languageStringPair.value;
		}
		return "Not Found:" + key;
	}
}
