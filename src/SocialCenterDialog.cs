/*
 * Social Center dialog with four tabs: buddies, sunshine, recommended and inbox. Initialize hooks
 * every tab's Selected event and points the static OnNotifyChanges at this instance, so
 * RaiseNotifyChanges refreshes it. It then opens the tab named in models[0] or a default, and asks
 * the cache manager to update friends and inbox. currentTab remembers the tab being left, so
 * OnTabSelected can report it through SocialCenterDialogTabChange. Update closes this and related
 * dialogs once connectivity is lost, and OnDestroy records which tab it closed on.
 */
using System;
using System.Collections.Generic;
using ZLoc = Legacy.Wellezo.Zdk.ZLocalization.ZLoc;

public class SocialCenterDialog : ViewModelBase 
{
	public GameSettingsTab BuddiesTab;
	public GameSettingsTab SunshineTab;
	public GameSettingsTab RecommendedTab;
	public GameSettingsTab InboxTab;

	public UILabel NothingToShowLabel;

	public const string RECOMMENDED_FRIENDS_TAB = "recommended_friends";
	public const string INBOX_TAB = "inbox";
	public const string SUNSHINE_TAB = "sunshine";
	public const string BUDDIES_TAB = "beach_buddies";

	private string currentTab;

	private bool closingDueToConnectionLoss = false;
	/// <summary>
	/// Holds a single handler, so RaiseNotifyChanges refreshes only the most recently initialized
	/// dialog.
	/// </summary>
	private static System.Action OnNotifyChanges;

    public static void RaiseNotifyChanges()
    {
        if (OnNotifyChanges != null)
        {
            OnNotifyChanges();
        }
    }


	public static event System.Action<string> SocialCenterDialogTabChange;
	private void RaiseSocialCenterDialogTabChange(string previousTab)
	{
		if (SocialCenterDialogTabChange != null)
		{
			SocialCenterDialogTabChange(previousTab);
		}
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		
		bool didSetAnInitialTab = false;
		
		BuddiesTab.Selected += OnTabSelected;
		SunshineTab.Selected += OnTabSelected;
		RecommendedTab.Selected += OnTabSelected;
		InboxTab.Selected += OnTabSelected;
		
		OnNotifyChanges = NotifyAllPropertiesChanged;

		if (models != null && models.Length > 0)
		{
			string tabToOpen = models[0] as string;
			
			if(!tabToOpen.IsNullOrEmpty())
			{
				// Any string other than the three named tabs selects Buddies.
				switch(tabToOpen)
				{
					case RECOMMENDED_FRIENDS_TAB:
						RecommendedTab.Select();
						break;
					case INBOX_TAB:
						InboxTab.Select();
						break;
					case SUNSHINE_TAB:
						SunshineTab.Select();
						break;
                    default:
                        BuddiesTab.Select();
                        break;
				}
				
				didSetAnInitialTab = true;
				currentTab = tabToOpen;
			}
		}
		
		if(!didSetAnInitialTab)
		{
			SetDefaultTab();
		}
		
		SocialCenterCacheManager.Instance.CheckUpdateFriendsList();
		SocialCenterCacheManager.Instance.CheckUpdateInboxList();
	}

	public void SetDefaultTab(GameSettingsTab tab = null)
	{
		// Inbox opens first only when the graph service is used, the cache manager exists and
		// holds inbox messages, and the player is not visiting. Otherwise Buddies opens.
		if (
            GraphServiceAvailable &&
                SocialCenterCacheManager.Instance != null &&
                    SocialCenterCacheManager.Instance.HasAnyInboxMessages() &&
                        !IsVisiting)
		{
			InboxTab.Select();
			currentTab = INBOX_TAB;
		}
		else
		{
			BuddiesTab.Select();
			currentTab = BUDDIES_TAB;
		}
	}

