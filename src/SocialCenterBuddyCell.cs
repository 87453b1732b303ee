/*
 * Shows one friend in the Social Center buddy list and decides what its action button does.
 * Initialize takes a GraphFriend and keeps its Friend data. It then drops cached alliance and
 * banner values that belong to another friend, resolves the banner and badges, and notifies
 * bindings. Most properties read the stored Friend, so Initialize must have set it before they are
 * read.
 */
using System;
using System.Collections.Generic;

public class SocialCenterBuddyCell : ViewModelBase
{
	public SVAlertBadge NewBadge;

	private Friend _friend;
	private GraphFriend _graphFriend;
	private AllianceInfo _alliance;
	private List<string> _extraBadges = new List<string>(0);
	private const int MAX_BADGES = 2;

	private string _bannerIcon;

	public override void Initialize (ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		if (models.Length < 1 || ((models[0] as GraphFriend == null) && (models[0] != null)))
		{
			return;
		}

		_graphFriend = models[0] as GraphFriend;

		if (_graphFriend.FriendData == null)
		{
			return;
		}

		_friend = _graphFriend.FriendData;

		// A reused cell keeps its old alliance only while the new friend is still in that
		// alliance, so OpenRichProfile never passes another club's data.
		if (_alliance != null && _friend.GuildId != _alliance.Id)
		{
			_alliance = null;
		}

		// A banner that no longer matches is cleared, so FindBannerIcon fills it again for this
		// friend.
		if (_friend.GuildBanner != _bannerIcon)
		{
			_bannerIcon = null;
		}

		if (NewBadge != null)
		{
			NewBadge.Key = _graphFriend.PlayerId;
		}

		// Subscribed on every Initialize; any earlier subscription is removed first so a reused
		// cell holds only one handler.
		SVEngineNotifications.UICloseDialog -= UpdateProfilePicture;
		SVEngineNotifications.UICloseDialog +=UpdateProfilePicture;

		FindBannerIcon();
		UpdateBadges();



		NotifyAllPropertiesChanged();
	}

	protected override void OnDestroy()
	{
		SVEngineNotifications.UICloseDialog -= UpdateProfilePicture;
		base.OnDestroy();
	}

	private void UpdateBadges()
	{
		_extraBadges.Clear();
	}

	public bool DisableButton
	{
		get
		{
			// Worked cases: the own cell at home gives true, and the own cell while visiting gives
			// false. Another friend's cell gives true only while that friend's farm is the one
			// being visited.
			bool buttonDisabled = false;
			if (IsSelf)
			{
				// Own cell is only enabled while visiting someone else.
				buttonDisabled = !IsVisiting;
			}
			else if (IsVisiting)
			{
                // IsSelf is false and IsVisiting is true, if visiting the farm in cell, leave button disabled.
                buttonDisabled = Convert.ToInt64(_friend.PlayerID) == NeighborVisitManager.NeighborPlayerID;
			}
			
			return buttonDisabled;
		}
	}

	public bool IsVisiting
	{
		get { return SVGameManager.VisitMode; }
	}


	public string Name
	{
		get { return _friend.FarmName; }
	}


	public int Level
	{
		get { return _friend.Level; }
	}
	
	public Friend Friend
	{
		get { return _friend; }
	}

	/// <summary>
	/// Runs on every dialog close, but only the avatar customization dialog on the player's own
	/// cell leads to a refresh. The refresh replaces _friend with the player's current Friend and
	/// notifies the Friend binding.
	/// </summary>
	private void UpdateProfilePicture(string dialogId)
	{
		if (dialogId == "AvatarCustomization")
		{
			// If this gets called, it means the user changed one of their "facebook" properties and picture might need updating
			if(_friend.PlayerID == SVGameManager.PlayerIDString)
			{
				// Update profile pic
				_friend = SocialManager.Instance.PlayerAsFriend;
				NotifyPropertyChanged("Friend");
			}
			
		}
	}
	public bool IsSelf
	{
		get { return Convert.ToInt64(_friend.PlayerID) == SVGameManager.PlayerID; }
	}

	public bool IsFacebook
	{
		get { return _graphFriend.IsFacebookFriend; }
	}

