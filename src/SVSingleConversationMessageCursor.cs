/*
 * Each read of NextMessages returns the conversation's received messages whose ID is above the
 * remembered one, then remembers the ID of the last message returned, in list order, so a message
 * is handed out once.
 */
using System.Collections.Generic;

/// <summary>A cursor over the messages one conversation has received.</summary>
public class SVSingleConversationMessageCursor : SVConversationMessageCursor
{
	private readonly SVConversationInfo conversation;
	/// <summary>
	/// Starts at 0, so the first read returns every message with a positive ID.
	/// </summary>
	private long lastReadMessageId;

	public SVSingleConversationMessageCursor(SVConversationInfo conversation)
	{
		this.conversation = conversation;
	}

	public override IEnumerable<SVConversationMessage> NextMessages
	{
		get
		{
			List<SVConversationMessage> next = new List<SVConversationMessage>();
			foreach (SVConversationMessage message in conversation.ReceivedMessages)
			{
				if (message.MessageID > lastReadMessageId)
				{
					next.Add(message);
				}
			}
			if (next.Count > 0)
			{
				lastReadMessageId = next[next.Count - 1].MessageID;
			}
			return next;
		}
	}
}
