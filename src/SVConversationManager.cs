using System;
using System.Collections.Generic;

/// <summary>
/// The connection to the chat service. Listeners hear when it is lost, so that they join their
/// conversations again; the in-memory service here stays connected.
/// </summary>
public static class SVConversationManager
{
	private static readonly List<Action> onDisconnect = new List<Action>();

	public static void AddOnDisconnect(Action callback)
	{
		onDisconnect.Add(callback);
	}

	public static void RemoveOnDisconnect(Action callback)
	{
		onDisconnect.Remove(callback);
	}
}
