/*
 * Chat tile for one club message that adds sender details and role labels to the base tile.
 * Setting a message looks up the sender's friend record and, if it is absent, requests it
 * asynchronously, then re-notifies the Friend property. The display properties read the stored
 * message and fall back to empty text when there is none.
 */
using UnityEngine;
using Legacy.Wellezo.Zdk.ZLocalization;

public class BeachClubChatTile : BeachClubBaseChatTile
{
	private string _senderPID;
	private Friend _friend;

	protected override void SetMessage(AllianceChatMessage message)
	{
		base.SetMessage(message);

		this._friend = SocialManager.Instance.GetFriendByPID(message.FromPlayerId);
		if (this._friend == null)
		{
			// The tile shows no friend data until this callback fills it in.
			SocialManager.Instance.GetGameDataForFriends(new System.Collections.Generic.List<string> {message.FromPlayerId}, delegate
			{
				this._friend = SocialManager.Instance.GetFriendByPID(message.FromPlayerId);
				this.NotifyPropertyChanged("Friend");
			});
		}

		if (null != message)
		{
			_senderPID = message.FromPlayerId;
		}
	}

	public void OpenRichProfile()
	{
		Friend f = SocialManager.Instance.GetFriendByPID(_senderPID);
		if (null == f)
		{
			return;
		}

		RichProfileDialog rpd = SVUIManager.Instance.OpenCustomDialog<RichProfileDialog>();

		if (rpd != null)
		{
			rpd.Initialize(null, f);
		}
	}

	public override string MessageText
	{
		get
		{
			string result = string.Empty;
			if ( _message != null )
			{
				// Hidden or blocked users and messages show a localized notice instead of their
				// text; any other visibility yields an empty string.
				switch (_message.Visibility)
				{
					case SVConversationMessage.MessageVisibility.Normal:
						result = _message.Text;
						break;
					case SVConversationMessage.MessageVisibility.UserHidden:
					case SVConversationMessage.MessageVisibility.UserBlocked:
						result = ZLoc.T("Dialogs", "AllianceChatPanel_UserBlocked");
						break;
					case SVConversationMessage.MessageVisibility.MessageHidden:
					case SVConversationMessage.MessageVisibility.MessageBlocked:
						result = ZLoc.T("Dialogs", "AllianceChatPanel_MessageBlocked");
						break;
				}
			}
			return result;
		}
	}

	public string Level
	{
		get
		{
			string result = string.Empty;
			if ( _message != null )
			{
				result = _message.Level.ToStringInvariant();
			}
			return result;
		}
	}

	public bool FromCS
	{
		get
		{
			return _message != null && _message.FromCS;
		}
	}

	public bool ShowMoreOptionsButton
	{
		get
		{
			// More options are offered only for messages that are neither flagged FromCS nor sent
			// by the player.
			return !(FromCS || FromSelf);
		}
	}

	public Friend Friend
	{
		get { return this._friend; }
	}
	
	public string RoleLocKey
	 	{
		get 
		{ 
			string locKey = "AllianceCommon_AllianceMember";
			if (_message != null)
			{
				// Leader takes precedence over moderator; anyone else, or no message, gets the
				// member key.
				if (_message.IsLeader)
				{
					locKey = "AllianceCommon_AllianceLeader";
				}
				else if (_message.IsModerator)
				{
					locKey = "AllianceCommon_AllianceModerator";
				}
			}

			return locKey; 
		}
	}	
}
