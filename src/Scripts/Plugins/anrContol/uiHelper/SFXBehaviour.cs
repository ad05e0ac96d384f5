/*
 * Keeps this object's AudioSource in step with audio and system messages. Volume follows the SFX
 * volume and enabled messages, and playback pauses and resumes with the game.
 */
using Object = UnityEngine.Object;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SFXBehaviour : MonoBehaviour
{
	[SerializeField]
	private AudioSource audioSource = default;

	private void Awake()
    {
		AbstractMessenger<AudioMessages>.AddHandler<bool>(AudioMessages.SetSFXEnabled, OnSetSFXEnabled);
		AbstractMessenger<AudioMessages>.AddHandler<float>(AudioMessages.SetSFXVolume, OnSetSFXVolume);
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.PauseGame, OnGamePaused);
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.ResumeGame, OnGameResumed);
	}

    private void OnGameResumed()
	{
		audioSource.UnPause();
	}

	private void OnGamePaused()
	{
		audioSource.Pause();
	}

	private void OnSetSFXVolume(float volume)
	{
		audioSource.volume = volume;
	}

	private void OnSetSFXEnabled(bool enabled)
	{
		// Enabling restores the AudioManager's UIVolume rather than the last SFXVolume value
		// received. Disabling mutes by setting the volume to 0 without stopping playback.
		audioSource.volume = enabled ? Singleton<AudioManager>.Instance.UIVolume : 0f;
	}

	private void OnDestroy()
    {
		AbstractMessenger<AudioMessages>.RemoveHandler<bool>(AudioMessages.SetSFXEnabled, OnSetSFXEnabled);
		AbstractMessenger<AudioMessages>.RemoveHandler<float>(AudioMessages.SetSFXVolume, OnSetSFXVolume);
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.PauseGame, OnGamePaused);
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.ResumeGame, OnGameResumed);
	}

    private void OnValidate()
	{
		// Fills the serialized reference in the editor whenever the component is changed.
		// RequireComponent ensures an AudioSource is there to find.
		audioSource = GetComponent<AudioSource>();
	}
}
