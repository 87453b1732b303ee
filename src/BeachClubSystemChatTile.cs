/*
 * Turns a system chat message into a localized line of text chosen by its type: a member joining,
 * being kicked or leaving, or a club boost. For a boost message it looks up the boosted item. If
 * the social boost option is on, it names the boost type from the matching config; otherwise it
 * states how long ago the message was created.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;

public class BeachClubSystemChatTile : BeachClubBaseChatTile
{

	public override string MessageText 
	{
		get {
			string text = string.Empty;
			if (_message != null)
			{
				// A missing name falls back to a localized unknown-player string; the kick case
				// below passes the raw names instead.
				string playerName = string.IsNullOrEmpty(_message.PlayerName) ? ZLoc.T("Dialogs", "UnknownPlayer") : _message.PlayerName;
				// Any type not listed here leaves the text empty.
				switch (_message.Type)
				{
				case "playerJoined":
					text = ZLoc.T2("Dialogs", "AllianceChatPanel_PlayerJoined", "memberName", playerName);
					break;
				case "playerKicked":
					text = ZLoc.T2("Dialogs", "AllianceChatPanel_PlayerKicked", "kickerName", _message.PlayerName, "kickedName", _message.KickedName);
					break;
				case "playerLeft":
					text = ZLoc.T2("Dialogs", "AllianceChatPanel_PlayerLeft", "memberName", playerName);
					break;
				case "guildBoost":
					//Handle Boosts
					ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_message.Payload);
					// The keys of this dictionary fill the named placeholders of the chosen
					// localized template.
					Dictionary<string, object> dict = new Dictionary<string, object>();
					dict ["farmName"] = playerName;
					dict ["boostName"] = item.GetItemName();
					if (SocialBoostManager.isSocialBoostOptOn())
					{
						var protoBoostConfigs = SVProtoDatabase.GetDataByType<ProtoBoostConfig>(true);
						// The first config whose item equals the payload decides the boost type;
						// with no match, the template gets no boostType entry.
						foreach(var config in protoBoostConfigs)
						{
							if(config.Value.item == _message.Payload)
							{
								dict ["boostType"] = ZLoc.T ("Dialogs", "SocialBoosts_ChatMessage_BoostType_" + config.Value.template);
								break;
							}
						}
						text = ZLoc.T ("Dialogs", "SocialBoosts_ChatMessage_Alternate", dict);
					}
					else
					{
						// Elapsed seconds since creation: for example, now 1000 and created 910
						// gives 90, which is formatted as relative time.
						dict ["time"] = LocaleFormatter.formatRelativeTime ((int)(SVTime.CurrentUnix () - _message.CreationTime), "-%mhdy");
						text = ZLoc.T ("Dialogs", "SocialBoosts_ChatMessage", dict);
					}

					// Reading this property also repositions a UITable on the same object when one
					// is present.
					UITable table = GetComponent<UITable>();
					if (table != null)
					{
						table.Reposition();
					}
					break;
				}
			}
			return text;
		}
	}
}
