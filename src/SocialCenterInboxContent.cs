/*
 * Drives the social center inbox tab. It builds one card per active inbox message into a table,
 * builds a paged reel of news cards into a grid, and tracks which news card is shown. Initialize
 * subscribes to inbox updates, tab changes and panel snaps, refreshes club requests, and fills the
 * table; it fills the reel only when in-game messaging is available. OnDestroy unsubscribes and
 * marks messages read. Gift cards call back into RemoveInboxItem, and every change of the reel
 * index sends a view statistic. Banner limits and alert lists come from settings in the proto
 * database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SocialCenterInboxContent : ViewModelBase
{
	[System.NonSerialized]
	public SocialCenterDialog dialog;
	public UITable Table;
	public UIGrid NewsGrid;
	public SVSnappedPanel SnappedPanel;
	public GameObject FriendRequestPrefab;
	public GameObject NewsCardPrefab;
	public GameObject GiftCardPrefab;
	public GameObject ClubInvitePrefab;
	public GameObject ClubRequestPrefab;
	public GameObject NewsHintPrefab;
	public GameObject NewsMOTDPrefab;
	public GameObject NewsUpdatePrefab;
	public GameObject NewsAlertPrefab;
	public GameObject NewsIAPPrefab;
	private List<BaseInboxMessage> _messages;
	private List<YellowboxConfiguration> _currentYellowBox;
	private List<ProtoGameNews> _currentNews;
	private int _currentIndex;
	private int _newsCount;

	public SocialCenterInboxContent()
	{
	}

	public int MaxMOTDBannersToShow
	{
		get
		{
			// The setting is unboxed directly, so it must be stored as an int. A null or
			// differently typed value throws.
			return (int)SVProtoDatabase.GetSetting("MaxMOTDBannersToShow");
		}
	}

	public int MaxBannersToShow
	{
		get
		{
			return (int)SVProtoDatabase.GetSetting("MaxBannersToShow");
		}
	}

	public string[] YellowBoxAlerts
	{
		get
		{
			// Spaces are stripped before splitting, so "a, b" yields ["a","b"]. A null or empty
			// setting returns null, not an empty array.
			string setting = (string)SVProtoDatabase.GetSetting("YellowBoxAlerts");
			if (SVExtensions.IsNotNullOrEmpty(setting))
			{
				return setting.Replace(" ", string.Empty).Split(new char[]
				{
					','
				});
			}
			return null;
		}
	}

	public string[] YellowBoxAlertOverrides
	{
		get
		{
			string setting = (string)SVProtoDatabase.GetSetting("YellowBoxAlertOverrides");
			if (SVExtensions.IsNotNullOrEmpty(setting))
			{
				return setting.Replace(" ", string.Empty).Split(new char[]
				{
					','
				});
			}
			return null;
		}
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		if (parent != null)
		{
			this.dialog = (parent as SocialCenterDialog);
		}
		// Each subscription is undone in OnDestroy with an equal delegate built from the same
		// method.
		SocialCenterCacheManager.OnInboxMessagesUpdated += new Action(this.SocialCenterCacheManager_OnInboxMessagesUpdated);
		SocialCenterDialog.SocialCenterDialogTabChange += new Action<string>(this.OnMainDialogTabChange);
		SVEngineNotifications.PanelSnapped += new SVEngineNotifications.PanelSnappedHandler(this.SVEngineNotifications_PanelSnapped);
		// The club refresh completes in a callback, so its requests reach the table only later,
		// through the cache's update event.
		this.RefreshClubRequests();
		this.UpdateInboxTable();
		if (SocialCenterNewsManager.Instance.InGameMessagingAvailable())
		{
			this.UpdateNewsReel();
		}
	}

	private void Start()
	{
		// Used when no parent called Initialize; it passes a null parent and null models.
		if (!this.IsInitialized)
		{
			this.Initialize(null, null);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		SocialCenterCacheManager.OnInboxMessagesUpdated -= new Action(this.SocialCenterCacheManager_OnInboxMessagesUpdated);
		SocialCenterDialog.SocialCenterDialogTabChange -= new Action<string>(this.OnMainDialogTabChange);
		SVEngineNotifications.PanelSnapped -= new SVEngineNotifications.PanelSnappedHandler(this.SVEngineNotifications_PanelSnapped);
		// Closing the inbox marks every loaded message read.
		this.MarkMessagesRead();
	}

	private void SocialCenterCacheManager_OnInboxMessagesUpdated()
	{
		this.UpdateInboxTable();
	}

	private void OnMainDialogTabChange(string previousTab)
	{
		// The event carries the tab being left. Leaving the inbox marks messages read; any other
		// change, while this component is active and enabled, rebuilds the news reel.
		if (previousTab == "inbox")
		{
			this.MarkMessagesRead();
		}
		else if (base.isActiveAndEnabled && SocialCenterNewsManager.Instance.InGameMessagingAvailable())
		{
			// Old news cards are destroyed first so that UpdateNewsReel does not append to them.
			NGUITools.DestroyChildren(this.NewsGrid.transform);
			this.UpdateNewsReel();
			this.NewsGrid.Reposition();
		}
	}

	private void SVEngineNotifications_PanelSnapped(GameObject panel, GameObject gameObject)
	{
		if (SocialCenterNewsManager.Instance.InGameMessagingAvailable() && this.SnappedPanel != null)
		{
			// Only snaps on this content's own panel move the index, which becomes the snapped
			// card's position in the grid.
			if (this.SnappedPanel.Panel == panel)
			{
				UIGrid component = this.SnappedPanel.Grid.GetComponent<UIGrid>();
				if (component != null)
				{
					this._currentIndex = component.GetIndex(gameObject.transform);
					this.SendViewStat();
					this.NotifyAllPropertiesChanged();
				}
			}
		}
	}

	public void RemoveInboxItem(GameObject inboxCard, BaseInboxMessage message)
	{
		// The card is destroyed after 1 second and the table repositions at 1.1 seconds, so the
		// layout closes the gap after the card is gone. The message leaves the local list at once,
		// which updates HaveThingsToShowInInbox.
		UnityEngine.Object.Destroy(inboxCard, 1f);
		base.StartCoroutine(this.RepositionAfterSeconds(1.1f));
		this._messages.Remove(message);
		this.NotifyAllPropertiesChanged();
	}

	private IEnumerator RepositionAfterSeconds(float delay)
	{
		yield return new WaitForSeconds(delay);
		this.Table.Reposition();
		yield break;
	}

	private void RefreshMessages()
	{
		this._messages = SocialCenterCacheManager.Instance.GetInboxMessages();
	}

	private void RefreshClubRequests()
	{
		if (AllianceManager.CurrentAlliance != null)
		{
			AllianceManager.CurrentAlliance.RefreshRequesters(delegate(Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs result)
			{
				// Unity's overloaded equality makes this true once the component is destroyed, so
				// a late callback does nothing.
				if (this == null)
				{
					return;
				}
				if (result.Result == Legacy.Wellezo.Zdk.GuildsV2.Result.Success)
				{
					AllianceInviteManager.FilterOutDisbandedInvites(null);
					// The cache is asked to rebuild the inbox list only after a successful refresh
					// that found at least one requester.
					if (AllianceManager.CurrentAlliance.Requesters != null && AllianceManager.CurrentAlliance.Requesters.Count > 0)
					{
						SocialCenterCacheManager.Instance.CheckUpdateInboxList();
					}
				}
			}, true);
		}
	}

	public void UpdateNewsReel()
	{
		// Downloaded yellowbox configurations come first and each takes one slot. Each getter then
		// receives the slots left, appends to _currentNews and returns how many it used. With
		// MaxBannersToShow 5 and 2 configurations, 3 slots remain; if the yellowbox and update
		// getters return 1 and 2, the MOTD and hint getters get 0.
		this._currentNews = new List<ProtoGameNews>();
		int slotsLeft = this.MaxBannersToShow;
		this._currentYellowBox = SocialCenterNewsManager.Instance.GetDownloadedYellowboxData();
		for (int i = 0; i < this._currentYellowBox.Count; i++)
		{
			this.CreateNewsCard(this.NewsAlertPrefab, this._currentYellowBox[i]);
		}
		slotsLeft -= this._currentYellowBox.Count;
		slotsLeft -= SocialCenterNewsManager.Instance.GetCurrentYellowboxData(ref this._currentNews, slotsLeft);
		slotsLeft -= SocialCenterNewsManager.Instance.GetCurrentUpdateBannerData(ref this._currentNews, slotsLeft);
		slotsLeft -= SocialCenterNewsManager.Instance.GetCurrentMOTDBannerData(ref this._currentNews, slotsLeft);
		slotsLeft -= SocialCenterNewsManager.Instance.GetCurrentHintBannerData(ref this._currentNews, slotsLeft);
		// News of a type with no case here gets no card, but it still counts in _newsCount.
		for (int i = 0; i < this._currentNews.Count; i++)
		{
			switch (this._currentNews[i].type)
			{
			case ProtoGameNews.NEWSTYPE.YELLOWBOX:
				this.CreateNewsCard(this.NewsAlertPrefab, this._currentNews[i]);
				break;
			case ProtoGameNews.NEWSTYPE.MOTD:
				this.CreateNewsCard(this.NewsMOTDPrefab, this._currentNews[i]);
				break;
			case ProtoGameNews.NEWSTYPE.UPDATE:
				this.CreateNewsCard(this.NewsUpdatePrefab, this._currentNews[i]);
				break;
			case ProtoGameNews.NEWSTYPE.HINT:
				this.CreateNewsCard(this.NewsHintPrefab, this._currentNews[i]);
				break;
			}
		}
		// The count covers configurations followed by news, the same order in which cards join the
		// grid; SendViewStat relies on that order.
		this._newsCount = this._currentYellowBox.Count + this._currentNews.Count;
		this._currentIndex = 0;
		this.SendViewStat();
	}

	public void UpdateInboxTable()
	{
		// While the cache is still loading, the existing table is left untouched.
		if (this.IsLoading)
		{
			return;
		}
		// The table is rebuilt from scratch, so every inbox update recreates all cards.
		NGUITools.DestroyChildren(this.Table.transform);
		this.RefreshMessages();
		if (this._messages == null)
		{
			return;
		}
		if (this._messages != null)
		{
			for (int i = 0; i < this._messages.Count; i++)
			{
				this.CreateCard(this._messages[i]);
			}
		}
		AllianceInviteManager.MarkAllInvitesAsViewed(null);
		this.Table.Reposition();
		this.NotifyAllPropertiesChanged();
	}

	private void CreateCard(BaseInboxMessage message)
	{
		// Inactive messages are skipped, and a message of none of the types below gets no card.
		// The first matching check decides the prefab.
		if (!message.IsActive)
		{
			return;
		}
		if (message is GraphInviteInboxMessage)
		{
			this.CreateMessageCard(this.FriendRequestPrefab, message);
		}
		else if (message is IAcceptableGiftInboxMessage)
		{
			this.CreateMessageCard(this.GiftCardPrefab, message);
		}
		else if (message is NewsInboxMessage)
		{
			this.CreateMessageCard(this.NewsCardPrefab, message);
		}
		else if (message is IAPInboxMessage)
		{
			this.CreateMessageCard(this.NewsIAPPrefab, message);
		}
		else if (message is BeachClubInviteMessage)
		{
			this.CreateMessageCard(this.ClubInvitePrefab, message);
		}
		else if (message is BeachClubRequesterMessage)
		{
			this.CreateMessageCard(this.ClubRequestPrefab, message);
		}
	}

	private void CreateMessageCard(GameObject prefab, BaseInboxMessage message)
	{
		ViewModelBase component = NGUITools.AddChild(this.Table.gameObject, prefab).GetComponent<ViewModelBase>();
		if (component != null)
		{
			component.Initialize(this, new object[]
			{
				message
			});
			// A message is marked opened only when the prefab carries a ViewModelBase.
			message.MarkOpened();
		}
	}

	private void MarkMessagesRead()
	{
		if (this._messages != null)
		{
			for (int i = 0; i < this._messages.Count; i++)
			{
				this._messages[i].MarkRead();
			}
		}
		// Alerts are removed even when no messages were loaded.
		SocialCenterNewsManager.Instance.RemoveAlerts();
	}

	private void CreateNewsCard(GameObject prefab, object gameNews)
	{
		ViewModelBase component = NGUITools.AddChild(this.NewsGrid.gameObject, prefab).GetComponent<ViewModelBase>();
		if (component != null)
		{
			component.Initialize(this, new object[]
			{
				gameNews
			});
		}
	}

	public void IncrementIndex()
	{
		// Wraps around: with 3 news items the index goes 0, 1, 2, 0. With _newsCount 0 it stays 0.
		if (this._currentIndex < this._newsCount - 1)
		{
			this._currentIndex++;
		}
		else
		{
			this._currentIndex = 0;
		}
		this.SendViewStat();
		this.NotifyAllPropertiesChanged();
	}

	public void DecrementIndex()
	{
		if (this._currentIndex > 0)
		{
			this._currentIndex--;
		}
		else
		{
			// With an empty reel this sets the index to -1.
			this._currentIndex = this._newsCount - 1;
		}
		this.SendViewStat();
		this.NotifyAllPropertiesChanged();
	}

	public void SendViewStat()
	{
		if (StatManager.Instance != null)
		{
			// Indices below the configuration count report a yellowbox view; higher indices are
			// offset into _currentNews. With 2 configurations and index 3, the type comes from
			// _currentNews[1]. Both lists are read without null checks, so UpdateNewsReel must
			// have run first.
			if (this._currentYellowBox.Count > 0 || this._currentNews.Count > 0)
			{
				string type = string.Empty;
				if (this._currentYellowBox.Count > 0)
				{
					if (this._currentIndex < this._currentYellowBox.Count)
					{
						type = global::WellezoConvert.ToStringInvariant(ProtoGameNews.NEWSTYPE.YELLOWBOX);
					}
					else
					{
						type = global::WellezoConvert.ToStringInvariant(this._currentNews[this._currentIndex - this._currentYellowBox.Count].type);
					}
				}
				else
				{
					type = global::WellezoConvert.ToStringInvariant(this._currentNews[this._currentIndex].type);
				}
				StatManager.Instance.TrackCount("hud_clicks", "inbox", "yellow_box", "view", type, string.Empty, 1);
			}
		}
	}

	public bool IsLoading
	{
		get
		{
			return !SocialCenterCacheManager.Instance.AreInboxMessagesLoaded();
		}
	}

	public bool HaveThingsToShowInInbox
	{
		get
		{
			return this._messages != null && this._messages.Count > 0;
		}
	}

	public int NewsReelIndex
	{
		get
		{
			return this._currentIndex;
		}
	}
}
