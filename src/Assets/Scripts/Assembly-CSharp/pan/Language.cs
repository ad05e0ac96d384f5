/*
 * Fourteen language names numbered 0 to 13, separate from the global Language enum.
 */
namespace pan
{
	public enum Language
	{
		English,
		Portuguese,
		ChineseSimplified,
		ChineseTraditional,
		German,
		French,
		Italian,
		Spanish,
		Turkish,
		Russian,
		Polish,
		Thai,
		Korean,
		Japanese
	}
}
