/*
 * Runs a tabbed alliance dialog. Awake records the four tabs and their layout positions, finds
 * every child panel, hides it and gives it a reference back to this manager, then wires panel and
 * AllianceManager events to the handlers here. Start shows a waiting panel and blocks Update until
 * AllianceManager.Refresh replies. Any callback that reports a network failure goes through
 * HandleFatalError, which hides the tabs, shows a failure message and keeps Update blocked. Once
 * unblocked, Update re-syncs when the current alliance changes, reloads members every 60 seconds
 * and recounts the requests badge every frame, while SwitchActivePanel hides the old activePanel
 * and shows the new one.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Zdk.GuildsV2;
using Legacy.Wellezo.Zdk.GuildsModelV2;

public class AllianceV2ManagerDialog : MonoBehaviour 
{
	public delegate void OnAllianceMembersRefreshedHandler();
	
	public static event OnAllianceMembersRefreshedHandler OnAllianceMembersRefreshed;

	/// <summary>
	/// The event is static, so subscribers hear the signal no matter which dialog instance raises
	/// it, and the null check skips the call when no handler is attached.
	/// </summary>
	public static void RaiseOnAllianceMembersRefreshed()
	{
		if (OnAllianceMembersRefreshed != null)
		{
			OnAllianceMembersRefreshed();
		}
	}

	/// <summary>
	/// Localization keys for the dialog that JoinAllianceHandler opens and then rewrites as the
	/// join result arrives.
	/// </summary>
	private const string lsOK = "AllianceCommon_OK";
	private const string lsJoinHeader = "AllianceJoin_Header";
	private const string lsJoiningBody = "AllianceJoin_JoiningBody";
	private const string lsReqSent = "AllianceJoin_RequestSent";
	private const string lsJoined = "AllianceJoin_Success";

	/// <summary>
	/// Interval for Update's periodic member reload; Refresh also pushes the next reload this far
	/// ahead.
	/// </summary>
	private const int kSecondsBetweenFullMemberRefreshes = 60;
	/// <summary>
	/// Upper bound that Refresh's requesters callback compares against its seconds-since value
	/// before jumping to the Requests tab.
	/// </summary>
	private const double kSecondsToAutoSetInitialPanel = 2;

	public GameObject TabsContainer;
	public ToggleTab TabMyAlliance;
	public ToggleTab TabBrowse;
	public ToggleTab TabTopAlliances;
	public ToggleTab TabRequests;

	public AllianceV2NetworkInfoPanel NetworkInfoPanel;
	public AllianceV2BrowsePanel BrowsePanel;
	public AllianceV2CreatePanel CreatePanel;
	public AllianceV2EditPanel EditPanel;
	public AllianceV2MoreInfoPanel MoreInfoPanel;
	public AllianceV2MyAlliancePanel MyAlliancePanel;
	public AllianceV2RequestsPanel RequestsPanel;
	public AllianceV2SearchPanel SearchPanel;
	public AllianceV2SearchResultsPanel SearchResultsPanel;
	public AllianceV2TopAlliancesPanel TopAlliancesByStarsPanel;
	public AllianceV2TopAlliancesPanel TopAlliancesByKnightsPanel;
	/// <summary>
	/// Panel that MoreInfo's Back button returns to; MoreInfoPanel_BackClicked uses BrowsePanel
	/// when this is null.
	/// </summary>
	private AllianceV2BasePanel _moreInfoPanelRedirector;
	/// <summary>
	/// Id of the alliance shown in MoreInfo; OnReportPlayerClicked compares it with the player's
	/// own alliance to decide whether to offer member-management options.
	/// </summary>
	private string _moreInfoAllianceId;

	/// <summary>
	/// Fixed order MyAlliance, Browse, TopAlliances, Requests; TabPositions uses the same indexes.
	/// </summary>
	private ToggleTab[] allTabs;
	private AllianceV2BasePanel[] allPanels;
	private AllianceV2BasePanel activePanel;

	public GameObject RequestsBadgeRight;
	public UILabel[] RequestsBadgeLabels;
	
	public SVDialog CreationSuccessDialogPrefab;

	public GameObject ContextMenuAnchor;
	public GameObject ContextMenuPrefab;
	
	/// <summary>
	/// Set while the first refresh is pending or after a network failure; Update then does nothing
	/// beyond its connectivity check.
	/// </summary>
	private bool blockUpdateMethod;

	public AllianceInfo Alliance { get; private set; }
	public bool IsLeader { get { return (Alliance != null && Alliance.LocalPlayerIsLeader); } }

	/// <summary>
	/// Set by whoever opens the dialog before Start; SwitchToInitialPanel uses it once and resets
	/// it to Default.
	/// </summary>
	public PanelType InitiallyDisplayedPanel { get; set; }
	public AllianceInfo InitiallyDisplayedAlliance { get; set; }
	
	/// <summary>
	/// Stops a second join request while one is in flight; the request callback clears it.
	/// </summary>
	private bool busy = false;
	
	public static bool WaitingForInfoToOpen = false;
	
	/// <summary>
	/// Time at which Update next reloads the member list.
	/// </summary>
	private DateTime nextMemberRequesterRefresh;
	
	public GameObject TooltipPrefab;
	private SVTooltip _tooltip;
	
	/// <summary>
	/// Layout positions captured in Awake; UpdateTabVisibility reassigns them so no gap is left
	/// when the My Alliance tab is hidden.
	/// </summary>
	private Vector3[] TabPositions;

	private void Awake()
	{
		// Pushes the HUD aside while the dialog is open; OnDialogClosing undoes it.
		HUDTween.RaiseTween(HUDTweenType.disperse);
		
		allTabs = new ToggleTab[] { TabMyAlliance, TabBrowse, TabTopAlliances, TabRequests };
		
		TabPositions = new Vector3[allTabs.Length];
		for (int i = 0; i < allTabs.Length; ++i)
		{
			TabPositions[i] = allTabs[i].transform.localPosition;
		}
		
		// The true argument includes inactive children, so panels disabled in the prefab are still
		// found and wired.
		allPanels = GetComponentsInChildren<AllianceV2BasePanel>(true);

		foreach (ToggleTab ToggleTab in allTabs)
		{
			ToggleTab.Selected += OnAnyTabSelected;
		}

		foreach (AllianceV2BasePanel panel in allPanels)
		{
			panel.Manager = this;
			// All panels start hidden; the panel chosen after the first refresh is the only one
			// shown.
			panel.gameObject.SetActive(false);
		}

		TabBrowse.Selected += OnBrowseSelected;
		TabTopAlliances.Selected += OnTopAlliancesSelected;

		BrowsePanel.MoreInfoClicked += BrowsePanel_MoreInfoClicked;
		BrowsePanel.JoinClicked += JoinAllianceHandler;
		BrowsePanel.AllianceMoreOptionsClicked += OnReportAllianceClicked;

		MoreInfoPanel.BackClicked += MoreInfoPanel_BackClicked;
		MoreInfoPanel.JoinClicked += JoinAllianceHandler;
		MoreInfoPanel.AllianceMoreOptionsClicked += OnReportAllianceClicked;
		MoreInfoPanel.PlayerMoreOptionsClicked += OnReportPlayerClicked;

		CreatePanel.CreatedAlliance += CreatePanel_CreatedAlliance;

		EditPanel.BackButtonClicked += EditPanel_BackButtonClicked;
		EditPanel.ChangesCommitted += EditPanel_ChangesCommitted;

		MyAlliancePanel.LeftAlliance += ManagerRefresh;
		MyAlliancePanel.MembersRefreshRequested += RefreshMemberList;
		MyAlliancePanel.AllianceMoreOptionsClicked += OnReportAllianceClicked;
		MyAlliancePanel.EditButtonClicked += MyAlliancePanel_EditButtonClicked;

		RequestsPanel.JoinClicked += JoinAllianceHandler;
		RequestsPanel.MoreInfoClicked += RequestsPanel_MoreInfoClicked;
		RequestsPanel.MembersRefreshRequested += RefreshMemberList;
		RequestsPanel.ReportInviteClicked += OnReportInviteClicked;

		SearchPanel.SearchRequested += SearchPanel_SearchClicked;

		SearchResultsPanel.ClearResultsClicked += SearchResultsPanel_ClearClick;
		SearchResultsPanel.MoreInfoClicked += SearchResultsPanel_MoreInfoClicked;
		SearchResultsPanel.JoinClicked += JoinAllianceHandler;
		SearchResultsPanel.AllianceMoreOptionsClicked += OnReportAllianceClicked;

		TopAlliancesByStarsPanel.MoreInfoClicked += TopAlliancesByStarsPanel_MoreInfoClicked;
		TopAlliancesByStarsPanel.JoinClicked += JoinAllianceHandler;
		TopAlliancesByStarsPanel.AllianceMoreOptionsClicked += OnReportAllianceClicked;

		TopAlliancesByKnightsPanel.MoreInfoClicked += TopAlliancesByKnightsPanel_MoreInfoClicked;
		TopAlliancesByKnightsPanel.JoinClicked += JoinAllianceHandler;
		TopAlliancesByKnightsPanel.AllianceMoreOptionsClicked += OnReportAllianceClicked;

		// These events are static, so OnDestroy removes these handlers to stop them reaching a
		// destroyed dialog.
		AllianceManager.RequestAccepted += AllianceManager_RequestAccepted;
		AllianceManager.PromotedToLeader += AllianceManager_PromotedToLeader;
		AllianceManager.KickedFromAlliance += AllianceManager_KickedFromAlliance;

		NetStatus.ConnectionEvent += NetStatus_ConnectionEvent;
	}

	private void NetStatus_ConnectionEvent(bool online)
	{
		// Losing the connection closes the whole dialog rather than showing an error panel.
		if (!online)
		{
			SVUIManager.Instance.CloseDialog(gameObject);
		}
	}

	private void MyAlliancePanel_EditButtonClicked()
	{
		SwitchActivePanel(EditPanel);
	}

	private void CreatePanel_CreatedAlliance()
	{
		// Reloads alliance state after creation; no Refresh is called here, because Update sees
		// that CurrentAlliance has changed and refreshes then.
		AllianceManager.Refresh((CallbackArgs result) =>
		{
			if (HandleFatalError(result))
			{
				return;
			}

			if (CreationSuccessDialogPrefab != null)
			{
				SVUIManager.Instance.OpenDialog(CreationSuccessDialogPrefab);
			}
	    });
	}

	private void OnDialogClosing()
	{
		// Reverses the HUD disperse raised in Awake.
		HUDTween.RaiseReset(HUDTweenType.disperse);

		HideTooltip();
	}

	private void OnDestroy()
	{
		AllianceManager.RequestAccepted -= AllianceManager_RequestAccepted;
		AllianceManager.PromotedToLeader -= AllianceManager_PromotedToLeader;
		AllianceManager.KickedFromAlliance -= AllianceManager_KickedFromAlliance;
		
		NetStatus.ConnectionEvent -= NetStatus_ConnectionEvent;
	}

	/// <summary>
	/// The Top Alliances tab maps to the knights ranking, not the stars one; a tab not listed here
	/// throws.
	/// </summary>
	private AllianceV2BasePanel GetPanelForTab(ToggleTab ToggleTab)
	{
		if (ToggleTab == TabMyAlliance)
		{
			return MyAlliancePanel;
		}

		if (ToggleTab == TabBrowse)
		{
			return BrowsePanel;
		}

		if (ToggleTab == TabRequests)
		{
			return RequestsPanel;
		}

		if (ToggleTab == TabTopAlliances)
		{
			return TopAlliancesByKnightsPanel;
		}

		throw new NotImplementedException();
	}

	private void OnAnyTabSelected(ToggleTab ToggleTab)
	{
		var panel = GetPanelForTab(ToggleTab);
		SwitchActivePanel(panel);

		if (activePanel != null && activePanel.gameObject.activeSelf)
		{
			activePanel.Refresh();
		}
		
		HideTooltip();
	}

	/// <summary>
	/// There is no same-panel check, so switching to the panel already shown deactivates and then
	/// reactivates it, firing its OnDisable and OnEnable.
	/// </summary>
	private void SwitchActivePanel(AllianceV2BasePanel panel)
	{
		if (activePanel != null)
		{
			activePanel.gameObject.SetActive(false);
		}

		activePanel = panel;
		activePanel.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Returns true only for NetworkFail, and blockUpdateMethod then stays set; only the success
	/// path of Start's refresh clears it.
	/// </summary>
	public bool HandleFatalError(CallbackArgs result)
	{
		if (result.Result == Result.NetworkFail)
		{
			blockUpdateMethod = true;
			
			// Unity's overloaded == treats a destroyed object as null, so a reply after the dialog
			// closes skips the UI changes but still returns true.
			if (this != null)
			{
				TabsContainer.SetActive(false);
				SwitchActivePanel(NetworkInfoPanel);
				NetworkInfoPanel.SwitchToMessage("AllianceManager_NetworkInfo_Failure");
				SVDebugLog.SplunkLog("GuildsV2.Result.NetworkFail - " + result.ResponseMessage);
			}
			
			return true;
		}
		
		return false;
	}
	
	private void Start()
	{
		// Tabs stay hidden and the waiting panel shows until the first AllianceManager.Refresh
		// replies.
		TabsContainer.SetActive(false);
		SwitchActivePanel(NetworkInfoPanel);
		NetworkInfoPanel.SwitchToWaiting();
		blockUpdateMethod = true;
		
		AllianceManager.Refresh((CallbackArgs result) =>
		{
			if (HandleFatalError(result))
			{
				return;
			}
			
			// The dialog may have been closed while the request was pending.
			if (this == null)
			{
				return;
			}
			
			blockUpdateMethod = false;
			TabsContainer.SetActive(true);
			NetworkInfoPanel.gameObject.SetActive(false);
			// true so the first real view picks the initial tab.
			Refresh(true);
		});

		if (TooltipPrefab == null)
		{
			// Falls back to a default arrow tooltip when none is assigned in the prefab.
			TooltipPrefab = SVAssetManager.Load<GameObject>("UIPrefabFolder/CenterArrowTooltip");
		}
	}

	private void Update()
	{
		// Checked before the block flag, so the waiting and failure screens also close when
		// connectivity drops.
		if (!SocialManager.FastConnectivityCheck())
		{
			SVUIManager.Instance.CloseDialog(gameObject);
		}
		
		if (blockUpdateMethod) return;

		// A reference comparison; joining, leaving, being kicked or ManagerRefresh reloading the
		// alliance all make it differ and trigger a full re-sync with tab reselection.
		if (AllianceManager.CurrentAlliance != Alliance)
		{
			Refresh(true);
		}

		// The periodic reload ends in Refresh(false), so the user's current tab is kept.
		if (SVDateTime.Now >= nextMemberRequesterRefresh)
		{
			nextMemberRequesterRefresh = SVDateTime.Now.AddSeconds(kSecondsBetweenFullMemberRefreshes);
			if (Alliance != null)
			{
				Alliance.RefreshMembers((CallbackArgs result) =>
				{
					if (this == null)
					{
						return;
					}
						
					if (HandleFatalError(result))
					{
						return;
					}
					
					Refresh(false);
				});
			}
		}

		UpdateRequestsBadges();
	}

	/// <summary>
	/// Copies the current alliance, pushes the member-reload deadline 60 s ahead, starts a
	/// requesters reload, repositions tabs, optionally picks a tab, then refreshes the visible
	/// panel.
	/// </summary>
	private void Refresh(bool switchToInitialTab)
	{
		Alliance = AllianceManager.CurrentAlliance;

		nextMemberRequesterRefresh = SVDateTime.Now.AddSeconds(kSecondsBetweenFullMemberRefreshes);
		if (Alliance != null)
		{
			Alliance.RefreshRequesters((CallbackArgs result) =>
			{
				if (this == null)
				{
					return;
				}
				
				if (HandleFatalError(result))
				{
					return;
				}
				
				// Measured against the deadline set just above, so a reply that takes 5 s gives 5
				// − 60 = −55, which passes the ≤ 2 test below.
				double secondsSinceRequest = (SVDateTime.Now.Subtract(nextMemberRequesterRefresh).TotalSeconds);
			
				// UpdateRequestsBadges both redraws the badge and returns the count, so the jump
				// only happens when something is waiting.
				if (switchToInitialTab && secondsSinceRequest <= kSecondsToAutoSetInitialPanel && UpdateRequestsBadges() > 0)
			    {
			        SwitchToSpecificPanel(PanelType.Requests);
			    }
			}, false);
		}

		UpdateTabVisibility();

		if (switchToInitialTab)
		{
			// Pending invites override the requested initial panel unless MoreInfo was asked for;
			// this branch does not reset InitiallyDisplayedPanel to Default.
			if (AllianceInviteManager.ReceivedInvites != null 
				&& AllianceInviteManager.ReceivedInvites.Count > 0 
				&& InitiallyDisplayedPanel != PanelType.MoreInfo)
			{
				SwitchToSpecificPanel(PanelType.Requests);
			}
			else
			{
				SwitchToInitialPanel();
			}
		}

		if (activePanel != null && activePanel.gameObject.activeSelf)
		{
			activePanel.Refresh();
		}
	}

    private void ManagerRefresh()
    {
        // Passes no callback; the dialog notices the new state through Update's alliance
        // comparison.
        AllianceManager.Refresh(null);
    }

	private void RefreshMemberList()
	{
		// Dereferences Alliance without a null check, so the caller needs a current alliance.
		Alliance.RefreshMembers((CallbackArgs result) =>
		{
			if (this == null)
			{
				return;
			}
			
			if (HandleFatalError(result))
			{
				return;
			}

			if (activePanel != null && activePanel.gameObject.activeSelf)
			{
				activePanel.Refresh();
			}
		});
	}

	private void OnBrowseSelected(ToggleTab obj)
	{
		BrowsePanel.Refresh();
	}

	private void OnSearchSelected(ToggleTab obj)
	{
	}

	private void OnTopAlliancesSelected(ToggleTab obj)
	{
		TopAlliancesByKnightsPanel.Refresh();
	}

	private void UpdateTabVisibility()
	{
		// Non-members get no My Alliance tab, and the remaining tabs shift left to fill its slot.
		TabMyAlliance.gameObject.SetActive(Alliance != null);
	
		int tabCount = 0;
        if (Alliance != null)
        {
            // Example: with an alliance the tabs take slots 0–3; without one Browse takes 0, Top
            // 1, Requests 2, and slot 3 is left unused.
            TabMyAlliance.transform.localPosition = TabPositions[tabCount++];
        }
		TabBrowse.transform.localPosition = TabPositions[tabCount++];
		TabTopAlliances.transform.localPosition = TabPositions[tabCount++];
		TabRequests.transform.localPosition = TabPositions[tabCount++];
	}

	private void SwitchToInitialPanel()
	{
		// One-shot: the requested panel applies only to the first tab selection.
		SwitchToSpecificPanel(InitiallyDisplayedPanel);
		InitiallyDisplayedPanel = PanelType.Default;
	}

	/// <summary>
	/// Sub-panels such as Search, Create, MoreInfo and Edit are reached by selecting their parent
	/// tab first and switching panels afterwards, so the later switch decides which panel stays
	/// visible.
	/// </summary>
	private void SwitchToSpecificPanel(PanelType panel)
	{
		switch (panel)
		{
			// Default, and any value not listed, opens My Alliance for members and Browse
			// otherwise.
			case PanelType.Default:
			default:
				if (Alliance != null)
				{
					TabMyAlliance.Select();
				}
				else
				{
					TabBrowse.Select();
				}
				break;

            case PanelType.Browse:
				TabBrowse.Select();
                break;

            case PanelType.Search:
				TabBrowse.Select();
				SwitchActivePanel(SearchPanel);
                break;

            case PanelType.Create:
				TabBrowse.Select();
				SwitchActivePanel(CreatePanel);
                break;

            case PanelType.MoreInfo:
                if (InitiallyDisplayedAlliance != null)
                {
					TabBrowse.Select();
					_moreInfoPanelRedirector = BrowsePanel;
					SwitchActivePanel(MoreInfoPanel);
					MoreInfoPanel.Populate(InitiallyDisplayedAlliance);
					// Records the id so player context menus on this MoreInfo view can tell
					// whether it is the player's own alliance.
					_moreInfoAllianceId = (string)InitiallyDisplayedAlliance.Id;
                }
                else
                {
                    TabBrowse.Select();
                }
                break;

            case PanelType.MyAlliance:
				if (Alliance != null)
				{
					TabMyAlliance.Select();
				}
				else
				{
					TabBrowse.Select();
				}
                break;

            case PanelType.TopAlliances:
                TabTopAlliances.Select();
                break;
                
            case PanelType.Edit:
				
				// Only leaders reach Edit; members fall back to My Alliance and non-members to
				// Browse.
				if (IsLeader)
				{
					TabMyAlliance.Select();
					SwitchActivePanel(EditPanel);
				}
				else if (Alliance != null)
				{
					TabMyAlliance.Select();
				}
				else
				{
					TabBrowse.Select();
				}
                break;
                
            case PanelType.Requests:
                TabRequests.Select();
                break;
		}
	}

    private int UpdateRequestsBadges()
    {
		// Callbacks may call this after the dialog is destroyed; it then returns 0 without
		// touching labels.
		if (this == null)
		{
			return 0;
		}
		
		int requestersCount = 0;
		if (Alliance != null && Alliance.Requesters != null)
		{
			foreach (var requestInfo in Alliance.Requesters)
			{
				if (requestInfo.IsRequestingMembership) requestersCount++;
			}
		}

		int inviteCount = AllianceInviteManager.GetUnreadInvitesCount();
		
		// Membership requests plus unread invites, capped at two digits: 80 requests and 30
		// invites show 99.
		int badgeNumber = Math.Min(99, requestersCount + inviteCount);
		
		RequestsBadgeRight.SetActive(badgeNumber > 0);
		
		foreach (var label in RequestsBadgeLabels)
		{
			label.text = WellezoConvert.ToStringInvariant(badgeNumber);
		}

        return badgeNumber;
    }

	/// <summary>
	/// Each MoreInfo entry point records the alliance id and the panel that Back should return to
	/// before showing MoreInfo.
	/// </summary>
	private void BrowsePanel_MoreInfoClicked(AllianceInfo alliance)
	{
		_moreInfoAllianceId = (string)alliance.Id;
		_moreInfoPanelRedirector = BrowsePanel;
		SwitchActivePanel(MoreInfoPanel);
		MoreInfoPanel.Populate(alliance);
	}
	
	private void TopAlliancesByStarsPanel_MoreInfoClicked(AllianceInfo alliance)
	{
		_moreInfoAllianceId = (string)alliance.Id;
		_moreInfoPanelRedirector = TopAlliancesByStarsPanel;
		SwitchActivePanel(MoreInfoPanel);
		MoreInfoPanel.Populate(alliance);
	}

	private void TopAlliancesByKnightsPanel_MoreInfoClicked(AllianceInfo alliance)
	{
		_moreInfoAllianceId = (string)alliance.Id;
		_moreInfoPanelRedirector = TopAlliancesByKnightsPanel;
		SwitchActivePanel(MoreInfoPanel);
		MoreInfoPanel.Populate(alliance);
	}
	
	private void RequestsPanel_MoreInfoClicked(string guildId)
	{
		_moreInfoAllianceId = guildId;
		_moreInfoPanelRedirector = RequestsPanel;
		SwitchActivePanel(MoreInfoPanel);
		// Only an id is available here, so the panel loads the alliance itself.
		MoreInfoPanel.FetchInfoAndPopulate(guildId);
	}

	private void SearchResultsPanel_MoreInfoClicked(AllianceInfo alliance)
	{
		_moreInfoAllianceId = (string)alliance.Id;
		_moreInfoPanelRedirector = SearchResultsPanel;
		SwitchActivePanel(MoreInfoPanel);
		MoreInfoPanel.Populate(alliance);
	}

	private void MoreInfoPanel_BackClicked()
	{
		var backToPanel = (_moreInfoPanelRedirector == null) ? BrowsePanel : _moreInfoPanelRedirector;
		SwitchActivePanel(backToPanel);
		// Refresh(false) re-syncs data and redraws the restored panel without changing the tab.
		Refresh(false);
	}

	private void SearchPanel_SearchClicked(string allianceName, string allianceMotto, string allianceLanguage, int? minLevel, int? maxLevel)
	{
		SwitchActivePanel(SearchResultsPanel);
		// Null level bounds are passed through as-is to the search.
		SearchResultsPanel.PerformSearch(allianceName, allianceMotto, allianceLanguage, minLevel, maxLevel);
	}

	private void SearchResultsPanel_ClearClick()
	{
		SwitchActivePanel(SearchPanel);
	}

	private void AllianceManager_RequestAccepted()
	{
		// Membership changed, so the alliance is reloaded and Refresh(true) reselects the tab to
		// suit the new state; kicking is handled the same way.
		AllianceManager.Refresh((CallbackArgs result) =>
		{
			if (HandleFatalError(result))
			{
				return;
			}
			if (this == null)
			{
				return;
			}
			Refresh(true);
		});
	}

	private void AllianceManager_PromotedToLeader(CallbackArgs result)
	{
		// The event already carries a result, so there is no reload; Refresh(false) keeps the
		// current tab.
		if (HandleFatalError(result))
		{
			return;
		}
		Refresh(false);
	}

	private void AllianceManager_KickedFromAlliance()
	{
		AllianceManager.Refresh((CallbackArgs result) =>
		{
			if (HandleFatalError(result))
			{
				return;
			}
			if (this == null)
			{
				return;
			}
			Refresh(true);
		});
	}

	private void OnReportAllianceClicked(object sender, AllianceInfo alliance, Transform buttonTransform)
	{
		// A new context menu is built under the anchor on every click.
		SVContextMenu contextMenu = NGUITools.AddChild(ContextMenuAnchor, ContextMenuPrefab).GetComponent<SVContextMenu>();
		AllianceContextMenus allianceContextMenus = new AllianceContextMenus(contextMenu);
		
		allianceContextMenus.AddReportAllianceNameButton(alliance.Id, alliance.Name);
		allianceContextMenus.AddReportAllianceMottoButton(alliance.Id, alliance.Description);
		
		allianceContextMenus.ContextMenu.Show(buttonTransform);
	}
	
	private void OnReportPlayerClicked(AllianceV2CommonPlayerCard sender, Transform buttonTransform)
	{
		SVContextMenu contextMenu = NGUITools.AddChild(ContextMenuAnchor, ContextMenuPrefab).GetComponent<SVContextMenu>();
		AllianceContextMenus allianceContextMenus = new AllianceContextMenus(contextMenu);
		
		var playerId = sender.PlayerId;
		var playerName = sender.PlayerName;
		var isLeader = sender.IsLeader;
		
		// Reporting the name is always offered; the options below apply only when MoreInfo is
		// showing the player's own alliance.
		allianceContextMenus.AddReportPlayerNameButton(playerId);

		if (Alliance != null && _moreInfoAllianceId == (string)Alliance.Id)
		{
			// Add the "unblock this player's chat messages" button, if applicable
			var conversation = SVConversationInfo.Get(Alliance.ChatConversationId);
			if (conversation != null && conversation.ArePlayerIdMessagesHidden(playerId)) 
			{
				allianceContextMenus.AddUnblockPlayerButton(conversation, playerId);
			}

			// Add options for leaders
			if (IsLeader && !isLeader)
			{
				allianceContextMenus.AddPromotePlayerButton(playerId, playerName, delegate
                {
					// Re-syncs the dialog after the promotion completes; the eject callback does
					// the same.
					Refresh(false);
				});
				allianceContextMenus.AddEjectPlayerButton(playerId, playerName, delegate
                {
					Refresh(false);
				});
			}
		}

		allianceContextMenus.ContextMenu.Show(buttonTransform);
	}
	
	private void OnReportInviteClicked(AllianceV2InviteCard sender, Transform buttonTransform)
	{
		SVContextMenu contextMenu = NGUITools.AddChild(ContextMenuAnchor, ContextMenuPrefab).GetComponent<SVContextMenu>();
		AllianceContextMenus allianceContextMenus = new AllianceContextMenus(contextMenu);
		
		// Offers reports on both the inviting alliance and the player who sent the invite.
		var playerId = sender.Invite.SenderPlayerId;
		var guildId = sender.Invite.GuildId;
		var guildName = sender.Invite.AllianceName;
		
		allianceContextMenus.AddReportAllianceNameButton(guildId, guildName);
		allianceContextMenus.AddReportPlayerNameButton(playerId);

		allianceContextMenus.ContextMenu.Show(buttonTransform);
	}

	/// <summary>
	/// Serialized by busy: clicks while a request is pending are dropped. Every outcome ends by
	/// calling the caller's callback, immediately or when the user dismisses a dialog.
	/// </summary>
	private void JoinAllianceHandler(AllianceInfo allianceInfo, AllianceResultCallback callback)
	{
		if (busy) return;
		
		busy = true;
		
		var dialog = SVGenericMultifunctionDialog.OpenLocalized(lsJoinHeader, lsJoiningBody);
		dialog.DismissOnAnyButton = true;
		dialog.SwitchToWaiting();
		
		// Name and id are captured before the async call so the callback does not depend on
		// allianceInfo.
		var allianceName = (string)allianceInfo.Name;
		var guildId = (string)allianceInfo.Id;
		
		Pending.PostRequestOrInvite(
			guildId,
			null,
			(CallbackArgs<GuildMembersDataModel> result) =>
			{
				// Cleared before the destroyed-dialog check so busy cannot stay set on any reply.
				busy = false;
				
				if (this == null)
				{
					return;
				}
				
				if (HandleFatalError(result))
				{
					return;
				}
				
				Dictionary<string, object> replacements = new Dictionary<string, object>();
				replacements["allianceName"] = allianceName;

				switch(result.ResponseCodeAsEnum)
				{
					// A closed alliance only queues a request: the waiting dialog becomes a
					// "request sent" notice and the callback waits for its button, or runs at once
					// if the dialog is already gone.
					case ResultCode.REQUEST_JOIN_CLOSED_GUILD_SUCCEEDED:
						if (dialog != null)
						{
							dialog.SetLocKeys(lsJoinHeader, lsReqSent, lsOK);
							dialog.SetLocReplacements(replacements);
							dialog.DismissOnFocusOutside = true;
							dialog.SetButtonCallbacks(() => 
							{
								if (callback != null)
								{
									callback((CallbackArgs)result);
								}
							});
							dialog.SwitchToReady();
						}
						else if (callback != null)
						{
							callback((CallbackArgs)result);
						}
						break;
					
					// The player is now a member: announce in alliance chat, send join
					// notifications, clear other pending requests and raise the join event before
					// showing the success dialog.
					case ResultCode.REQUEST_JOIN_OPEN_GUILD_SUCCEEDED:
					case ResultCode.REQUEST_JOIN_INVITE_ACCEPTED:
					case ResultCode.SUCCESS:
						AllianceManager.SendCustomMessageToChat(guildId, new AllianceChatMessage("playerJoined"));

						AllianceManager.SendJoinNotifs(guildId);
						AllianceManager.DeletePendingRequests();
						AllianceManager.RaiseAllianceJoin(guildId, false);
						if (dialog != null)
						{
							dialog.Close();
						}
						
						var successDialog = SVUIManager.Instance.OpenCustomDialog<AllianceJoinSuccessDialog>();
						// The alliance reload and the callback wait until the success dialog is
						// dismissed.
						successDialog.Setup(allianceInfo.BannerIcon, delegate
						{
							ManagerRefresh();
							if (callback != null)
							{
								callback((CallbackArgs)result);
							}
						}, new object[] { replacements });
					break;

					default: // treat all other result codes as failure
						if (dialog != null)
						{
							dialog.Close();
						}
						
						// Raises the rejection event and shows the error for this result code
						// before handing control back.
						AllianceManager.RaiseAllianceRejectedJoin(guildId);
						AllianceManager.ShowErrorResultDialog(result.ResponseCodeAsEnum);
						if (callback != null)
						{
							callback((CallbackArgs)result);
						}
						break;
				}
				
			}
		);
	}

	private void EditPanel_BackButtonClicked()
	{
		TabMyAlliance.Select();
	}

	private void EditPanel_ChangesCommitted()
	{
		TabMyAlliance.Select();
		MyAlliancePanel.Refresh();
	}
	
	private void ShowTooltip(GameObject obj, string tip, Vector3 offset)
	{
		// Clears any existing tooltip first so only one is shown.
		HideTooltip();
		_tooltip = SVTooltip.AddTooltip(obj, TooltipPrefab, tip);
		_tooltip.offset = new Vector3(0f, 0.07f, 0f);	// make sure the tooltip is visible
	}

	private void HideTooltip()
	{
		if (_tooltip != null)
		{
			_tooltip.Hide();
			_tooltip = null;
		}

		// Also dismisses tooltips that were not created through this dialog.
		SVTooltip.DismissAllTooltips();
	}
	
	/// <summary>
	/// Static entry point that lets panels show a tooltip without a manager reference; it forwards
	/// to every open manager dialog.
	/// </summary>
	public static void CreateTooltip(GameObject obj, string tip, Vector3 offset)
	{
		var openDialogs = SVUIManager.Instance.GetOpenDialogs();
		
		foreach (var dialog in openDialogs)
		{
			var dialogManager = dialog.gameObject.GetComponent<AllianceV2ManagerDialog>();
			
			if (dialogManager != null)
			{
				dialogManager.ShowTooltip(obj, tip, offset);
			}
		}
	}

	/// <summary>
	/// Nav buttons jump straight to their target panel without changing tab selection.
	/// </summary>
	public void OnNavButtonClicked(AllianceV2ManagerDialogNavButton sender, AllianceV2BasePanel TargetPanel)
	{
		SwitchActivePanel(TargetPanel);
		
		if (activePanel != null && activePanel.gameObject.activeSelf)
		{
			activePanel.Refresh();
		}
	}

	/// <summary>
	/// Default is not a panel of its own; SwitchToSpecificPanel resolves it from alliance
	/// membership.
	/// </summary>
	public enum PanelType
	{
		Default,
		Browse,
		Search,
		Create,
		MoreInfo,
		MyAlliance,
		TopAlliances,
		Edit,
		Requests
	}
}
