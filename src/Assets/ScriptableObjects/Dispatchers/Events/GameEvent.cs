/*
 * Abstract asset base that every event type here derives from, each overriding Execute.
 */
using UnityEngine;

[Name("GameEventBase")]
public abstract class GameEvent : ScriptableObject
{
	public abstract void Execute();
}
