using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;

/// <summary>
/// A chat row whose text is a localized message built from the chat message (boosts and the like).
/// </summary>
public class AllianceChatSimpleMessageTile : AllianceChatTile
{
	public void SetCustomMessage(string package, string key, Dictionary<string, object> replacements)
	{
		if (textLabel != null)
		{
			textLabel.text = ZLoc.T(package, key, replacements);
		}
	}
}
