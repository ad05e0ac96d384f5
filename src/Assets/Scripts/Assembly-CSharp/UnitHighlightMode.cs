/// <summary>
/// Three unit highlight modes; Active is 0, the default value.
/// </summary>
public enum UnitHighlightMode
{
	Active,
	MouseOver,
	Selection
}
