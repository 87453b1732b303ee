using System.Collections.Generic;

/// <summary>A message of a chat conversation, with its sender, time, text and metadata.</summary>
public class SVConversationMessage
{
	public enum MessageVisibility
	{
		Normal,
		UserHidden,
		UserBlocked,
		MessageHidden,
		MessageBlocked
	}

	public long MessageID;
	public string ConversationID;
	/// <summary>The sender's player id.</summary>
	public string FromZid;
	/// <summary>Unix seconds.</summary>
	public long CreationTime;
	public string Text;
	public Dictionary<string, object> Meta;
	public MessageVisibility Visibility;
}
