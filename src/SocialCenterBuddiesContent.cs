/*
 * View model for the social center's friends list. It restores the last chosen sort, exposes the
 * cached friends and counts for binding, and chooses an invite flow. Initialize subscribes to the
 * cache's friends-updated event, which rebinds everything, and to the dialog's tab-change event,
 * which marks app friends as seen. OnDestroy removes both handlers. Start initializes with no
 * parent when nothing else has.
 */
using UnityEngine;


public class SocialCenterBuddiesContent : ViewModelBase
{
	/// <summary>
	/// Set from the parent only when the parent is a SocialCenterDialog, and null otherwise.
	/// NonSerialized keeps Unity from saving the reference.
	/// </summary>
	[System.NonSerialized]
	public SocialCenterDialog dialog;
	/// <summary>
	/// Local copy of the sort that UpdateSorting compares against, so selecting the same type does
	/// not resort.
	/// </summary>
	private SocialCenterCacheManager.FriendSortType _currentSort;
	private const string NOFRIENDS_LOC_KEY_FB = "SocialCenter_NoFriendsFB";
	private const string NOFRIENDS_LOC_KEY_NO_FB = "SocialCenter_NoFriendsNoFB";

	
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		
		if (parent)
		{
			dialog = parent as SocialCenterDialog;
		}

		// Restore the last sort type the user selected
		_currentSort = SocialCenterCacheManager.Instance.LastSortType;

		//listen for friends list updates
		SocialCenterCacheManager.OnFriendsListUpdated += SocialCenterCacheManager_OnFriendsListUpdated;

