/*
 * Static event bus keyed by an enum: each message value maps to one multicast delegate, handlers
 * are added or removed with + and -, and Broadcast invokes whatever is registered. Each enum T
 * gets its own dictionary, so handlers for different message enums never mix. All handlers for one
 * message must share one parameter signature. The stored delegate is cast to that signature when
 * adding, removing and broadcasting, and a mismatch throws InvalidCastException.
 */
using System;
using System.Collections.Generic;

public abstract class AbstractMessenger<T> where T : Enum
{
	public static Dictionary<T, Delegate> delegates = new Dictionary<T, Delegate>();

	public static void AddHandler(T messageType, Callback callback)
	{
		if (!delegates.ContainsKey(messageType))
		{
			delegates.Add(messageType, null);
		}
		// Combining with null yields the callback itself, so the first handler needs no special
		// case.
		delegates[messageType] = (Callback)delegates[messageType] + callback;
	}

	public static void AddHandler<T1>(T messageType, Callback<T1> callback)
	{
		if (!delegates.ContainsKey(messageType))
		{
			delegates.Add(messageType, null);
		}
		delegates[messageType] = (Callback<T1>)delegates[messageType] + callback;
	}

	public static void AddHandler<T1, T2>(T messageType, Callback<T1, T2> callback)
	{
		if (!delegates.ContainsKey(messageType))
		{
			delegates.Add(messageType, null);
		}
		delegates[messageType] = (Callback<T1, T2>)delegates[messageType] + callback;
	}

	public static void AddHandler<T1, T2, T3>(T messageType, Callback<T1, T2, T3> callback)
	{
		if (!delegates.ContainsKey(messageType))
		{
			delegates.Add(messageType, null);
		}
		delegates[messageType] = (Callback<T1, T2, T3>)delegates[messageType] + callback;
	}

	public static void RemoveHandler(T messageType, Callback callback)
	{
		if (delegates.TryGetValue(messageType, out var value))
		{
			// Removing the last handler leaves null under the key, which Broadcast tolerates.
			delegates[messageType] = (Callback)value - callback;
		}
	}

	public static void RemoveHandler<T1>(T messageType, Callback<T1> callback)
	{
		if (delegates.TryGetValue(messageType, out var value))
		{
			delegates[messageType] = (Callback<T1>)value - callback;
		}
	}

	public static void RemoveHandler<T1, T2>(T messageType, Callback<T1, T2> callback)
	{
		if (delegates.TryGetValue(messageType, out var value))
		{
			delegates[messageType] = (Callback<T1, T2>)value - callback;
		}
	}

	public static void RemoveHandler<T1, T2, T3>(T messageType, Callback<T1, T2, T3> callback)
	{
		if (delegates.TryGetValue(messageType, out var value))
		{
			delegates[messageType] = (Callback<T1, T2, T3>)value - callback;
		}
	}

	/// <summary>
	/// A missing key or null delegate does nothing. The delegate is read once, so handlers added or
	/// removed during a broadcast take effect only from the next one.
	/// </summary>
	public static void Broadcast(T messageType)
	{
		if (delegates.TryGetValue(messageType, out var value))
		{
			((Callback)value)?.Invoke();
		}
	}

	public static void Broadcast<T1>(T messageType, T1 param)
	{
		if (delegates.TryGetValue(messageType, out var value))
		{
			((Callback<T1>)value)?.Invoke(param);
		}
	}

	public static void Broadcast<T1, T2>(T messageType, T1 param1, T2 param2)
	{
		if (delegates.TryGetValue(messageType, out var value))
		{
			((Callback<T1, T2>)value)?.Invoke(param1, param2);
		}
	}

	public static void Broadcast<T1, T2, T3>(T messageType, T1 param1, T2 param2, T3 param3)
	{
		if (delegates.TryGetValue(messageType, out var value))
		{
			((Callback<T1, T2, T3>)value)?.Invoke(param1, param2, param3);
		}
	}
}
