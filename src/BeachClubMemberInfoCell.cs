/*
 * Backs one row in a club's member list: it shows the member's name, level, capped WRR points,
 * guests sent and role, and offers options, promote, demote, block and kick actions. SetPlayerInfo
 * binds the row to an AllianceMemberInfo, keeps one FriendInfoChanged subscription so the row
 * refreshes itself, and loads the matching Friend record on demand. Every action is forwarded to
 * the parent BeachClubInfoContents, and permission getters decide which actions the local player
 * may use.
 */
using UnityEngine;

using System;
using System.Collections.Generic;


public class BeachClubMemberInfoCell : ViewModelBase
{	
	/// <summary>
	/// Display caps; values at or over a cap show with a trailing "+".
	/// </summary>
	private const int kMaxWrrAverageToDisplay	= 25000;
	private const int kMaxGuestSent				= 50;
	
	private AllianceInfo _alliance;
	private AllianceMemberInfo _memberInfo;
	private BeachClubInfoContents _parentViewModel;
	private Friend _friend;
	private bool _optionsOpened;
	private bool _isBlocked;
	
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		
		if (models.Length > 0 && models[0] is AllianceMemberInfo)
		{
			_memberInfo = models[0] as AllianceMemberInfo;
		}
		
		// If the parent is not a BeachClubInfoContents, _alliance stays null and IsPlayerAlliance
		// is false.
		_parentViewModel = parent as BeachClubInfoContents;
		if (_parentViewModel != null)
		{
			_alliance = _parentViewModel.Alliance;
		}

