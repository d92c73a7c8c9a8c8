using System;
using System.Collections.Generic;

/// <summary>
/// A static event bus: listeners register for an event name, Broadcast calls them with the argument.
/// </summary>
public static class Messenger
{
	private static readonly Dictionary<string, Delegate> _events = new Dictionary<string, Delegate>();

	public static void AddListener<T>(string eventType, Action<T> handler)
	{
		Delegate current;
		_events.TryGetValue(eventType, out current);
		_events[eventType] = Delegate.Combine(current, handler);
	}

	public static void Broadcast<T>(string eventType, T arg)
	{
		Delegate current;
		if (_events.TryGetValue(eventType, out current))
		{
			Action<T> callback = current as Action<T>;
			if (callback != null)
			{
				callback(arg);
			}
		}
	}
}
