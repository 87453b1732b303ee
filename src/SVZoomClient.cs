using System;
using System.Collections.Generic;

/// <summary>
/// The client of the player-to-player messaging service: the players added as friends can be
/// sent short chat messages, and messages from them arrive through ChatMessageReceived (and
/// every service message through MessageReceived). The service is an in-memory stand-in: sent
/// messages are kept in Sent, and no other player sends any.
/// </summary>
public class SVZoomClient
{
	private static SVZoomClient instance;

	/// <summary>sender id, command text: every message the service delivers.</summary>
	public event Action<string, string> MessageReceived;
	/// <summary>sender id, chat text: chat messages from friends.</summary>
	public event Action<string, string> ChatMessageReceived;

	private readonly Dictionary<string, bool> friends = new Dictionary<string, bool>();

	/// <summary>(friend id, text) of each chat message sent.</summary>
	public readonly List<KeyValuePair<string, string>> Sent = new List<KeyValuePair<string, string>>();

	public static SVZoomClient Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new SVZoomClient();
			}
			return instance;
		}
	}

	/// <summary>Adds a player to exchange messages with; notify asks the service to tell them.</summary>
	public void AddFriend(string playerId, bool notify)
	{
		friends[playerId] = notify;
	}

	public void RemoveFriend(string playerId)
	{
		friends.Remove(playerId);
	}

	/// <summary>Sends a chat message to a friend; false when the player is not a friend.</summary>
	public bool SendChatMessageToFriend(string playerId, string text)
	{
		if (!friends.ContainsKey(playerId))
		{
			return false;
		}
		Sent.Add(new KeyValuePair<string, string>(playerId, text));
		return true;
	}
}
