/*
 * Event asset that broadcasts the AutoSave system message.
 */
using UnityEngine;

[Name("System/Save Game")]
public class SaveGame : GameEvent {

	public override void Execute()
	{
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AutoSave);
	}
}
