/*
 * Inbox card for a player asking to join the current club, letting the player accept or deny after
 * a confirmation. Initialize keeps the message, its member info and its sender, and fetches the
 * sender's game data when missing. Accept and deny call the current alliance with the member id.
 * CommonMemberActionCallback then removes this card on success, or shows the error and refreshes
 * the inbox on failure. Name and level prefer the member info, then the fetched Friend, then fixed
 * fallbacks.
 */
using System.Collections.Generic;

using ZLoc = Legacy.Wellezo.Zdk.ZLocalization.ZLoc;
using Legacy.Wellezo.Zdk.GuildsV2;
using Legacy.Wellezo.Zdk.GuildsModelV2;
using Legacy.Wellezo.Zdk.ZLocalization;

public class SocialCenterClubRequesterCard : SocialCenterBaseCard
{
	private SocialCenterInboxContent _dialog;
	private BeachClubRequesterMessage _message;
	private AllianceMemberInfo _memberInfo;
	private Friend _friend;

	public override void Initialize (ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		
		if (models.Length < 1 || ((models[0] as BeachClubRequesterMessage == null) && (models[0] != null)))
		{
			return;
		}

		_dialog = parent as SocialCenterInboxContent;
		_message = models[0] as BeachClubRequesterMessage;

		if (_message != null)
		{
			_memberInfo = _message.MemberInfo;
			_friend = _message.Sender;

			// fresh install and the sender is a non-fb so we need to try and get their info from middlware
			if (_friend == null && _memberInfo != null)
			{
				string playerID = _memberInfo.Id;
				// When the data arrives, the sender is looked up by id and all bindings refresh,
				// since name and level may now come from it.
				SocialManager.Instance.GetGameDataForFriends(new List<string>() { playerID }, delegate
				{
					_friend = SocialManager.Instance.GetFriendByPID(playerID);
					NotifyAllPropertiesChanged();
				}, null, true);
			}
		}

		NotifyAllPropertiesChanged();
	}
	
	private void AcceptRequest()
	{
		// Both checks must pass before any confirmation opens; without a current club or member
		// info, nothing happens.
		if (AllianceManager.CurrentAlliance == null)
		{
			return;
		}
		
		if (_memberInfo == null)
		{
			return;
		}
		
		
		Dictionary<string, object> replacements = new Dictionary<string, object>();
		// The confirmation names the player through the playerName replacement, using MemberName's
		// fallbacks.
		replacements["playerName"] = MemberName;
		
		SVGenericMultifunctionDialog decisionGenericMultifunctionDialog = SVGenericMultifunctionDialog.OpenLocalizedWithRedButton("AllianceMemberTile_AcceptRequest", "AllianceManager_AreYouSure_Accept", true, new string[] { "No", "Yes" });
		decisionGenericMultifunctionDialog.SetLocReplacements(replacements);
		decisionGenericMultifunctionDialog.DismissOnAnyButton = true;
		decisionGenericMultifunctionDialog.SetButtonCallbacks(
			delegate { },
			delegate
			{
				AllianceManager.CurrentAlliance.AcceptRequest(_memberInfo.Id, cba => 
				{
					// The card is updated before the stat is recorded. The stat is recorded only
					// on success, using the club id at callback time.
					CommonMemberActionCallback(cba);
					if(cba.Result == Result.Success)
					{
						StatManager.Instance.TrackCount("hud_clicks", "social_center", "inbox", "accept", "club_request", AllianceManager.CurrentAlliance.Id, 1);
					}
				});
		});
	}
	
	private void RejectRequest()
	{
		if (AllianceManager.CurrentAlliance == null)
		{
			return;
		}
		
		if (_memberInfo == null)
		{
			return;
		}
		
		Dictionary<string, object> replacements = new Dictionary<string, object>();
		replacements["playerName"] = MemberName;
		
		SVGenericMultifunctionDialog decisionGenericMultifunctionDialog = SVGenericMultifunctionDialog.OpenLocalizedWithRedButton("AllianceMemberTile_DenyRequest", "AllianceManager_AreYouSure_Reject", true, new string[] { "No", "Yes" });
		decisionGenericMultifunctionDialog.SetLocReplacements(replacements);
		decisionGenericMultifunctionDialog.DismissOnAnyButton = true;
		decisionGenericMultifunctionDialog.SetButtonCallbacks(
			delegate { },
			delegate
			{
				AllianceManager.CurrentAlliance.DenyRequest(_memberInfo.Id, cba => 
				{
					CommonMemberActionCallback(cba);
					if(cba.Result == Result.Success)
					{
						StatManager.Instance.TrackCount("hud_clicks", "social_center", "inbox", "decline", "club_request", AllianceManager.CurrentAlliance.Id, 1);
					}
				});
			});
	}
	
	/// <summary>
	/// Success marks the message read and removes this card's object from the inbox. Failure shows
	/// the error and rebuilds the table.
	/// </summary>
	private void CommonMemberActionCallback(CallbackArgs result)
	{
		if (result.Result == Result.Success)
		{
			_message.MarkRead();
			if (_dialog != null)
			{
				_dialog.RemoveInboxItem(gameObject, _message);
			}
		}
		else
		{
			AllianceManager.ShowErrorResultDialog(result.ResponseCodeAsEnum);
			if (_dialog != null)
			{
				_dialog.UpdateInboxTable();
			}
		}
	}

	public void OpenRichProfile()
	{
		// Both the member info and a resolved Friend are required.
		if(_memberInfo == null || _friend == null)
		{
			return;
		}

		SVUIManager.Instance.CloseDialogsByType<RichProfileDialog>();
		RichProfileDialog richProfile = SVUIManager.Instance.OpenCustomDialog<RichProfileDialog>();
		
		if(richProfile != null)
		{
			richProfile.Initialize(null, new object[]{_friend});
		}
	}
	
	public void OnAcceptButtonClicked()
	{
		AcceptRequest();
	}
	
	public void OnDenyButtonClicked()
	{
		RejectRequest();
	}

	public string MemberName
	{
		get
		{
			// Example: member info whose FriendInfo has a PlayerID gives its farm name. Without it
			// but with a fetched sender, the sender's farm name is used. With neither, the
			// localized fallback text is used. Level follows the same order, ending at 0.
			if (_memberInfo == null || _memberInfo.FriendInfo == null || string.IsNullOrEmpty(_memberInfo.FriendInfo.PlayerID))
			{
				if (MemberAsFriend != null)
				{
					return MemberAsFriend.FarmName;
				}
				return ZLoc.T("Dialogs", "FromALandFarAway");
			}
			return _memberInfo.FriendInfo.FarmName;
		}
	}

	public int Level
	{
		get
		{
			if (_memberInfo == null || _memberInfo.FriendInfo == null || string.IsNullOrEmpty(_memberInfo.FriendInfo.PlayerID))
			{
				if (MemberAsFriend != null)
				{
					return MemberAsFriend.Level;
				}
				return 0;
			}
			return _memberInfo.FriendInfo.Level;
		}
	}

	public Friend MemberAsFriend
	{
		get { return _friend; }
	}

	public string ExpirationTime
	{
		get
		{
			if (_message == null)
			{
				return string.Empty;
			}
			
			int timeRemainingInSeconds = _message.SecondsUntilExpiration;
			string remainingTime = LocaleFormatter.formatRelativeTime(timeRemainingInSeconds, "%mhdy", 2);
			
			return ZLoc.T2("Dialogs", "Generic_Locked_Dialog_ExpiresIn", new object[]
			{
				"time",
				remainingTime
			});
		}
	}
}
