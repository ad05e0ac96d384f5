/*
 * Sends its inspector-chosen SystemMessages value, with no parameter, whenever Broadcast is
 * called.
 */
using UnityEngine;

public class MessageBroadcaster : MonoBehaviour
{
	[SerializeField]
	private SystemMessages message = SystemMessages.AddGameState;

	public void Broadcast()
	{
		AbstractMessenger<SystemMessages>.Broadcast(message);
	}
}
