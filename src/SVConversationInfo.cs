using System;
using System.Collections.Generic;

/// <summary>
/// A chat conversation of the chat service: joining subscribes to it and fetches its recent
/// history, sent messages (the player's, or another player's through Deliver) are delivered to
/// every subscriber (OnConversationMessageReceived), and the player's read mark and hidden senders
/// are kept per conversation. The service is an in-memory stand-in: conversations hold what was
/// sent to them during this run.
/// </summary>
public class SVConversationInfo
{
	public delegate void ConversationMessageReceived(SVConversationMessage message);

	public static event ConversationMessageReceived OnConversationMessageReceived;

	private static readonly Dictionary<string, SVConversationInfo> conversations = new Dictionary<string, SVConversationInfo>();
	private static long lastMessageId;

	private readonly List<SVConversationMessage> messages = new List<SVConversationMessage>();
	private readonly List<SVConversationMessage> received = new List<SVConversationMessage>();
	private readonly HashSet<string> hiddenSenders = new HashSet<string>();
	private long markedReadMessageId;

	public string Id { get; private set; }
	public bool IsSubscribed { get; private set; }

	/// <summary>The id of the last message the player has marked read (SetMarkedReadMessageID).</summary>
	public long MarkedReadMessageID
	{
		get { return markedReadMessageId; }
	}

	/// <summary>The messages this client has received since it joined, oldest first.</summary>
	public List<SVConversationMessage> ReceivedMessages
	{
		get { return received; }
	}

	private SVConversationInfo(string id)
	{
		Id = id;
	}

	/// <summary>The conversation with that id, or null for no id.</summary>
	public static SVConversationInfo Get(string conversationId)
	{
		if (string.IsNullOrEmpty(conversationId))
		{
			return null;
		}
		SVConversationInfo conversation;
		if (!conversations.TryGetValue(conversationId, out conversation))
		{
			conversation = new SVConversationInfo(conversationId);
			conversations.Add(conversationId, conversation);
		}
		return conversation;
	}

	/// <summary>Subscribes and receives the last historyCount messages.</summary>
	public void JoinAndFetchHistory(Dictionary<string, object> joinMeta, int historyCount, Action<bool> callback)
	{
		IsSubscribed = true;
		received.Clear();
		int first = Math.Max(0, messages.Count - historyCount);
		for (int i = first; i < messages.Count; i++)
		{
			received.Add(messages[i]);
		}
		if (callback != null)
		{
			callback(true);
		}
	}

	/// <summary>Stops receiving; with leave, the history received is dropped too.</summary>
	public void Unsubscribe(bool leave = false)
	{
		IsSubscribed = false;
		if (leave)
		{
			received.Clear();
		}
	}

	/// <summary>Sends as the player; the callback gets an error message, or null when sent.</summary>
	public void SendMessage(string text, Dictionary<string, object> meta, Action<string> callback)
	{
		Deliver(SVGameManager.PlayerIDString, text, meta);
		if (callback != null)
		{
			callback(null);
		}
	}

	/// <summary>A message that a player (this one or another) sent arrives in the conversation.</summary>
	public void Deliver(string fromPlayerId, string text, Dictionary<string, object> meta)
	{
		SVConversationMessage message = new SVConversationMessage
		{
			MessageID = ++lastMessageId,
			ConversationID = Id,
			FromZid = fromPlayerId,
			CreationTime = SVTime.CurrentUnix(),
			Text = text,
			Meta = meta == null ? new Dictionary<string, object>() : new Dictionary<string, object>(meta),
			Visibility = SVConversationMessage.MessageVisibility.Normal
		};
		messages.Add(message);
		if (IsSubscribed)
		{
			received.Add(message);
			if (OnConversationMessageReceived != null)
			{
				OnConversationMessageReceived(message);
			}
		}
	}

	/// <summary>Replaces a message's metadata; the callback gets an error message, or null when done.</summary>
	public void EditMessageMetaData(string messageId, Dictionary<string, object> meta, Action<string> callback)
	{
		SVConversationMessage message = messages.Find(m => m.MessageID.ToString(System.Globalization.CultureInfo.InvariantCulture) == messageId);
		if (message != null)
		{
			message.Meta = meta == null ? new Dictionary<string, object>() : new Dictionary<string, object>(meta);
		}
		if (callback != null)
		{
			callback(message == null ? "message not found: " + messageId : null);
		}
	}

	/// <summary>Marks every message up to this id as read.</summary>
	public void SetMarkedReadMessageID(long messageId, Action<bool> callback = null)
	{
		markedReadMessageId = Math.Max(markedReadMessageId, messageId);
		if (callback != null)
		{
			callback(true);
		}
	}

	/// <summary>Received messages after the read mark that are not from the player or a hidden sender.</summary>
	public int GetNewMessageCount()
	{
		int count = 0;
		foreach (SVConversationMessage message in received)
		{
			if (message.MessageID > markedReadMessageId && message.FromZid != SVGameManager.PlayerIDString && !hiddenSenders.Contains(message.FromZid))
			{
				count++;
			}
		}
		return count;
	}

	public bool ArePlayerIdMessagesHidden(string playerId)
	{
		return hiddenSenders.Contains(playerId);
	}

	public void HideMessagesByTheSender(string playerId, Action<bool> callback)
	{
		hiddenSenders.Add(playerId);
		SetSenderVisibility(playerId, SVConversationMessage.MessageVisibility.UserHidden);
		if (callback != null)
		{
			callback(true);
		}
	}

	public void UnhideMessagesByTheSender(string playerId, Action<bool> callback)
	{
		hiddenSenders.Remove(playerId);
		SetSenderVisibility(playerId, SVConversationMessage.MessageVisibility.Normal);
		if (callback != null)
		{
			callback(true);
		}
	}

	private void SetSenderVisibility(string playerId, SVConversationMessage.MessageVisibility visibility)
	{
		foreach (SVConversationMessage message in messages)
		{
			if (message.FromZid == playerId)
			{
				message.Visibility = visibility;
			}
		}
	}
}
