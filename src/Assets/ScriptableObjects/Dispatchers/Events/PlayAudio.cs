/*
 * Event asset that plays one audio clip through AudioManager.
 */
using UnityEngine;

[Name("Audio/Play Audio")]
public class PlayAudio : GameEvent {

	public AudioClip audioToPlay;

	public override void Execute()
	{
		AudioManager.PlayClip(audioToPlay);
	}

	/// <summary>
	/// Editor-time check that logs an error, with this asset as context, when no clip is assigned.
	/// </summary>
	private void OnValidate()
	{
		if (audioToPlay == null)
		{
			Debug.LogError("No AudioClip to Play!", this);
		}
	}
}
