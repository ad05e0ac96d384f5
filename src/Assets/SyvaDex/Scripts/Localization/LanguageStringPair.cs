/*
 * Serializable pairing of one language with its translated text for a key.
 */
using System;

[Serializable]
public class LanguageStringPair
{
	public Language language;

	public string value;

	public LanguageStringPair(Language language, string value)
	{
		this.language = language;
		this.value = value;
	}
}