		SetPlayerInfo(_memberInfo);
	}
	
	public void SetPlayerInfo(AllianceMemberInfo memberInfo)
	{
		// This method is also the FriendInfoChanged handler, so it unsubscribes before
		// subscribing, which keeps one subscription when it re-enters with the same member.
		if (_memberInfo != null)
		{
			_memberInfo.FriendInfoChanged -= SetPlayerInfo;
		}
		
		_memberInfo = memberInfo;
			
		if (_memberInfo != null)
		{
			_memberInfo.FriendInfoChanged += SetPlayerInfo;
			
			var pid = _memberInfo.Id;
			_friend = SocialManager.Instance.GetFriendByPID(pid, false);
			
			// The friend record is fetched in the background, and MemberAsFriend is notified once
			// it arrives.
			if (_friend == null)
			{
				SocialManager.Instance.GetGameDataForFriends(new List<string>{pid}, () =>
				{
					_friend = SocialManager.Instance.GetFriendByPID(pid, false);
					NotifyPropertyChanged("MemberAsFriend");
				}, null, true);
			}
			
			// Blocked state is refreshed only when a chat conversation exists; otherwise the
			// previous value remains.
			if (AllianceChatManager.ChatConversation != null)
			{
				_isBlocked = AllianceChatManager.ChatConversation.ArePlayerIdMessagesHidden(_memberInfo.Id);
			}
		}
		
		NotifyAllPropertiesChanged();
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy ();
		
		if (_memberInfo != null)
		{
			// Unsubscribes so the member object no longer calls back into a destroyed row.
			_memberInfo.FriendInfoChanged -= SetPlayerInfo;
			_memberInfo = null;
		}
	}
	
	public void SetScrollableHitZone(GameObject hitZone)
	{
		if (hitZone != null)
		{
			var colliders = GetComponentsInChildren<BoxCollider>();
			foreach (BoxCollider collider in colliders)
			{
				// Each child collider forwards press and drag to the hit zone, so dragging on the
				// row scrolls the list behind it.
				UIForwardEvents forwardEvts = collider.gameObject.AddComponent<UIForwardEvents>();
				forwardEvts.onPress = forwardEvts.onDrag = true;
				forwardEvts.target = hitZone;
			}
		}
	}
	
	public void OpenRichProfile()
	{
		// The profile needs the loaded Friend, so it stays closed until the background fetch has
		// filled it.
		if (_memberInfo == null || _friend == null)
			return;
		
		// Closes any open rich profile first so only one is shown.
		SVUIManager.Instance.CloseDialogsByType<RichProfileDialog>();
		
		RichProfileDialog dialog = SVUIManager.Instance.OpenCustomDialog<RichProfileDialog>();
		if(dialog != null)
		{
			dialog.Initialize(null, new object[] {
				_friend, // friend
				_alliance // guild
			});
		}
	}
	
	public void OnOptionsButtonClicked()
	{
		// Options open only for another member of the player's own club, and only when the local
		// player leads or moderates it.
		if (!IsPlayerAlliance || IsPlayer || (!_alliance.LocalPlayerIsLeader && !_alliance.LocalPlayerIsModerator))
			return;
		
		_optionsOpened = !_optionsOpened;
		NotifyPropertyChanged("ShowOptions");
	}
	
	public void OnPromoteButtonClicked()
	{
		if (!CanPromote)
			return;
			
		_parentViewModel.PromotePlayer(_memberInfo);
	}
	
	public void OnDemoteButtonClicked()
	{
		if (!CanDemote)
			return;
			
		_parentViewModel.DemotePlayer(_memberInfo);
	}
	
	public void OnBlockButtonClicked()
	{
		if (IsBlocked)
		{
			// _isBlocked changes only when the parent reports success.
			_parentViewModel.UnblockPlayer(_memberInfo, (bool res) => {
				if (res)
				{
					_isBlocked = false;
					NotifyPropertyChanged("IsBlocked");
					NotifyPropertyChanged("BlockedLocKey");
				}
			});
		}
		else
		{
			_parentViewModel.BlockPlayer(_memberInfo, (bool res) => {
				if (res)
				{
					_isBlocked = true;
					NotifyPropertyChanged("IsBlocked");
					NotifyPropertyChanged("BlockedLocKey");
				}
			});
		}
	}
	
	public void OnKickButtonClicked()
	{
		if (!CanKick)
			return;
			
		_parentViewModel.KickPlayer(_memberInfo);
	}
	
	public string MemberName
	{
		get { return _memberInfo == null ? "??" : _memberInfo.FriendInfo.FarmName; }
	}
	
	public int Level
	{
		get { return _memberInfo == null ? 0 : _memberInfo.FriendInfo.Level; }
	}
	
	public string LastWeekWRRPoints
	{
        get 
		{ 
			int lastWeekWrrPts = 0;
			if (_memberInfo != null)
			{
				// Capped at 25000, so 31000 shows as the formatted 25000 followed by "+".
				lastWeekWrrPts = Math.Min(kMaxWrrAverageToDisplay,_memberInfo.WcpPrevPts);
			}
			
			return Legacy.Wellezo.Zdk.ZLocalization.LocaleFormatter.formatNumber(lastWeekWrrPts, "number", false) + ((lastWeekWrrPts == kMaxWrrAverageToDisplay && lastWeekWrrPts != 0)? "+" : String.Empty);
		}
	}
	
	public int BoostsUsed
	{
		get { return 0; }
	}
	
	/// <summary>
	/// Shows the number of guests that a member has sent. If the number is greater than 50, it will display "50+".
	/// </summary>
    public string GuestsSent
    {
        get
        {
			long guestsSent = 0;
			if ( _memberInfo != null) 
			{
				// 73 shows as "50+", and exactly 50 also shows "50+".
				guestsSent = Math.Min(kMaxGuestSent,_memberInfo.KnightsDonated);
			}
			
	    	return guestsSent.ToStringInvariant() + ((guestsSent == kMaxGuestSent && guestsSent != 0)? "+" : String.Empty);
		}
	}
	
	public bool IsPlayer
	{
		get
		{
			if (_memberInfo == null) return false;
			
			// Compares the member's string Id with the invariant text of the local player ID.
			return _memberInfo.Id == SVGameManager.PlayerID.ToStringInvariant();
		}
	}
	
	public bool IsPlayerAlliance
	{
		get { return _alliance != null && AllianceManager.CurrentAlliance != null && AllianceManager.CurrentAlliance.Id == _alliance.Id; }
	}
	
	public bool ShouldShowMoreOptions
	{
		get { return IsPlayerAlliance && !IsPlayer; }
	}
	
	public Friend MemberAsFriend
	{
		get { return _friend; }
	}
	
	public bool IsClubLeader
	{
		get { return _memberInfo != null && _memberInfo.IsLeader; }
	}
	
	public bool IsClubModerator
	{
		get { return _memberInfo != null && _memberInfo.IsModerator; }
	}
	
	public bool CanPromote
	{
		// A leader may promote any non-leader, and a moderator may promote any non-moderator.
		get { return IsPlayerAlliance && _memberInfo != null && ((_alliance.LocalPlayerIsLeader && !_memberInfo.IsLeader) ||
					(_alliance.LocalPlayerIsModerator && !_memberInfo.IsModerator)); }
	}
	
	public bool CanDemote
	{
		// A leader may demote any moderator, and a moderator may demote other moderators who are
		// not leaders.
		get { return IsPlayerAlliance && _memberInfo != null && ((_alliance.LocalPlayerIsLeader && _memberInfo.IsModerator) ||
					(_alliance.LocalPlayerIsModerator && _memberInfo.IsModerator && !_memberInfo.IsLeader)); }
	}
	
	public bool CanKick
	{
		// A leader may kick any member, and a moderator may kick any non-leader.
		get { return IsPlayerAlliance && _memberInfo != null && (_alliance.LocalPlayerIsLeader || (_alliance.LocalPlayerIsModerator && !_memberInfo.IsLeader)); }
	}
	
	public string RoleLocKey
	{
		get { return _memberInfo == null ? "??" : _memberInfo.IsLeader ? "RichProfile_Guild_Leader" : _memberInfo.IsModerator ? "RichProfile_Guild_Moderator" : "RichProfile_Guild_Member"; }
	}
	
	public bool IsBlocked
	{
		get { return _isBlocked; }
	}
	
	public string BlockedLocKey
	{
		get { return _memberInfo == null ? "??" : IsBlocked ? "AllianceCommon_Unblock" : "AllianceCommon_Block"; }
	}
	
	public bool ShowOptions
	{
		// Also requires the player's own club, so the options hide if the row is shown for another
		// club.
		get { return _optionsOpened && IsPlayerAlliance; }
	}
}
