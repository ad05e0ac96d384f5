/// <summary>
/// Manual is an alias: it equals Selection, so both are zero.
/// </summary>
public enum CastMode
{
	Selection,
	Automatic,
	Directional,
	Manual = Selection
}
