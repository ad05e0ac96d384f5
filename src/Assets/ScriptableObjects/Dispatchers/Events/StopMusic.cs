/*
 * Event asset that broadcasts the StopMusic audio message.
 */
using UnityEngine;

[Name("Music/Stop Music")]
public class StopMusic : GameEvent
{

	public override void Execute()
	{
		AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.StopMusic);
	}
}
