/// <summary>
/// Two values; Static is zero and so the default value.
/// </summary>
public enum AuraLightMode
{
	Static,
	Gradient
}
