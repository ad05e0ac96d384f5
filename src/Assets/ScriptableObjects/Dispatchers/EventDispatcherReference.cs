using System;
using UnityEngine;

// A scene event asset: listeners (runtime only) add and remove themselves, a sender dispatches it.
public class EventDispatcherReference : ScriptableObject
{
	private Action events;

	public void AddEvent(Action action)
	{
		events += action;
	}

	public void RemoveEvent(Action action)
	{
		events -= action;
	}

	public void Dispatch()
	{
		events?.Invoke();
	}
}