	public string CurrentTab
	{
		get
		{
			// Returns display names, unlike the lowercase constants from ActiveTabName; with no
			// tab active this gives "Buddies".
			if (InboxTab.IsActive)
			{
				return "Inbox";
			}
			else if (SunshineTab.IsActive)
			{
				return "Sunshine";
			}
			else if (RecommendedTab.IsActive)
			{
				return "Recommended";
			}

			return "Buddies";
		}
	}

	private void OnTabSelected(ToggleTab obj)
	{
		// Raised before currentTab is updated, so listeners receive the tab being left.
		RaiseSocialCenterDialogTabChange(currentTab);
		currentTab = ActiveTabName;
		NotifyAllPropertiesChanged();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		// Closing on Buddies marks app friends as seen.
		if (SocialManager.Instance != null && currentTab == BUDDIES_TAB)
		{
			SocialCenterCacheManager.Instance.MarkAppFriendsAsSeen();
		}

		if (StatManager.Instance != null)
		{
            var tabBeingClosed = ActiveTabName;

            // Manually group stats since the HUD is also using context
            StatManager.Instance.TrackCount(
                "hud_clicks", 
                    "social_center", 
                        tabBeingClosed, 
                            "close", 
								1
               );
		}
	}

	public bool ShowTabHeader
	{
		get { return SunshineTab.IsActive; }
	}

	public bool GraphServiceAvailable
	{
		get { return GraphManager.ShouldUseGraphService();  }
	}

	public bool SocialSunshineGiftingAvailable
	{
		get { return SocialGiftManager.ShouldReplaceFacebookGifting; }
	}

	public bool ShowTabs
	{
		get 
		{	
			const int minimumSunLevel = 4;

			// Example: with gifting replaced and not visiting, level 3 hides the tabs and level 4
			// shows them.
			return	SocialSunshineGiftingAvailable &&
					!IsVisiting &&
					SVLevelManager.Instance.Level >= minimumSunLevel;	
		}
	}

	public bool IsVisiting
	{
		get { return SVGameManager.VisitMode; }
	}

	public int InboxUnreadCount
	{
		get { return SocialCenterCacheManager.Instance.GetUnreadInboxMessageCount(); }
	}

	private string ActiveTabName
	{
		get
		{
			// Sunshine is the fallback, so with no tab active this gives "sunshine" while
			// CurrentTab gives "Buddies".
			var activeTab = SUNSHINE_TAB;
			if (BuddiesTab.IsActive)
			{
				activeTab = BUDDIES_TAB;
			}
			else if (InboxTab.IsActive)
			{
				activeTab = INBOX_TAB;
			}
			else if (RecommendedTab.IsActive)
			{
				activeTab = RECOMMENDED_FRIENDS_TAB;
			}
			return activeTab;
		}
	}

	private void Update()
	{
		// we run this every Update cycle because its a cheap check and if we don't do it this way we need
		// an observer pattern talking to the server directly with some sort of engine signal to close the dialog if we lost our connection
		if (!closingDueToConnectionLoss && !SocialManager.FastConnectivityCheck())
		{
			ToasterHelper.WaitAndShowMDSToaster(0.25f, 5f);
			// Set before closing, so later frames skip the check and the close runs once.
			closingDueToConnectionLoss = true;
			SVUIManager.Instance.CloseDialog(gameObject);
			// Open dialogs with these identifiers are closed along with this one.
			List<string> socialDialogs = new List<string>()
			{
				"ActivationCodeCard",
				"GenericDialog",
				"InviteFriendsDialog",
				"Invitesv2_InviteFriendsDialog",
				"InviteInfoDialog",
				"RichProfile",
				"SpeedSeedInfoGuide",
			};
			var dialogs = SVUIManager.Instance.GetOpenDialogs();
			foreach (var dialog in dialogs)
			{
				if (socialDialogs.Contains(dialog.dialogIdentifier))
				{
					SVUIManager.Instance.CloseDialog(dialog.gameObject);
				}
			}
		}
	}
}
