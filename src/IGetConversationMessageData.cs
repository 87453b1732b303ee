using System.Collections.Generic;

/// <summary>
/// Something that can be sent as a conversation message: its text and the metadata that goes with it.
/// </summary>
public interface IGetConversationMessageData
{
	string GetText();
	Dictionary<string, object> GetMetadata();
}
