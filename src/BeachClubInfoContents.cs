using System.Collections.Generic;
using System.Linq;
using StreamingScrollPanelListExtension;
using UnityEngine;

/// <summary>
/// Contents of the StreamingScrollPanel showing the Co-op Info
/// </summary>
public class BeachClubInfoContents : BeachClubBaseContents, ISVStreamingScrollPanel
{
	#region enums
	public enum ViewState
	{
		Loading,
		Ready,
		None
	}
	#endregion

	#region Inspector
	[SerializeField]
	protected GameObject scrollableHitZone;
	/// <summary>
	/// The streaming data manager
	/// </summary>
	[SerializeField]
	protected SVStreamingScrollPanelDataManager streamingDataManager;
	#endregion

	private List<object> _players = null;
	private int _contentsReadyToShow = 0;
	private ViewState _currentState = ViewState.None;
	private AllianceInfo _currentAlliance = null;

	private const string kUnknownAllianceInfo = "??";
	private const string lsYes = "Yes";
	private const string lsNo = "No";
	private const string lsOkay = "Okay";

	/// <summary>
	/// Initializes the specified ViewModel with the specified object array
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="models">Models.</param>
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		// default state
		_currentState = ViewState.None;

		// update content
		RefreshContents();
	}

	/// <summary>
	/// Refreshs the contents
	/// </summary>
	public override void RefreshContents()
	{
		// skip if already loading
		if (_currentState == ViewState.Loading)
		{
			return;
		}

		if (Alliance == null)
		{
			return;
		}

		_currentAlliance = Alliance;

		// Reset before the four requests go out, so callbacks from this load count from zero.
		_contentsReadyToShow = 0;
		_currentState = ViewState.Loading;
		NotifyAllPropertiesChanged();

		Alliance.Refresh(
			delegate (Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs result)
			{
				// Sanity
				if (this == null)
					return;
				
				if (_parentViewModel.HandleFatalError(result))
					return;

				RefreshIfReady();
			}
		);

		Alliance.RefreshMembers(
			delegate (Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs result)
			{
				// Sanity
				if (this == null)
					return;

				if (_parentViewModel.HandleFatalError(result))
					return;

				RefreshIfReady();
			}
		);

		// Setting this flag before AllianceManager.Refresh makes that refresh a forced poll; its
		// callback skips the fatal-error check and always counts toward the four.
		AllianceManager.forcePollRequest = true;
		AllianceManager.Refresh(
			delegate (Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs result)
			{
				RefreshIfReady();
			}
		);

		Alliance.RefreshMemberSummaryBlobs(
			() =>
			{
				RefreshIfReady();
			}
		);
	}

	/// <summary>
	/// Refreshs the co op info if ready.
	/// </summary>
	private void RefreshIfReady()
	{
		// The counter is never reset here; it only returns to zero when RefreshContents starts a
		// new load, so a fifth or later callback does not rebuild the grid.
		_contentsReadyToShow++;
		// Four requests are started in RefreshContents (alliance, members, manager poll, member
		// summary blobs), and each callback increments this counter once, so the grid is built
		// only when the fourth one arrives. If a request is added or removed there, this count
		// must change with it, or the grid either never fills or fills before all data is in. A
		// callback that returns early on a fatal error never increments, so the grid stays
		// unfilled.
		if (_contentsReadyToShow == 4)
		{
			// Sanity
			if (this == null)
				return;

			if (Alliance == null)
				return;

			PopulatePlayerGrid(Alliance.Members);
		}
	}

	/// <summary>
	/// Populates the given friends info in the player grid.
	/// </summary>
	/// <param name="players">Players.</param>
	private void PopulatePlayerGrid(List<AllianceMemberInfo> players)
	{
		if (players != null)
		{
			// Sorted in place on the alliance's own member list: most stars first, then by farm
			// name A to Z when stars tie. If either member has no FriendInfo the tie stays 0 and
			// their relative order is left to the sort.
			players.Sort((a, b) => {
				int result = b.Stars.CompareTo(a.Stars);
				if (result == 0 && a.FriendInfo != null && b.FriendInfo != null)
				{
					result = a.FriendInfo.FarmName.CompareTo(b.FriendInfo.FarmName);
				}
				return result;
			});

			// The grid reads from this copy, so later changes to Alliance.Members are not seen
			// until the grid is populated again.
			_players = new List<object>(players.Cast<object>());

			// reset data manager
			if (streamingDataManager != null)
			{
				// Resetting the data manager makes it fetch again from PerformFetch and pick up
				// the new list.
				streamingDataManager.Reset(true);
			}
		}
	}

	#region IStreamPanel functions
	public void PerformFetch(int fetchOffset, int fetchLimit, SVStreamingScrollPanelDataManager.FetchDataCallback callback)
	{
		if (_players != null && callback != null)
		{
			// GetRangeSafe is used so an offset or limit past the end of the list still yields a
			// (possibly shorter) range for the callback.
			callback(fetchOffset, fetchLimit, _players.GetRangeSafe(fetchOffset, fetchLimit));

			if (streamingDataManager != null &&
				streamingDataManager.StreamingPanel != null &&
				streamingDataManager.StreamingPanel.DragPanel != null &&
				_currentState != ViewState.Ready)
			{
				streamingDataManager.StreamingPanel.DragPanel.ResetPosition();
				// The state becomes Ready only on the first fetch after a load, so the drag panel
				// is scrolled back to the start once per load rather than on every page fetched.
				_currentState = ViewState.Ready;
				NotifyAllPropertiesChanged();
			}
		}
	}

	/// <summary>
	/// Populates the cell
	/// </summary>
	/// <param name="cell">Cell.</param>
	/// <param name="data">Data.</param>
	public void PopulateCell(GameObject cell, object data)
	{
		AllianceMemberInfo info = (AllianceMemberInfo)data;
		BeachClubMemberInfoCell memberCell = cell.GetComponent<BeachClubMemberInfoCell>();
		if (memberCell)
		{
			memberCell.Initialize(this, info);
			memberCell.SetScrollableHitZone(scrollableHitZone);
		}
	}
	#endregion

	public void OnBackButtonClicked()
	{
		_parentViewModel.OnBackButtonClicked();
	}

	public void OnJoinButtonClicked()
	{
		if (!IsPlayerAlliance)
		{
			// The level requirement is checked on the client before any join request is sent; a
			// player below it gets a toaster and nothing is tracked.
			if (SVLevelManager.Instance.Level < Alliance.LevelRequirement)
			{
				// show level not met toaster
				string content = Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs", "AllianceManager_Tooltip_MinLevelNotMet", new object[] { "level", Alliance.LevelRequirement });
				ToasterHelper.ShowInfoToaster(content);
				return;
			}

			// Perform Join Alliance
			if (_parentViewModel.GetPreviousState() == BeachClubDialog.ViewState.Join)
			{
				// mini-search and browse relative to find a club
				string destination = "join_co-op";
				// A join made from the find-a-club screen is tracked as search_co-op when that
				// screen was showing search results, otherwise as join_co-op.
				if (BeachClubJoinContents.GetCurrentState() == BeachClubJoinContents.ViewState.ViewResults)
				{
					destination = "search_co-op";
				}
				StatManager.Instance.TrackCount("game_actions", "beach_club", destination, "join", Alliance.Id);
			}
			else if (_parentViewModel.GetPreviousState() == BeachClubDialog.ViewState.FeaturedClubs)
			{
				// mini-featured
				StatManager.Instance.TrackCount("game_actions", "beach_club", "featured_co-op", "join", Alliance.Id);
			}
			_parentViewModel.JoinAlliance(Alliance);
		}
	}

	public void OnLeaveButtonClicked()
	{
		// Leaving is ignored until the member list has loaded and only applies to the alliance the
		// player is actually in.
		if (CurrentState != ViewState.Ready)
			return;
		if (Alliance != AllianceManager.CurrentAlliance)
			return;

		//  Perform Leave Alliance
		StatManager.Instance.TrackCount("game_actions", "beach_club", "manage_co-op", "leave", Alliance.Id);
		_parentViewModel.LeaveAlliance();
	}

	public void OnInviteButtonClicked()
	{
		//  Open Invite Dialog
		if (!SocialManager.IsFacebookAuthenticated) 
		{
			FriendsConnectDialog dialog = SVUIManager.Instance.OpenCustomDialog<FriendsConnectDialog>();
			if (dialog != null)
			{
				dialog.onlyFacebook = Legacy.Wellezo.Zdk.WellezoMiSocial.AnyFriendChannels();
			}
		} 
		else 
		{
			MFSMainDialog.ShowAllianceInviteMFS();
		}
		StatManager.Instance.TrackCount("game_actions", "beach_club", "manage_co-op", "add_member", Alliance.Id);
	}

	public void OnEditButtonClicked()
	{
		// Modify Alliance
		StatManager.Instance.TrackCount("game_actions", "beach_club", "manage_co-op", "edit", Alliance.Id);
		_parentViewModel.SwitchToCreateContents();
	}

	/// <summary>
	/// Go to the alliance chat
	/// </summary>
	public void OnChatButtonClicked()
	{
		StatManager.Instance.TrackCount("game_actions", "beach_club", "manage_co-op", "chat", Alliance.Id);
		_parentViewModel.GotoClubChat();
	}

	/// <summary>
	/// Gets or sets the state of the current.
	/// </summary>
	/// <value>The state of the current.</value>
	public ViewState CurrentState
	{
		get { return _currentState; }
		private set
		{
			if (_currentState != value)
			{
				_currentState = value;
				NotifyPropertyChanged("CurrentState");
			}
		}
	}

	/// <summary>
	/// Gets the alliance.
	/// </summary>
	/// <value>The alliance.</value>
	public AllianceInfo Alliance
	{
		get { return _parentViewModel.ViewedAlliance; }
	}

	/// <summary>
	/// Text for Total Level in this alliance
	/// </summary>
	/// <value>The club members count text.</value>
	public string TotalLevel
	{
		get
		{
			long total = 0L;
			if (Alliance != null)
			{
				total = Alliance.Stars;
				if (Alliance.MemberCount > 0)
				{
					// The division is on longs, so it already truncates before Floor is applied;
					// e.g. 1000 stars across 3 members gives 333. The MemberCount check above
					// avoids dividing by zero, in which case the total stars are shown as they
					// are.
					total = (long)System.Math.Floor((double)(total / Alliance.MemberCount));
				}
			}
			return WellezoConvert.ToStringInvariant(total);
		}
	}

	/// <summary>
	/// Sets the total guests.
	/// </summary>
	/// <value>The total guests.</value>
	public string TotalGuests
	{
		get
		{
			long total = 0L;
			if (Alliance != null)
			{
				total = Alliance.KnightsDonated;
			}
			return WellezoConvert.ToStringInvariant(total);
		}
	}

	/// <summary>
	/// Returns whether the current alliance is the player's alliance
	/// </summary>
	/// <value><c>true</c> if this is the local player's alliance; otherwise, <c>false</c>.</value>
	public bool IsPlayerAlliance
	{
		get { return Alliance != null && AllianceManager.CurrentAlliance != null && AllianceManager.CurrentAlliance.Id == Alliance.Id; }
	}

	/// <summary>
	/// Whether the player can  join this alliance
	/// </summary>
	/// <value><c>true</c> if the local player is in no alliance; otherwise, <c>false</c>.</value>
	public bool CanPlayerJoin
	{
		get { return AllianceManager.CurrentAlliance == null; }
	}

	/// <summary>
	/// Returns whether the local player is the leader
	/// </summary>
	/// <value><c>true</c> if the local player is the leader; otherwise, <c>false</c>.</value>
	public bool IsPlayerLeader
	{
		get { return IsPlayerAlliance && Alliance.LocalPlayerIsLeader; }
	}

	/// <summary>
	/// Returns whether the local player is the moderator
	/// </summary>
	/// <value><c>true</c> if the local player is the moderator; otherwise, <c>false</c>.</value>
	public bool IsPlayerModerator
	{
		get { return IsPlayerAlliance && Alliance.LocalPlayerIsModerator; }
	}

	/// <summary>
	/// Returns the name of the club.
	/// </summary>
	/// <value>The name of the club.</value>
	public string ClubName
	{
		get
		{
			if (Alliance == null)
				return kUnknownAllianceInfo;
			return Alliance.Name;
		}
	}

	/// <summary>
	/// Returns the club motto
	/// </summary>
	/// <value>The club motto.</value>
	public string ClubMotto
	{
		get 
		{
			string motto = string.Empty;
			if (Alliance != null && !string.IsNullOrEmpty(Alliance.Description))
			{
				// remove extraneous spaces
				motto = Alliance.Description.Trim();
			}
			return motto; 
		}
	}

	/// <summary>
	/// Gets the privacy.
	/// </summary>
	/// <value>The privacy.</value>
	public bool IsPrivate
	{
		get 
		{ 
			if (Alliance == null)
				return true;
			return Alliance.InviteStatus == Legacy.Wellezo.Zdk.GuildsModelV2.GuildInviteStatus.CLOSED; 
		}
	}

	/// <summary>
	/// Returns the flag icon name - uses default icon if one isn't set
	/// </summary>
	/// <value>The club flag icon.</value>
	public string ClubIcon
	{
		get 
		{
			string icon = "alliancesFlag_01_maxi";
			if (Alliance != null && !string.IsNullOrEmpty(Alliance.BannerIcon))
				icon = Alliance.BannerIcon;
			return icon; 
		}
	}

	/// <summary>
	/// The number of members as a string.
	/// </summary>
	/// <value>The number members.</value>
	public string NumMembers
	{
		get
		{
			if (Alliance == null)
				return kUnknownAllianceInfo;
			return WellezoConvert.ToStringInvariant(Alliance.MemberCount);
		}
	}

	/// <summary>
	/// Max allowed members in the alliance as as string.
	/// </summary>
	/// <value>The max members.</value>
	public string MaxMembers
	{
		get
		{
			return WellezoConvert.ToStringInvariant(AllianceManager.MaximumMembersPerAlliance);
		}
	}

	/// <summary>
	/// Returns the language of this alliance translated into full names e.g. ENG becomes "English"
	/// </summary>
	/// <value>The language.</value>
	public string Language
	{
		get
		{
			string result = string.Empty;
			ZLocManager zLoc = ZLocManager.Instance;
			if (zLoc != null && Alliance != null && !string.IsNullOrEmpty(Alliance.Language) && ZLocManager._languageLocaleTranslation.ContainsKey(Alliance.Language))
			{
				result = "(" + ZLocManager._languageLocaleTranslation[Alliance.Language] + ")";
			}
			return result;
		}
	}

	/// <summary>
	/// Promotes the player to either Leader or Moderator
	/// </summary>
	/// <param name="memberInfo">Member info.</param>
	public void PromotePlayer(AllianceMemberInfo memberInfo)
	{
		// Role changes act on the player's own alliance from AllianceManager, while stats and the
		// follow-up refresh use the viewed Alliance; the two are expected to be the same club on
		// this screen.
		AllianceInfo alliance = AllianceManager.CurrentAlliance;
		if (alliance == null)
			return;

		string playerId = memberInfo.Id;
		string playerName = memberInfo.FriendInfo.FarmName;

		Dictionary<string, object> replacements = new Dictionary<string, object>();
		replacements ["playerName"] = playerName;
		// The role text names the role the member will have after the change: a moderator becomes
		// leader, anyone else is shown as becoming moderator.
		replacements ["role"] = (memberInfo.IsModerator ? Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs","RichProfile_Guild_Leader") : Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs","RichProfile_Guild_Moderator"));

		// A leader matches neither branch, so promoting a leader does nothing.
		if (memberInfo.IsModerator)
		{ 
			// promote moderator to leader
			StatManager.Instance.TrackCount("game_actions", "beach_club", "manage_co-op", "promote_to_leader", Alliance.Id, playerId);
			CommonAsyncProcess("AllianceManager_Promote_Title", "AllianceManager_Leader_AddPrivilege", "AllianceMemberTile_PromotingMember", "AllianceAR_Success", "AllianceAR_Failure", replacements, 
				(callWhenDone) => {
					alliance.PromoteMemberToLeader(playerId, 
						(Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs cba) => {
							// The dialog is told the result before the member list is refreshed,
							// so success or failure shows without waiting on the second request.
							callWhenDone(cba.Result == Legacy.Wellezo.Zdk.GuildsV2.Result.Success);

							Alliance.RefreshMembers(delegate(Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs result)
							{
								// Sanity
								if (this == null)
									return;

								if (_parentViewModel.HandleFatalError(result))
									return;

								// After a role change only the member list is reloaded and
								// regrouped; the alliance details are not requested again.
								PopulatePlayerGrid(Alliance.Members);
							});
						});
				});
		}
		else if (memberInfo.IsMember)
		{ 
			// promote member to moderator
			StatManager.Instance.TrackCount("game_actions", "beach_club", "manage_co-op", "promote_to_moderator", Alliance.Id, playerId);
			CommonAsyncProcess("AllianceManager_Promote_Title", "AllianceManager_Moderator_AddPrivilege", "AllianceMemberTile_PromotingMember", "AllianceAR_Success", "AllianceAR_Failure", replacements, 
				(callWhenDone) => {
					alliance.PromoteMemberToModerator(playerId, 
						(Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs cba) => {
							callWhenDone(cba.Result == Legacy.Wellezo.Zdk.GuildsV2.Result.Success);

							Alliance.RefreshMembers(delegate(Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs result)
							{
								// Sanity
								if (this == null)
									return;

								if (_parentViewModel.HandleFatalError(result))
									return;

								PopulatePlayerGrid(Alliance.Members);
							});
						});
				});
		}
	}

	/// <summary>
	/// Demotes the player to either Moderator or Member
	/// </summary>
	/// <param name="memberInfo">Member info.</param>
	public void DemotePlayer(AllianceMemberInfo memberInfo)
	{
		AllianceInfo alliance = AllianceManager.CurrentAlliance;
		if (alliance == null)
			return;

		string playerId = memberInfo.Id;
		string playerName = memberInfo.FriendInfo.FarmName;

		Dictionary<string, object> replacements = new Dictionary<string, object>();
		replacements ["playerName"] = playerName;
		// The role text names the role after demotion: a leader becomes moderator, anyone else is
		// shown as becoming member.
		replacements ["role"] = (memberInfo.IsLeader ? Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs","RichProfile_Guild_Moderator") : Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs","RichProfile_Guild_Member"));

		// A plain member matches neither branch, so demoting a member does nothing.
		if (memberInfo.IsLeader)
		{ 
			// demote leader to moderator
			StatManager.Instance.TrackCount("game_actions", "beach_club", "manage_co-op", "demote_to_moderator", Alliance.Id, playerId);
			CommonAsyncProcess("AllianceManager_Demote_Title", "AllianceManager_Leader_RemovePrivilege", "AllianceMemberTile_DemotingMember", "AllianceAR_Success", "AllianceAR_Failure", replacements, 
				(callWhenDone) => {
					alliance.DemoteMemberToModerator(playerId, 
						(Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs cba) => {
							callWhenDone(cba.Result == Legacy.Wellezo.Zdk.GuildsV2.Result.Success);

							Alliance.RefreshMembers(delegate(Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs result)
							{
								// Sanity
								if (this == null)
									return;

								if (_parentViewModel.HandleFatalError(result))
									return;

								PopulatePlayerGrid(Alliance.Members);
							});
						});
				});
		}
		else if (memberInfo.IsModerator)
		{ 
			// demote moderator to member
			StatManager.Instance.TrackCount("game_actions", "beach_club", "manage_co-op", "demote_to_member", Alliance.Id, playerId);
			CommonAsyncProcess("AllianceManager_Demote_Title", "AllianceManager_Moderator_RemovePrivilege", "AllianceMemberTile_DemotingMember", "AllianceAR_Success", "AllianceAR_Failure", replacements, 
				(callWhenDone) => {
					alliance.DemoteMemberToMember(playerId, 
						(Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs cba) => {
							callWhenDone(cba.Result == Legacy.Wellezo.Zdk.GuildsV2.Result.Success);

							Alliance.RefreshMembers(delegate(Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs result)
							{
								// Sanity
								if (this == null)
									return;

								if (_parentViewModel.HandleFatalError(result))
									return;

								PopulatePlayerGrid(Alliance.Members);
							});
						});
				});
		}
	}

	/// <summary>
	/// Removes the player from the alliance
	/// </summary>
	/// <param name="memberInfo">Member info.</param>
	public void KickPlayer(AllianceMemberInfo memberInfo)
	{
		AllianceInfo alliance = AllianceManager.CurrentAlliance;
		if (alliance == null)
			return;

		string playerId = memberInfo.Id;
		string playerName = memberInfo.FriendInfo.FarmName;

		Dictionary<string, object> replacements = new Dictionary<string, object>();
		replacements ["playerName"] = playerName;

		StatManager.Instance.TrackCount("game_actions", "beach_club", "manage_co-op", "kick", Alliance.Id, playerId);

		// A member who activated a market boost that is still running cannot be removed; an error
		// dialog is shown instead of the confirmation. The kick has already been counted in stats
		// above by this point.
		foreach (var boost in SocialBoostManager.Instance.GetActiveMarketBoosts())
		{
			if (boost.ActivatorId == playerId)
			{
				SVGenericMultifunctionDialog dialog = SVGenericMultifunctionDialog.OpenLocalized("SocialBoosts_KickMember_Error_Title", "SocialBoosts_KickMember_Error_Desc", lsOkay);
				dialog.DismissOnAnyButton = true;
				dialog.SetLocReplacements(new Dictionary<string, object>(){ {"farmName", playerName} });
				return;
			}
		}

		CommonAsyncProcess(	
			"AllianceMemberTile_EjectMember", 
			"AllianceManager_AreYouSure_Eject", 
			"AllianceMemberTile_EjectingMember", 
			"AllianceAR_Success", 
			"AllianceAR_Failure", 
			replacements,
			(callWhenDone) => 
			{
				alliance.KickMember(playerId, playerName,
					(Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs cba) => {
						callWhenDone(cba.Result == Legacy.Wellezo.Zdk.GuildsV2.Result.Success);
						// A kick changes the member count and totals, so the whole view is
						// reloaded rather than only the member list.
						RefreshContents();
					});
		});
	}


	/// <summary>
	/// Blocks all messages from be shown from this player.
	/// </summary>
	/// <param name="memberInfo">Member info.</param>
	public void BlockPlayer(AllianceMemberInfo memberInfo, System.Action<bool> callback)
	{
		// Sanity check
		if (Alliance == null)
			return;

		// Grab chat conversation
		SVConversationInfo conversation = SVConversationInfo.Get(Alliance.ChatConversationId);
		if (conversation == null)
			return;

		StatManager.Instance.TrackCount("game_actions", "beach_club", "manage_co-op", "block", Alliance.Id, memberInfo.Id);

		// Launch the dialog since messages will be blocked on the servers.
		CommonAsyncProcess(	
			"AllianceAR_BlockPlayer", 
			"AllianceAR_BlockPlayer_AreYouSure", 
			"AllianceAR_BlockingPlayer", 
			"AllianceAR_Success_BlockedPlayer", 
			"AllianceAR_Failure", 
			null, 
			(callWhenDone) => 
			{
				conversation.HideMessagesByTheSender(memberInfo.Id, (bool res) => {
					callWhenDone(res);
					if (callback != null)
						callback(res);
				});

			});
	}

	/// <summary>
	/// Unblocks all messages from being shown from this player.
	/// </summary>
	/// <param name="memberInfo">Member info.</param>
	public void UnblockPlayer(AllianceMemberInfo memberInfo, System.Action<bool> callback)
	{
		// Sanity check
		if (Alliance == null)
			return;

		// Grab chat conversation
		SVConversationInfo conversation = SVConversationInfo.Get(Alliance.ChatConversationId);
		if (conversation == null)
			return;

		// Launch the dialog since messages will be shown on the servers.
		CommonAsyncProcess(	
			"AllianceAR_UnblockPlayer", 
			"AllianceAR_UnblockPlayer_AreYouSure", 
			"AllianceAR_UnblockingPlayer", 
			"AllianceAR_Success", 
			"AllianceAR_Failure", 
			null, 
			(callWhenDone) => 
			{
				conversation.UnhideMessagesByTheSender(memberInfo.Id, (bool res) => {
					callWhenDone(res);
					if (callback != null)
						callback(res);
				});
			});
	}

	/// <summary>
	/// Shows a No/Yes confirmation when a confirm text is given, otherwise goes straight to the
	/// waiting state. yesAction starts the work and must call the supplied action exactly once with
	/// the result, which swaps the dialog to the success or failure text.
	/// </summary>
	private void CommonAsyncProcess(string locTitle, 
		string locBodyAreYouSure, 
		string locBodyPleaseWait, 
		string locBodySuccess,
		string locBodyFailure,
		Dictionary<string, object> locReplacements,
		System.Action<System.Action<bool>> yesAction
	)
	{
		SVGenericMultifunctionDialog mfd = null;
		if (locBodyAreYouSure != null)
		{
			// The buttons are No then Yes, so No is index 0 and Yes index 1.
			mfd = SVGenericMultifunctionDialog.OpenLocalizedWithRedButton(locTitle, locBodyAreYouSure, true, lsNo, lsYes);
			if (locReplacements != null)
			{
				mfd.SetLocReplacements(locReplacements);
			}
			mfd.SetButtonCallbacks(
				() => {
					mfd.Close();
				},
				() => {
					CommonAsyncProcess_ShowPleaseWait(mfd, locTitle, locBodyPleaseWait, locBodySuccess, 
						locBodyFailure, yesAction);
				});
		}
		else
		{
			mfd = SVGenericMultifunctionDialog.OpenLocalized(locTitle, locBodyPleaseWait);
			if (locReplacements != null)
			{
				mfd.SetLocReplacements(locReplacements);
			}
			CommonAsyncProcess_ShowPleaseWait(mfd, locTitle, locBodyPleaseWait, locBodySuccess, 
				locBodyFailure, yesAction);
		}
		// Index 0 is the No button, so the hardware back button acts as No on the confirmation
		// dialog.
		mfd.HardwareBackButtonIndex = 0;
	}

	private void CommonAsyncProcess_ShowPleaseWait(SVGenericMultifunctionDialog mfd, string locTitle, string locBodyPleaseWait, string locBodySuccess,
		string locBodyFailure, System.Action<System.Action<bool>> yesAction)
	{
		mfd.SetLocKeys(locTitle, locBodyPleaseWait);
		mfd.SwitchToWaiting();

		yesAction(
			(bool success)=>
			{
				// mfd is a Unity object, so this catches a dialog destroyed before the async
				// result came back.
				if (mfd == null)
					return;

				string locString = success ? locBodySuccess : locBodyFailure;
				// A null success or failure key closes the dialog instead of showing a result
				// message.
				if (locString != null)
				{
					mfd.SetLocKeys(locTitle, locString, lsOkay);
					mfd.SetButtonCallbacks(() => {mfd.Close();});
					mfd.SwitchToReady();
				}
				else
				{
					mfd.Close();
				}
			});

	}
}
