/*
 * Event asset that waits a set time and then runs a nested event collection. It marks the game as
 * animating while it waits.
 */
using UnityEngine;
using System.Collections;

[Name("System/Delay")]
public class DelayEvent : GameEvent
{
	/// <summary>
	/// Wait length in seconds. WaitForSeconds uses scaled time, so a time scale of 0 stalls the
	/// wait.
	/// </summary>
	public float delay = 1f;
	public EventCollection eventCollection;

	public override void Execute()
	{
		// The coroutine runs on the GameManager because a ScriptableObject has no StartCoroutine
		// of its own.
		GameManager.Instance.StartCoroutine(DelayedExecute());
	}

	IEnumerator DelayedExecute()
	{
		// The Animation state is added before the wait and removed after it, so the two broadcasts
		// stay paired.
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Animation);

		yield return new WaitForSeconds(delay);

		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Animation);

		// The collection runs only after the state is removed, so its events see the game out of
		// the Animation state.
		eventCollection.Execute();
	}
}
