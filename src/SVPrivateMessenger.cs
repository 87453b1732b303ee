using System;
using System.Collections.Generic;

/// <summary>
/// A player's private inbox on the chat service: the conversation named by a format and the key
/// its key function gives (the player's id on some network). Update joins it once the key is
/// known (again when the key changes) and keeps a cursor over its new messages; SendMessageTo
/// posts into another player's inbox of the same kind.
/// </summary>
public class SVPrivateMessenger
{
	public enum FetchHistoryMode
	{
		/// <summary>Only messages that arrive after joining.</summary>
		UnreadMessagesOnly,
		/// <summary>The last 50 messages, then every new one.</summary>
		Last50Messages
	}

	private const int HistoryCount = 50;

	private readonly string _conversationFormat;
	private readonly FetchHistoryMode _fetchHistoryMode;
	private readonly Func<string> _keyFunction;

	public string Key { get; private set; }

	public SVConversationInfo Conversation { get; private set; }

	public SVConversationMessageCursor Cursor { get; private set; }

	public SVPrivateMessenger(string conversationFormat, FetchHistoryMode fetchHistoryMode, Func<string> keyFunction)
	{
		_conversationFormat = conversationFormat;
		_fetchHistoryMode = fetchHistoryMode;
		_keyFunction = keyFunction;
	}

	private string ConversationId(string key)
	{
		return string.Format(_conversationFormat, key);
	}

	public void Update()
	{
		string key = _keyFunction != null ? _keyFunction() : null;
		if (key == Key && (Conversation != null || key == null))
		{
			return;
		}
		if (Conversation != null)
		{
			Conversation.Unsubscribe(true);
		}
		Key = key;
		Conversation = null;
		Cursor = null;
		if (string.IsNullOrEmpty(key))
		{
			return;
		}
		SVConversationInfo conversation = SVConversationInfo.Get(ConversationId(key));
		int history = _fetchHistoryMode == FetchHistoryMode.Last50Messages ? HistoryCount : 0;
		conversation.JoinAndFetchHistory(null, history, null);
		Conversation = conversation;
		Cursor = new SVSingleConversationMessageCursor(conversation);
	}

	public void SendMessageTo(string recipientKey, IGetConversationMessageData data, Action<string> callback)
	{
		SendMessageTo(recipientKey, data.GetText(), data.GetMetadata(), callback);
	}

	public void SendMessageTo(string recipientKey, string text, Dictionary<string, object> meta, Action<string> callback = null)
	{
		SVConversationInfo recipient = SVConversationInfo.Get(ConversationId(recipientKey));
		if (recipient == null)
		{
			if (callback != null)
			{
				callback("no recipient");
			}
			return;
		}
		recipient.SendMessage(text, meta, callback);
	}
}
