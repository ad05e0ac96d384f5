/*
 * Event asset that broadcasts a PlayMusic audio message carrying the clip and a true flag.
 */
using UnityEngine;

[Name("Audio/Play Music")]
public class PlayMusic : GameEvent {

	public AudioClip musicClip;

	public override void Execute()
	{
		AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.PlayMusic, musicClip, true);
	}
}
