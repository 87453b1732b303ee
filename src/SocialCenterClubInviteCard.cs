/*
 * Inbox card for a club invitation: it shows the sender, the club name and the time left, and lets
 * the player accept, decline or view the club. Initialize keeps the message, its invite and its
 * sender, and fetches the sender's game data when the sender is not yet known. A player already in
 * a club chooses between the two clubs first, then leaves the old one and joins. The join request
 * runs through JoinAllianceHandler, guarded by the busy flag. Accept and decline both end by
 * deleting the invite and then either removing this card or refreshing the inbox table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using ZLoc = Legacy.Wellezo.Zdk.ZLocalization.ZLoc;
using Legacy.Wellezo.Zdk.GuildsV2;
using Legacy.Wellezo.Zdk.GuildsModelV2;
using Legacy.Wellezo.Zdk.ZLocalization;

public class SocialCenterClubInviteCard : SocialCenterBaseCard
{
	private SocialCenterInboxContent _dialog;
	private BeachClubInviteMessage _message;
	private AllianceInviteManager.Invite _invite;
	private Friend _friend;
	
	public override void Initialize (ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		
		if (models.Length < 1 || ((models[0] as BeachClubInviteMessage == null) && (models[0] != null)))
		{
			return;
		}

		// _dialog is null when the parent is not an inbox content view; later steps check it
		// before removing or refreshing rows.
		_dialog = parent as SocialCenterInboxContent;
		_message = models[0] as BeachClubInviteMessage;

		if (_message != null)
		{
			_invite = _message.Invite;
			_friend = _message.Sender;

			// fresh install and the sender is a non-fb so we need to try and get their info from middlware
			if (_friend == null && _invite != null)
			{
				string senderPlayerID = _message.Invite.SenderPlayerId;
				// When the data arrives, the sender is looked up again by id and only the bindings
				// that depend on it are refreshed.
				SocialManager.Instance.GetGameDataForFriends(new List<string>() { senderPlayerID }, delegate
				{
					_friend = SocialManager.Instance.GetFriendByPID(senderPlayerID);
					NotifyPropertyChanged("MemberAsFriend");
					NotifyPropertyChanged ("Level");
				}, null, true);					
			}
		}
	}

	/// <summary>
	/// Set while a join request is in flight; JoinAllianceHandler ignores further calls until the
	/// server answers.
	/// </summary>
	private bool busy = false;

	private void AcceptInvite()
	{
		if (AllianceManager.CurrentAlliance != null)
		{
			GameObject chooserDialog = SVUIManager.Instance.OpenDialogByName("AllianceV2ChooseCoop");
			AllianceV2ChooseCoop chooser = chooserDialog.GetComponent<AllianceV2ChooseCoop>();
			
			if (chooser == null)
			{
				return;
			}
			
			// The chooser is offered two clubs, the current one and the invited one.
			AllianceInfo[] options = new AllianceInfo[]{ AllianceManager.CurrentAlliance, _invite.allianceInfo };
			chooser.Setup(options, delegate (AllianceV2AllianceCard chosenAlliance)
			{
				SVUIManager.Instance.CloseDialog(chooserDialog);

				// Picking the current club only closes the chooser, and the invite stays in the
				// inbox.
				if (chosenAlliance.AllianceInfo == AllianceManager.CurrentAlliance)
				{
					// They want to stay in their current alliance
					return;
				}
				else
				{
					// They want to join a new alliance, leave the old one
					LeaveAndJoinNewAlliance(_invite);
				}
			});
		}
		else
		{
			// User has no alliance, just join it
			JoinAlliance(_invite);
		}
	}

	private void RejectInvite()
	{
		// Declining an invite is skipped when the card holds no invite.
		if (_invite == null)
		{
			return;
		}
		
		SVGenericMultifunctionDialog decisionGenericMultifunctionDialog = SVGenericMultifunctionDialog.OpenLocalizedWithRedButton("AllianceMemberTile_DeclineInvite", "AllianceManager_AreYouSure_DeclineInvite", true, new string[] { "No", "Yes" });
		decisionGenericMultifunctionDialog.DismissOnAnyButton = true;
		// The first callback, paired with "No", does nothing. The second records the decline,
		// tells the sender, then deletes the invite.
		decisionGenericMultifunctionDialog.SetButtonCallbacks( 
		                                                      delegate {}, 
		                                                      delegate
		                                                      {
			StatManager.Instance.TrackCount("game_actions", "beach_club", "manage_co-op", "reject", _invite.allianceInfo.Id, _invite.SenderPlayerId, 1);
			_invite.allianceInfo.SendNotificationToMember(_invite.SenderPlayerId, AllianceNotificationType.InviteDenied);
			StatManager.Instance.TrackCount("hud_clicks", "social_center", "inbox", "decline", "club_invite", _invite.allianceInfo.Id, 1);
			// A non-empty error string means the delete failed, so the row stays and the table is
			// rebuilt. On success the message is marked read and this card's object is removed.
			AllianceInviteManager.DeleteInvite(_invite, error => 
			{
				if(!String.IsNullOrEmpty(error))
				{
					if(_dialog != null)
					{
						_dialog.UpdateInboxTable();
					}
				}
				else
				{
					_message.MarkRead();
					if(_dialog != null)
					{
						_dialog.RemoveInboxItem(gameObject, _message);
					}
				}
			});
		});
	}
	
	private void LeaveAndJoinNewAlliance(AllianceInviteManager.Invite allianceInvite)
	{
		if (AllianceManager.CurrentAlliance == null)
		{
			return;
		}
		
		// Leaving
		AllianceManager.CurrentAlliance.Leave(delegate (CallbackArgs result)
	   	{
	    	// The new club is joined only after leaving succeeds; a failed leave shows the error
	    	// and keeps the player in the current club.
	    	if (result.Result == Result.Success)
	    	{
	        	// Joining
	        	JoinAlliance(allianceInvite);
	    	}
	    	else
	    	{
				AllianceManager.ShowErrorResultDialog(result.ResponseCodeAsEnum);
			}
		});
	}
	
	private void JoinAlliance(AllianceInviteManager.Invite allianceInvite)
	{
		// This callback runs only when JoinAllianceHandler invokes it, which for some outcomes
		// waits for the player to close a dialog.
		JoinAllianceHandler(allianceInvite.allianceInfo, delegate(CallbackArgs result)
		{
			if (result.Result == Result.Success)
			{
				allianceInvite.allianceInfo.SendNotificationToMember(allianceInvite.SenderPlayerId, AllianceNotificationType.InviteAccepted);
				StatManager.Instance.TrackCount("hud_clicks", "social_center", "inbox", "accept", "club_invite", allianceInvite.allianceInfo.Id, 1);
				AllianceInviteManager.DeleteInvite(allianceInvite, error =>
				{
					if(!String.IsNullOrEmpty(error))
					{
						if(_dialog != null)
						{
							_dialog.UpdateInboxTable();
						}
					}
					else
					{
						_message.MarkRead();
						if(_dialog != null)
						{
							_dialog.RemoveInboxItem(gameObject, _message);
						}
					}
				});
				// Only these three codes close the Social Center and open the club view in its
				// join state. Other codes leave the inbox open after the invite is deleted.
				switch(result.ResponseCodeAsEnum)
				{
					case ResultCode.SUCCESS:
					case ResultCode.REQUEST_JOIN_OPEN_GUILD_SUCCEEDED:
					case ResultCode.REQUEST_JOIN_INVITE_ACCEPTED:
						SVUIManager.Instance.CloseDialog(_dialog.gameObject);
						AllianceManager.OpenAllianceV2ManagerDialog(allianceInvite.allianceInfo, BeachClubDialog.ViewState.Join);
						break;
				}
			}
		});
	}
	
	private void JoinAllianceHandler(AllianceInfo allianceInfo, AllianceResultCallback callback)
	{
		// A second call while busy returns without running the callback.
		if (busy)
		{
			return;
		}
		
		busy = true;
		SVGenericMultifunctionDialog dialog = SVGenericMultifunctionDialog.OpenLocalized("AllianceJoin_Header", "AllianceJoin_JoiningBody");
		dialog.DismissOnAnyButton = true;
		dialog.SwitchToWaiting();
		// Name and id are copied before the request, so the response handler uses the values from
		// when it was sent.
		string allianceName = allianceInfo.Name;
		string guildId = allianceInfo.Id;
		
		Legacy.Wellezo.Zdk.GuildsV2.Pending.PostRequestOrInvite(guildId, null, delegate (CallbackArgs<GuildMembersDataModel> result)
		{
			busy = false;
			
			// Don't do anything if we exited the dialog.
			if (this == null || result.Result == Result.NetworkFail)
			{
				return;
			}
			
			Dictionary<string, object> replacements = new Dictionary<string, object>();
			replacements["allianceName"] = allianceName;
			switch (result.ResponseCodeAsEnum)
			{
				// A request to a closed club turns the waiting dialog into a confirmation naming
				// the club, and the callback runs when the player presses OK.
				case ResultCode.REQUEST_JOIN_CLOSED_GUILD_SUCCEEDED:
					// If we pass a dialog, it say OK instead of closing instantly.
					if (dialog != null)
					{
						dialog.SetLocKeys("AllianceJoin_Header", "AllianceJoin_RequestSent", "AllianceCommon_OK");
						dialog.SetLocReplacements(replacements);
						dialog.DismissOnFocusOutside = true;
						dialog.SetButtonCallbacks(delegate
						{
							if (callback != null)
							{
								callback.Invoke(result);
							}
						});
						dialog.SwitchToReady();
					}
					else if (callback != null)
					{
						callback.Invoke(result);
					}
					break;
				case ResultCode.REQUEST_JOIN_OPEN_GUILD_SUCCEEDED:
				case ResultCode.REQUEST_JOIN_INVITE_ACCEPTED:
				case ResultCode.SUCCESS:
					// A direct join announces the player in club chat, sends join notifications,
					// clears pending requests and raises the join event before the success dialog
					// opens. The callback runs from that dialog.
					AllianceManager.SendCustomMessageToChat(guildId, new AllianceChatMessage("playerJoined"));
					AllianceManager.SendJoinNotifs(guildId);
					AllianceManager.DeletePendingRequests();
					AllianceManager.RaiseAllianceJoin(guildId);
					if (dialog != null)
					{
						dialog.Close();
					}
					AllianceJoinSuccessDialog successDialog = SVUIManager.Instance.OpenCustomDialog<AllianceJoinSuccessDialog>();
					successDialog.Setup(allianceInfo.BannerIcon, delegate
					{
						if (callback != null)
						{
							callback.Invoke(result);
						}
					}, replacements);
					break;
				// Any other code closes the waiting dialog, raises the rejected-join event, shows
				// the error and runs the callback at once.
				default:
					if (dialog != null)
					{
						dialog.Close();
					}
					AllianceManager.RaiseAllianceRejectedJoin(guildId);
					AllianceManager.ShowErrorResultDialog(result.ResponseCodeAsEnum);
					if (callback != null)
					{
						callback.Invoke(result);
					}
					break;
			}
		});
	}

	public void OpenRichProfile()
	{
		if(_friend == null)
		{
			return;
		}

		// Any rich profile already open is closed first, so only one shows this sender.
		SVUIManager.Instance.CloseDialogsByType<RichProfileDialog>();
		RichProfileDialog richProfile = SVUIManager.Instance.OpenCustomDialog<RichProfileDialog>();
		
		if(richProfile != null)
		{
			richProfile.Initialize(null, new object[]{_friend});
		}
	}
	
	public void OnAcceptButtonClicked()
	{
		AcceptInvite();
	}
	
	public void OnDenyButtonClicked()
	{
		RejectInvite();
	}	

	public void OnViewButtonClicked()
	{
		if (_invite != null)
		{
			AllianceManager.OpenAllianceV2ManagerDialog(_invite.allianceInfo, BeachClubDialog.ViewState.Join);
		}
	}

	public string MemberName
	{
		get
		{
			if (_invite == null)
			{
				return ZLoc.T("Dialogs", "FromALandFarAway");
			}
			
			return _invite.SenderName;
		}
	}

	public int Level
	{
		get
		{
		    if(_friend == null)
		   {
		         return 0;
		   }
			
		    return _friend.Level;
		}
	}
	
	public Friend MemberAsFriend
	{
		get { return _friend; }
	}

	public string Description
	{
		get
		{
			string allianceName = _invite != null ? _invite.AllianceName : "??";
			
			return ZLoc.T2("Dialogs", "SocialCenter_ClubInvite", new object[]
			{
				"clubName", allianceName
			});
		}
	}

	public string ExpirationTime
	{
		get
		{
			if (_message == null)
			{
				return string.Empty;
			}
			
			// The seconds left are formatted by LocaleFormatter with the format and count passed,
			// then inserted as the "time" replacement. No message gives an empty string.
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
