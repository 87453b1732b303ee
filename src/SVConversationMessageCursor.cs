using System.Collections.Generic;

/// <summary>Reads the messages of conversations that arrived since the last read.</summary>
public abstract class SVConversationMessageCursor
{
	/// <summary>The messages not read through this cursor yet; reading them moves the cursor past them.</summary>
	public abstract IEnumerable<SVConversationMessage> NextMessages { get; }
}
