/*
 * Lists Facebook friends in a streaming scroll panel, lets the player tick friends, and sends a
 * request to the ticked ones through WellezoMiSocial. Start waits for friend-data notifications
 * while friends are still loading. Refresh then filters, orders and caps the list, and the panel
 * pulls rows back through PerformFetch and PopulateCell. Selection is stored as a default state
 * plus per-user overrides in _state, and toggles, the select button and sending all read it. A
 * successful send records each friend's request time, which puts them on cooldown, then refreshes
 * and reports the sent friends through OnRequestSent.
 */
using Legacy.Wellezo.Zdk;
using Legacy.Wellezo.Zdk.ZLocalization;
using StreamingScrollPanelListExtension;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MFSDialog : MonoBehaviour, ISVStreamingScrollPanel
{
	/// <summary>
	/// Picks which SocialManager friend collection GetFriendsToShow reads; All reads SocialFriends.
	/// </summary>
	protected enum FriendType
	{
		All,
		AppUser,
		NonAppUser
	}

	public GameObject FriendCellPrefab;

	public UILabel NoFriendMsg;

	public UIButton SendButton;

	public UILabel SendButtonLabel;

	public UIButton SelectButton;

	public UIInput SearchBar;

	public SVButtonCallDelegate SearchButton;

	public UILabel Title;

	public UILabel Desc;

	public SVStreamingScrollPanelDataManager StreamingScrollPanelDataManager;

	public GameObject SpinnerPrefab;

	public GameObject SpinnerAnchor;

	public bool EnableFriendContextMenu = true;

	public bool StatCancelOnDestroy = true;

	/// <summary>
	/// Current search text. When non-empty, it filters names and also lets friends on cooldown
	/// appear.
	/// </summary>
	protected string _searchString = string.Empty;

	/// <summary>
	/// _source, _sourceArgName and _sourceArgValue are passed to stat tracking for each sent
	/// request; SetupTracking sets them.
	/// </summary>
	protected string _source = "unknown";

	protected string _sourceArgName = string.Empty;

	protected string _sourceArgValue = string.Empty;

	protected string _fbTitle = string.Empty;

	protected string _fbMsg = string.Empty;

	protected bool _showFriendPlaysGame = true;

	protected GameObject _spinner;

	/// <summary>
	/// When true, PopulateCell overwrites each status label with the friend's likelihood values and
	/// last play timestamp.
	/// </summary>
	public static bool showDebugInfo = false;

	/// <summary>
	/// Stays true until the first Refresh records the drag panel's starting position.
	/// </summary>
	private bool _firstPopulate = true;

	/// <summary>
	/// Stays true until the first PerformFetch, which selects every friend.
	/// </summary>
	protected bool _firstFetch = true;

	/// <summary>
	/// Friends queued for the current send, keyed by UserId; the success callback reads this and
	/// then clears it.
	/// </summary>
	protected Dictionary<string, Friend> _pendingFbInvites;

	/// <summary>
	/// Selection used for any friend with no entry in _state; set by SetAllCellsSelected.
	/// </summary>
	protected bool _defaultState;

	/// <summary>
	/// Per-UserId selection overrides from individual checkbox toggles.
	/// </summary>
	protected Dictionary<string, bool> _state;

	protected bool _allSelected;

	protected bool _anySelected;

	protected SocialManager.RequestType _requestType;

	protected Dictionary<string, string> _fbArgs;

	/// <summary>
	/// Set once a non-empty send starts. If it is still false on destroy, a cancel stat is tracked.
	/// </summary>
	protected bool _didSend;

	/// <summary>
	/// Called with true and the friends whose requests went out, or with false and null on error.
	/// </summary>
	public Action<bool, List<Friend>> OnRequestSent;

	/// <summary>
	/// When set, replaces the random shuffle as the order applied before the list is capped.
	/// </summary>
	protected MFSCustomSorting.CustomSortDelegate _customSortFunction;

	/// <summary>
	/// Only this many friends are passed to the panel after ordering.
	/// </summary>
	public const int MAX_FRIENDS_DISPLAY_FB = 50;

	protected List<Friend> _friendsToShow;

	private Vector3 _startingDragPanelPosition;

	protected MFSDialog.FriendType friendType;

	protected bool AllSelected
	{
		get
		{
			return this._allSelected;
		}
		set
		{
			this._allSelected = value;
			if (this.SelectButton != null)
			{
				// The select tab is active when not every friend is ticked, so clicking it selects
				// all. Once all are ticked, it flips to deselect.
				this.SelectButton.GetComponent<SVTab>().IsActive = !this._allSelected;
			}
		}
	}

	protected bool AnySelected
	{
		get
		{
			return this._anySelected;
		}
		set
		{
			this._anySelected = value;
			// The send button only follows the selection when it has a Collider.
			if (this.SendButton != null && this.SendButton.GetComponent<Collider>() != null)
			{
				this.SendButton.isEnabled = this._anySelected;
			}
		}
	}

	public void SetupTracking(string source, string argName = "", string argValue = "")
	{
		this._source = source;
		this._sourceArgName = argName;
		this._sourceArgValue = argValue;
	}

	protected virtual void Start()
	{
		this._state = new Dictionary<string, bool>();
		this._pendingFbInvites = new Dictionary<string, Friend>();
		// Search runs when the search button fires, not on each keystroke.
		this.SearchButton.OnActivateMethod = delegate(SVButtonCallDelegate d)
		{
			this.OnInput();
		};
		this.SendButtonLabel.text = ZLoc.T("Dialogs", "MFS_Invite_Friends", null);
		if (this.SpinnerPrefab != null)
		{
			this._spinner = NGUITools.AddChild(this.SpinnerAnchor, this.SpinnerPrefab);
			if (this._spinner != null)
			{
				if (this._spinner.GetComponent<FadeGroup>() == null)
				{
					this._spinner.AddComponent<FadeGroup>();
				}
				this._spinner.SetActive(true);
			}
		}
		this.SendButton.isEnabled = false;
		this.SelectButton.isEnabled = false;
		this.NoFriendMsg.gameObject.SetActive(false);
		// If Facebook friends or friend blobs are still loading, or invitable friends have not
		// arrived, this waits for the data notifications; otherwise it populates now.
		if (WellezoMiSocial.isLoadingFriends.ContainsKey(ZDKSNID.Facebook) && WellezoMiSocial.isLoadingFriends[ZDKSNID.Facebook])
		{
			SVEngineNotifications.FriendsDataUpdated += new SVEngineNotifications.FriendsDataUpdatedHandler(this.OnFriendsDataUpdated);
			SVEngineNotifications.InvitableFriendsDataUpdated += new Action(this.OnFriendsDataUpdated);
		}
		else if (SocialManager.IsRetrievingFriendBlobs || SocialManager.Instance == null || !SocialManager.Instance.ReceivedInvitableFriends)
		{
			SVEngineNotifications.FriendsDataUpdated += new SVEngineNotifications.FriendsDataUpdatedHandler(this.OnFriendsDataUpdated);
			SVEngineNotifications.InvitableFriendsDataUpdated += new Action(this.OnFriendsDataUpdated);
		}
		else
		{
			this.Refresh();
		}
	}

	private void OnDestroy()
	{
		SVEngineNotifications.FriendsDataUpdated -= new SVEngineNotifications.FriendsDataUpdatedHandler(this.OnFriendsDataUpdated);
		SVEngineNotifications.InvitableFriendsDataUpdated -= new Action(this.OnFriendsDataUpdated);
		// A dialog that closes without ever sending counts as a cancel for the request type.
		if (StatManager.Instance != null && this.StatCancelOnDestroy && !this._didSend)
		{
			StatManager.Instance.TrackCount("game_actions", "mfs", this._requestType.ToString(), "cancel", 1);
		}
	}

	private void OnFriendsDataUpdated()
	{
		this.OnFriendsDataUpdated(false);
	}

	private void OnFriendsDataUpdated(bool error)
	{
		if (error)
		{
			this.NoFriendMsg.gameObject.SetActive(true);
			this.SendButton.isEnabled = false;
			this.SelectButton.isEnabled = false;
		}
		else if ((!WellezoMiSocial.isLoadingFriends.ContainsKey(ZDKSNID.Facebook) || !WellezoMiSocial.isLoadingFriends[ZDKSNID.Facebook]) && !SocialManager.IsRetrievingFriendBlobs && SocialManager.Instance != null && SocialManager.Instance.ReceivedInvitableFriends)
		{
			// Data counts as complete only when Facebook loading, blob retrieval and the invitable
			// friends are all done. Only then does it unsubscribe and populate; otherwise it keeps
			// waiting for the next notification.
			SVEngineNotifications.FriendsDataUpdated -= new SVEngineNotifications.FriendsDataUpdatedHandler(this.OnFriendsDataUpdated);
			SVEngineNotifications.InvitableFriendsDataUpdated -= new Action(this.OnFriendsDataUpdated);
			this.Refresh();
		}
	}

	private void OnInput()
	{
		// Refreshes only when the text has changed since the last search.
		if (this._searchString != this.SearchBar.value)
		{
			this._searchString = this.SearchBar.value;
			this.Refresh();
		}
	}

	private void OnInviteClick()
	{
		this.SendInvites();
	}

	private void OnToggleOneFriend(bool isChecked, FriendCell cell)
	{
		// Null UserIds are not stored, but the any/all flags are still recomputed.
		Friend friend = cell.Friend;
		if (friend != null && friend.UserId != null)
		{
			this._state[friend.UserId] = isChecked;
		}
		bool anySelected = false;
		bool allSelected = true;
		// Recomputes both flags over all shown friends from their overrides or the default. For
		// example, three friends with default true and one unticked give any true and all false.
		foreach (Friend friend2 in this._friendsToShow)
		{
			bool isSelected;
			if (!this._state.TryGetValue(friend2.UserId, out isSelected))
			{
				isSelected = this._defaultState;
			}
			anySelected |= isSelected;
			allSelected &= isSelected;
		}
		this.AnySelected = anySelected;
		this.AllSelected = allSelected;
	}

	private void OnSelectClick()
	{
		// Reads the tab before AllSelected changes it. Active means not all were selected, so this
		// selects all; inactive means this deselects all.
		bool isActive = this.SelectButton.GetComponent<SVTab>().IsActive;
		this.SetAllCellsSelected(isActive);
		this.AllSelected = isActive;
		this.AnySelected = isActive;
	}

	private void ClearPanel()
	{
		this.StreamingScrollPanelDataManager.StreamingPanel.Clear(false);
		this.AnySelected = false;
		this.AllSelected = false;
	}

	protected void Refresh()
	{
		// Unity's overloaded equality makes a destroyed component compare equal to null, so a late
		// notification exits here.
		if (this == null)
		{
			return;
		}
		if (this._spinner != null)
		{
			this._spinner.GetComponent<FadeGroup>().Alpha = 0f;
		}
		this.ClearPanel();
		this.SetupFriends();
		if (this._firstPopulate)
		{
			// The first populate records the scroll origin, and later refreshes move the drag
			// panel back to it by the difference.
			this._startingDragPanelPosition = this.StreamingScrollPanelDataManager.StreamingPanel.DragPanel.transform.localPosition;
			this._firstPopulate = false;
		}
		else
		{
			this.StreamingScrollPanelDataManager.StreamingPanel.DragPanel.MoveRelative(this._startingDragPanelPosition - this.StreamingScrollPanelDataManager.StreamingPanel.DragPanel.transform.localPosition);
		}
	}

	protected virtual List<Friend> GetFriendsToShow()
	{
		List<Friend> list = new List<Friend>(0);
		Dictionary<string, Friend>.ValueCollection valueCollection;
		if (this.friendType == MFSDialog.FriendType.AppUser)
		{
			valueCollection = SocialManager.Instance.AppUserFriends.Values;
		}
		else if (this.friendType == MFSDialog.FriendType.NonAppUser)
		{
			valueCollection = SocialManager.Instance.InvitableUserFriends.Values;
		}
		else
		{
			valueCollection = SocialManager.Instance.SocialFriends.Values;
		}
		// Keeps a friend only if it is not the player, its name contains the search text ignoring
		// case, it is off cooldown or a search is active, and its SnId is Facebook's.
		foreach (Friend friend in valueCollection)
		{
			if (!(friend.PlayerID == SVGameManager.PlayerID.ToStringInvariant()))
			{
				if (!(this._searchString != string.Empty) || friend.Name.IndexOf(this._searchString, StringComparison.OrdinalIgnoreCase) >= 0)
				{
					if (this._searchString != string.Empty || SocialManager.Instance.IsFriendRequestOutdated(friend.ZID, this._requestType))
					{
						if (friend.SnId == ((int)ZDKSNID.Facebook).ToStringInvariant())
						{
							list.Add(friend);
						}
					}
				}
			}
		}
		return list;
	}

	private void SetupFriends()
	{
		this._friendsToShow = this.GetFriendsToShow();
		if (this._friendsToShow.Count == 0)
		{
			this.NoFriendMsg.gameObject.SetActive(true);
			this.SendButton.isEnabled = false;
			this.SelectButton.gameObject.SetActive(false);
			return;
		}
		this.NoFriendMsg.gameObject.SetActive(false);
		this.SelectButton.gameObject.SetActive(true);
		this.SelectButton.isEnabled = true;
		// Without a custom sort, the order is random on each refresh, so which friends fall within
		// the cap changes too.
		if (this._customSortFunction == null)
		{
			MFSDialog.Shuffle(this._friendsToShow);
		}
		else
		{
			this._customSortFunction.Invoke(ref this._friendsToShow);
		}
		// Capping happens after ordering, so the order chosen above decides which friends remain.
		this._friendsToShow = this._friendsToShow.GetRangeSafe(0, MFSDialog.MAX_FRIENDS_DISPLAY_FB);
		this.StreamingScrollPanelDataManager.Reset(true);
	}

	public void PerformFetch(int fetchOffset, int fetchLimit, SVStreamingScrollPanelDataManager.FetchDataCallback callback)
	{
		if (this._friendsToShow != null && callback != null)
		{
			// The first fetch ticks every friend by default, so the dialog opens fully selected.
			if (this._firstFetch)
			{
				this.SetAllCellsSelected(true);
				this.AllSelected = true;
				this.AnySelected = true;
				this._firstFetch = false;
			}
			List<Friend> rangeSafe = this._friendsToShow.GetRangeSafe(fetchOffset, fetchLimit);
			// Friends are boxed to object for the panel callback, and PopulateCell casts them
			// back.
			callback(fetchOffset, fetchLimit, new List<object>(from m in rangeSafe
			select (object)m));
		}
	}

	/// <summary>
	/// Fisher-Yates shuffle in place. For 3 items it swaps position 2 with a random index from 0 to
	/// 2, then position 1 with index 0 or 1.
	/// </summary>
	public static void Shuffle(List<Friend> list)
	{
		System.Random random = new System.Random();
		int last = list.Count;
		while (last > 1)
		{
			last--;
			int index = random.Next(last + 1);
			Friend value = list[index];
			list[index] = list[last];
			list[last] = value;
		}
	}

	public void PopulateCell(GameObject cellGameObject, object data)
	{
		Friend friend = (Friend)data;
		FriendCell component = cellGameObject.GetComponent<FriendCell>();
		if (component != null && friend != null)
		{
			component.Setup(friend, FriendCell.State.MFS, 0, !string.IsNullOrEmpty(friend.PlayerID), false);
			// Friends still on cooldown show an unticked, hidden checkbox and a cooldown label
			// instead of a selection.
			if (!SocialManager.Instance.IsFriendRequestOutdated(friend.ZID, this._requestType))
			{
				component.MFSCheckBox.value = false;
				component.MFSCheckBox.gameObject.SetActive(false);
				component.MFSStatusLabel.text = ZLoc.T("Dialogs", "MFS_Friend_InCoolDown", null);
			}
			else
			{
				bool value;
				if (!this._state.TryGetValue(friend.UserId, out value))
				{
					value = this._defaultState;
				}
				component.MFSCheckBox.value = value;
				int playsAppToShow = friend.GetPlaysAppToShow();
				// Shows which other app the friend plays when there is one (-1 means none) and the
				// option is on.
				if (playsAppToShow != -1 && this._showFriendPlaysGame)
				{
					string gameName = ZLoc.T("Dialogs", "Game_" + (WellezoApps.AppCode)playsAppToShow, null);
					component.MFSStatusLabel.text = ZLoc.T2("Dialogs", "Game_FriendPlays", new object[]
					{
						"game",
						gameName
					});
				}
				if (MFSDialog.showDebugInfo)
				{
					component.MFSStatusLabel.text = string.Concat(new object[]
					{
						friend.installLiklihood,
						" ",
						friend.churnLiklihood,
						" ",
						friend.lastPlayTimeStamp
					});
				}
			}
			component.SetupForwardEvents(this.StreamingScrollPanelDataManager.StreamingPanel.ScrollableHitZone);
			component.EnableContextMenu = this.EnableFriendContextMenu;
			// Each populated cell reports checkbox changes back to OnToggleOneFriend.
			component.OnToggleCheckbox = new FriendCell.ToggleCheckBoxHandler(this.OnToggleOneFriend);
		}
	}

	protected List<string> GetFriendsToSendTo()
	{
		List<string> list = new List<string>(0);
		foreach (Friend friend in this._friendsToShow)
		{
			bool flag;
			if (!this._state.TryGetValue(friend.UserId, out flag))
			{
				flag = this._defaultState;
			}
			// Re-applies the selection, cooldown, self and search filters, so only ticked friends
			// who are still eligible get the request.
			if (!(!flag) && SocialManager.Instance.IsFriendRequestOutdated(friend.ZID, this._requestType))
			{
				if (!(friend.PlayerID == SVGameManager.PlayerID.ToStringInvariant()))
				{
					if (!(this._searchString != string.Empty) || friend.Name.IndexOf(this._searchString, StringComparison.OrdinalIgnoreCase) >= 0)
					{
						if (!string.IsNullOrEmpty(friend.UserId))
						{
							list.Add(friend.UserId);
						}
						// Every eligible friend is queued for the success callback, keyed by
						// UserId.
						this._pendingFbInvites[friend.UserId] = friend;
					}
				}
			}
		}
		return list;
	}

	protected virtual List<string> SendInvites()
	{
		List<string> friendsToSendTo = this.GetFriendsToSendTo();
		this.SendInvites(friendsToSendTo);
		return friendsToSendTo;
	}

	protected void SendInvites(List<string> snUids)
	{
		// An empty selection sends nothing and leaves _didSend false.
		if (snUids.Count > 0)
		{
			this._didSend = true;
			WellezoMiSocial.SendRequestToFriendsWithSnuids(snUids, ZDKSNID.Facebook, this._fbTitle, this._fbMsg, this._fbArgs, new Action<List<string>>(this.FBRequestSuccessCallback), new Action(this.FBRequestErrorCallback));
		}
	}

	protected void FBRequestSuccessCallback(List<string> snuids)
	{
		if (this == null)
		{
			return;
		}
		List<Friend> list = new List<Friend>(0);
		// For gifts, every numeric snuid is tracked, and every queued friend is marked and
		// reported, whichever snuids came back.
		if (this._requestType == SocialManager.RequestType.SendGift)
		{
			foreach (string snuid in snuids)
			{
				long numericId;
				if (long.TryParse(snuid, out numericId))
				{
					MFSDialog.TrackRequestSent(snuid, this._source, this._sourceArgName, this._sourceArgValue);
				}
			}
			foreach (Friend friend in this._pendingFbInvites.Values)
			{
				SocialManager.Instance.SetFriendRequestTime(friend.ZID, this._requestType);
				list.Add(friend);
			}
		}
		else
		{
			// Otherwise only returned snuids that match a queued friend count. The destination is
			// the snuid for non-app users and the friend's ZID for the other friend types.
			foreach (string snuid in snuids)
			{
				Friend friend;
				if (this._pendingFbInvites.TryGetValue(snuid, out friend))
				{
					string destinationId = snuid;
					if (this.friendType != MFSDialog.FriendType.NonAppUser)
					{
						destinationId = friend.ZID;
					}
					// For speed seed requests, the tracked arg value depends on whether 3x is
					// available for that friend, and the field keeps the last value written.
					if (this._requestType == SocialManager.RequestType.SendSpeedSeed)
					{
						if (FacebookGiftingManager.Instance.Is3xAvailable(snuid))
						{
							this._sourceArgValue = "3x_sunshine";
						}
						else
						{
							this._sourceArgValue = "sunshine";
						}
					}
					MFSDialog.TrackRequestSent(destinationId, this._source, this._sourceArgName, this._sourceArgValue);
					SocialManager.Instance.SetFriendRequestTime(destinationId, this._requestType);
					list.Add(friend);
				}
			}
		}
		// The queue is cleared even for friends not returned, so a later send does not report
		// them.
		this._pendingFbInvites.Clear();
		if (list.Count > 0)
		{
			// Refreshing rebuilds the list, so friends just put on cooldown drop out.
			this.Refresh();
		}
		if (this.OnRequestSent != null)
		{
			this.OnRequestSent(true, list);
		}
	}

	protected void FBRequestErrorCallback()
	{
		if (this.OnRequestSent != null)
		{
			this.OnRequestSent(false, null);
		}
	}

	protected static void TrackRequestSent(string destinationId, string source, string sourceArgName, string sourceArgValue)
	{
		try
		{
			long now = SVTime.CurrentUnix();
			// The destination id must parse as a 64-bit integer for the stat message.
			List<long> to = new List<long>(0)
			{
				Convert.ToInt64(destinationId)
			};
			StatManager.Instance.TrackMessage(to, "request", "ok", source, sourceArgName, sourceArgValue, now.ToStringInvariant());
		}
		catch (FormatException)
		{
			// On a format error, this keeps only the digits, at most 19, and retries with them;
			// for example, 'ab12c3' becomes '123'. If nothing was removed the retry is skipped,
			// which ends the recursion.
			string digitsOnly = string.Empty;
			string digits = "0123456789";
			foreach (char c in destinationId)
			{
				if (digits.Contains(c))
				{
					digitsOnly += c;
				}
				if (digitsOnly.Length > 18)
				{
					break;
				}
			}
			if (digitsOnly != destinationId)
			{
				MFSDialog.TrackRequestSent(digitsOnly, source, sourceArgName, sourceArgValue);
			}
		}
		catch (Exception)
		{
		}
	}

	private void SelectAll()
	{
		this.SetAllCellsSelected(true);
	}

	private void UnSelectAll()
	{
		this.SetAllCellsSelected(false);
	}

	private void SetAllCellsSelected(bool select)
	{
		if (this._friendsToShow == null)
		{
			return;
		}
		// Resets the selection to one default with no overrides, then updates only the visible
		// cells; other cells get the default when PopulateCell runs.
		this._defaultState = select;
		this._state.Clear();
		foreach (GameObject cell in this.StreamingScrollPanelDataManager.StreamingPanel.GetVisibleCells())
		{
			FriendCell friendCell = cell.GetComponent<FriendCell>();
			if (friendCell != null)
			{
				friendCell.MFSCheckBox.value = select;
			}
		}
	}
}
