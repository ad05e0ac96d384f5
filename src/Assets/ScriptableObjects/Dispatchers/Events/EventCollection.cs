/*
 * Runs each GameEvent in array order; an empty array does nothing.
 */
using UnityEngine;

public class EventCollection : ScriptableObject
{
	public GameEvent[] events = new GameEvent[0];

	public void Execute()
	{
		for (int i = 0; i < events.Length; i++)
		{
			events[i].Execute();
		}
	}
}
