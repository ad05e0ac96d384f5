/// <summary>
/// Four named values, numbered zero to three; Spread is the default.
/// </summary>
public enum AreaSpreadMode
{
	Spread,
	Linear,
	Cone,
	Target
}
