/// <summary>
/// Six language codes numbered 0 to 5, distinct from pan.Language.
/// </summary>
public enum Language
{
	EN,
	PT,
	CHIN,
	RUS,
	JP,
	GER
}
