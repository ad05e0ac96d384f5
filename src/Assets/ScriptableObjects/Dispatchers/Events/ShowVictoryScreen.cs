/*
 * Event asset that broadcasts the ShowVictoryScreen system message.
 */
using UnityEngine;

[Name("Cinematic/Show Victory Screen")]
public class ShowVictoryScreen : GameEvent
{
	public override void Execute()
	{
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.ShowVictoryScreen);
	}
}
