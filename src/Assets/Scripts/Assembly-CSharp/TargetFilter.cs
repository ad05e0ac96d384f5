/// <summary>
/// Five target filters; All is 0, so it is the default.
/// </summary>
public enum TargetFilter
{
	All,
	Allies,
	Enemies,
	Empty,
	Others
}
