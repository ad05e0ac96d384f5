/// <summary>
/// Three values; PlayerControlled is zero and so the default value.
/// </summary>
public enum CameraState
{
	PlayerControlled,
	Cinematic,
	Animated
}
