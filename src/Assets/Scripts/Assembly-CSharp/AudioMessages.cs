/// <summary>
/// Twelve named values, numbered zero to eleven in declaration order.
/// </summary>
public enum AudioMessages
{
	PlayMusic,
	SwitchMusic,
	PlaySameMusicFromBeginning,
	PauseMusic,
	ResumeMusic,
	StopMusic,
	SetSoundEnabled,
	SetMusicEnabled,
	SetSFXEnabled,
	SetGlobalVolume,
	SetMusicVolume,
	SetSFXVolume
}
