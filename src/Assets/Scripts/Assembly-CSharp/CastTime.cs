/// <summary>
/// Two values; Instant is zero and so the default value.
/// </summary>
public enum CastTime
{
	Instant,
	Delayed
}