		// Listen for dialog tab switches
		SocialCenterDialog.SocialCenterDialogTabChange += OnMainDialogTabChange;
	}

	/// <summary>
	/// Covers content created without a parent calling Initialize. When a parent initializes first,
	/// IsInitialized prevents a second set of subscriptions.
	/// </summary>
	void Start()
	{
		if (!IsInitialized)
		{
			Initialize(null, null);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		SocialCenterCacheManager.OnFriendsListUpdated -= SocialCenterCacheManager_OnFriendsListUpdated;
		SocialCenterDialog.SocialCenterDialogTabChange -= OnMainDialogTabChange;
	}

	/// <summary>
	/// The handler receives the tab being left, so friends are marked as seen when switching away
	/// from "beach_buddies", not on entering it.
	/// </summary>
	private void OnMainDialogTabChange(string previousTab)
	{
		if (previousTab == "beach_buddies")
		{
			if (SocialManager.Instance)
			{
				SocialCenterCacheManager.Instance.MarkAppFriendsAsSeen();
			}
		}
	}

	private void SocialCenterCacheManager_OnFriendsListUpdated()
	{
		NotifyAllPropertiesChanged();
	}

	/// <summary>
	/// Resorts the cached friends only when the type changes or force is set.
	/// </summary>
	private void UpdateSorting(SocialCenterCacheManager.FriendSortType newSort, bool force = false)
	{
		if (newSort != _currentSort || force)
		{
			SocialCenterCacheManager.Instance.SortAppFriends(newSort);
			_currentSort = newSort;
		}
	}

	/// <summary>
	/// Picks one of three flows. It opens the v2 invite dialog when that experiment is on,
	/// recording the interaction time first. Otherwise it opens the graph invite dialog when the
	/// graph service is available, and in the remaining case it falls back to ShowFBInviteMFS.
	/// </summary>
	public void InviteFriends()
	{
		if (Invitesv2Manager.Instance.Invitesv2ExperimentIsOn)
		{
			//	User tapped the Invite CTA so update the last time they interacted with invite button.
			TuningManager.Instance.SetTuningTimestamp("LastInvitesV2Interaction", SVTime.CurrentUnix());

			Invitesv2_InviteFriendsDialogViewModel d = SVUIManager.Instance.OpenCustomDialog<Invitesv2_InviteFriendsDialogViewModel>();
			d.Initialize(this);
		}
		else if (GraphManager.Instance != null && GraphManager.CheckGraphServiceAvailable())
		{
			SocialCenterInviteFriendsViewModel d = SVUIManager.Instance.OpenCustomDialog<SocialCenterInviteFriendsViewModel>();
			if (d != null)
			{
				d.Initialize(this, null);
			}
		}
		else
		{
			ShowFBInviteMFS();
		}
	}

	public void ShowFBInviteMFS()
	{
		MFSMainDialog.ShowInstallInviteMFS("invite", "social_center", string.Empty, "Invite", SocialManager.RequestType.Invite);
	}

	/// <summary>
	/// Cycles ResortRating, then Level, then HelicopterHelps, then back to ResortRating. Any other
	/// current type stays unchanged, so UpdateSorting does nothing, yet the bindings are refreshed
	/// either way.
	/// </summary>
	public void ChangeSortType()
    {
		SocialCenterCacheManager.FriendSortType newSortType = _currentSort;
		// Cyclicy change between the sort types
		switch (_currentSort)
		{
			case SocialCenterCacheManager.FriendSortType.ResortRating:
				newSortType = SocialCenterCacheManager.FriendSortType.Level;
				break;
			case SocialCenterCacheManager.FriendSortType.Level:
				newSortType = SocialCenterCacheManager.FriendSortType.HelicopterHelps;
				break;
			case SocialCenterCacheManager.FriendSortType.HelicopterHelps:
				newSortType = SocialCenterCacheManager.FriendSortType.ResortRating;
				break;
		}

		UpdateSorting(newSortType);

		// Update any bindings anyhow
		NotifyAllPropertiesChanged();
	}

	public SocialCenterCacheManager.FriendSortType CurrentSortType
	{
		get
		{
			return _currentSort;
		}
	}

    /// <summary>
    /// Null while loading or when the cache has no list; otherwise a new array copy on each read.
    /// </summary>
    public GraphFriend[] Friends
    {
        get
        {
            if (!IsLoadingFriends &&
                SocialCenterCacheManager.Instance.FriendsToDisplay != null)
            {
                return SocialCenterCacheManager.Instance.FriendsToDisplay.ToArray();
            }
            return null;
        }
    }

    public bool HasFriends
    {
        get
        {
            return SocialCenterCacheManager.Instance.FriendsToDisplay != null ? SocialCenterCacheManager.Instance.FriendsToDisplay.Count > 0 : false;
        }
    }

    /// <summary>
    /// Reports loading only when friends can come from the graph service or Facebook. Otherwise
    /// there is nothing to wait for and it returns false.
    /// </summary>
    public bool IsLoadingFriends
    {
        get
        {
            if (GraphManager.ShouldUseGraphService() || SocialManager.IsFacebookAuthenticated)
            {
                return !SocialCenterCacheManager.Instance.AreFriendsLoaded();
            }
            return false;
        }
    }

    /// <summary>
    /// Shows the spinner only while loading with nothing cached to display. HasFriends reads the
    /// cache directly, whereas Friends returns null during loading.
    /// </summary>
    public bool ShowLoadingSpinner
    {
        get
        {
            return IsLoadingFriends && !HasFriends;
        }
    }

	public bool InvitesV2Available
	{
		get
		{
			return Invitesv2Manager.Instance != null && Invitesv2Manager.Instance.Invitesv2ExperimentIsOn;
		}
	}

	/// <summary>
	/// Picks the empty-list message key by whether Facebook is authenticated.
	/// </summary>
	public string GetNoFriendsLocKey
	{
		get
		{
			return SocialManager.IsFacebookAuthenticated ? NOFRIENDS_LOC_KEY_FB : NOFRIENDS_LOC_KEY_NO_FB;
		}
	}

	public bool IsFacebookConnected
	{
		get
		{
			return SocialManager.IsFacebookAuthenticated;
		}
	}
	
	
	public int GetInviteRewardAmount
	{
		get
		{
			return Invitesv2Manager.Instance.GetInviteThanksLootAmount;
		}
	}
	
	public string GetFriendCount
	{
		get
		{
			return WellezoConvert.ToStringInvariant(GraphManager.Instance.Friends.GetNumFriends());
		}
	}
	
	public string GetFriendCapacity
	{
		get
		{
			return WellezoConvert.ToStringInvariant(GraphManager.MaxNumFriends);
		}
	}
}