	public bool NeedsHelp
	{
		get
		{
			bool needsHelp = false;
			// The help flag written to needsHelp is discarded, so the result is the badge decision
			// alone, and it is false on the player's own cell.
			return	!IsSelf && SocialHelpManager.Instance.ShouldShowBadgingForPlayer(_friend, out needsHelp);
		}
	}

	public int ResortRating
	{
		get { return _friend.WCCurrent; }
	}

	public bool ShowSpecialPurchase
	{
		get
		{
			if (IsSelf && SocialManager.Instance!=null)
			{
                return SocialManager.Instance.CheckForSpecialPurchase();
			}

			return _friend.ShowSpecialPurchaseIcon;
		}
	}

	public string TopLeftIcon
	{
		get
		{
			return _bannerIcon;
		}
	}

	public string TopRightIcon
	{
		get
		{
			ProtoRealLeague currentLeague = null;

			// The player's league comes from the leaderboard, other players' from their stored
			// league id. A missing id, a failed lookup or a league that is not a ProtoRealLeague
			// gives an empty string.
			if (this.IsSelf)
			{
				currentLeague = LeaderboardManager.GetCurrentLeague() as ProtoRealLeague;
			}
			else if (!string.IsNullOrEmpty(_friend.WCLeagueId))
			{
				currentLeague = SVProtoDatabase.GetDataByTypeAndId<ProtoRealLeague>(_friend.WCLeagueId);
			}

			if (currentLeague != null)
			{
				return currentLeague.leagueIcon;
			}
			else
			{
				return string.Empty;
			}
		}
	}

	public string BottomLeftIcon
	{
		get { return string.Empty; }
	}

	public bool HideBottomLeft
	{
		get { return true; }
	}

	public bool HideBottomRight
	{
		get { return true; }
	}

	public string BottomRightIcon
	{
		get
		{
			var icon = string.Empty;
			if (this._extraBadges.Count > 0)
			{
				icon = _extraBadges[0];
			}
			return icon;
		}
	}

	public void HandleButtonClick()
	{
        // Only the player's own cell while visiting sends them home; any other click starts a
        // visit to this cell's friend.
        if (IsVisiting && IsSelf)
        {
            GoHome();
        }
        else
        {
            VisitIsland();
        }
    }

    public void VisitIsland()
	{
		SVUIManager.Instance.CloseAllDialogs();
		NeighborVisitManager.Instance.DelayedVisit(_friend, "social_center");
		
	}

	public void FindBannerIcon()
	{
		// A banner stored on the friend is used at once. Otherwise the club is looked up, and the
		// callback saves both the alliance and its banner for TopLeftIcon. Friends without a club
		// id get no banner.
		if (_friend != null && !String.IsNullOrEmpty(_friend.GuildId))
		{
			if(!String.IsNullOrEmpty(_friend.GuildBanner))
			{
				_bannerIcon = _friend.GuildBanner;
				return;
			}

			AllianceInfo.GetInfoFromCacheOrServer(_friend.GuildId,
				info =>
				{
					if (this==null) return;
					if (info != null)
					{
						_alliance = info;
						_bannerIcon = _alliance.BannerIcon;
					}
				});
		}
	}

	public void OpenRichProfile()
	{
		if(_friend == null)
		{
			return;
		}

		RichProfileDialog richProfile = SVUIManager.Instance.OpenCustomDialog<RichProfileDialog>();
		
		if(richProfile != null)
		{
			// _alliance is null when the banner came straight from the friend data.
			richProfile.Initialize(null, new object[]{_friend, _alliance});
		}
	}

	public void GoHome()
	{
		if (!NeighborVisitManager.VisitsAllowed())
		{
			return;
		}
		else
		{
			SVGameStateManager gameState = SVGameStateManager.Instance;
			// Home is reached by popping the visit game state, so nothing happens unless visits
			// are allowed and the visit state is current.
			if (gameState != null && gameState.CurrentState() == VisitState.Instance)
			{
				SVUIManager.Instance.CloseAllDialogs();
				gameState.PopGameState();
			}
		}
	}
}
