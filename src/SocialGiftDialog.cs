using System;
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.MarketV2Entity;
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

/// <summary>
/// Hosts the three gifting tabs and keeps the gift and request caches for DestinationLabel; child
/// panels read those caches through the parent found in their hierarchy.
/// </summary>
public class SocialGiftDialog : MonoBehaviour
{
	// Whenever this dialog is opened and someone sets the GiftingDestinationDialogLabel to Hinterland, then the entire dialog should flip into Hinterland mode
	// This requires the SocialGiftManager to be primed with gifts for Hinterland, and the SocialGiftRequestsPanel and SocialGiftsPanel to know what the current destination type is
	public SocialGiftManager.DestinationType DestinationLabel = SocialGiftManager.DestinationType.EVENT; // Where should these gifts be sent to

	// Tabs
	protected ToggleTab CurrentActiveTab;
	public ToggleTab GiftingSendTab;
	public ToggleTab GiftingReceiveTab;
	public ToggleTab GiftingRequestTab;
	public event System.Action<ToggleTab> Selected;

	// Notifiable
	public List<MarketV2EntitySocial> GiftsCache { get { return _giftsCache; } }
	public List<MarketV2EntitySocial> RequestsCache { get { return _requestsCache; } }

	public List<MarketV2EntitySocial> _requestsCache;
	public List<MarketV2EntitySocial> _giftsCache;

	protected ToggleTab OverrideTab;
	protected bool OverrideDisableOtherTabs;

	protected SocialGiftManager _giftingManager;
	protected bool _isInitialized;

	// Virtual functions for Hinterland-specific behaviors
	protected virtual void Start()
	{
		// Runs before the tab handlers and Refresh so a tutorial-chosen tab is known when Refresh
		// picks the opening tab.
		SetOverrideTab();

		GiftingSendTab.Selected += OnTabChange;
		GiftingReceiveTab.Selected += OnTabChange;
		GiftingRequestTab.Selected += OnTabChange;

		// Listen for gifts loading complete to update
		SocialGiftManager.AllCachesRefreshed += SocialGiftManager_AllCachesRefreshed;

		// Must be set before Refresh, which reads the manager to build both caches.
		_giftingManager = SocialGiftManager.Instance;
		_isInitialized = true;

		Refresh();
	}

	private void SocialGiftManager_AllCachesRefreshed()
	{
		Refresh();
	}

	protected void OnEnable()
	{
		// The first enable comes before Start has set the manager, so Refresh would fail on a null
		// manager; Start does that first refresh itself.
		if(_isInitialized)
		{
			Refresh();
		}
	}

	protected virtual void OnDestroy()
	{
		GiftingSendTab.Selected -= OnTabChange;
		GiftingReceiveTab.Selected -= OnTabChange;
		GiftingRequestTab.Selected -= OnTabChange;
		// Unsubscribes from the static event, which would otherwise keep calling Refresh on a
		// destroyed dialog.
		SocialGiftManager.AllCachesRefreshed -= SocialGiftManager_AllCachesRefreshed;
	}

	// Virtual to override which tab to open initially
	protected virtual void SetOverrideTab(bool resetOverrideFTUEData = true)
	{
		OverrideDisableOtherTabs = false;
		OverrideTab = null;
		string activeTabToken = string.Empty;

		// Only acts when the cached tutorial step names this dialog and an override-tab action;
		// param1 and param2 are lowercased, so their case does not matter.
		if (FTUEManager.CachedProtoActionData != null && FTUEManager.CachedProtoActionData.param1.ToLower() == "socialgiftdialog" && FTUEManager.CachedProtoActionData.param2.ToLower() == "overridetab")
		{
			activeTabToken = (FTUEManager.CachedProtoActionData.param3 ?? string.Empty).ToLower();

			if (activeTabToken == "giftingrequesttab")
			{
				OverrideTab = GiftingRequestTab;
			}
			else if (activeTabToken == "giftingreceivetab")
			{
				OverrideTab = GiftingReceiveTab;
			}
			else if (activeTabToken == "giftingsendtab")
			{
				OverrideTab = GiftingSendTab;
			}
			else
			{
				SVDebugLog.SplunkLog("SocialGiftDialog " + " Invalid OverrideTab value. Found: " + FTUEManager.CachedProtoActionData.param3, "", "", false);
			}

			// Only the exact string "1" turns this on; any other value leaves it false.
			if(FTUEManager.CachedProtoActionData.param7 == "1")
			{
				OverrideDisableOtherTabs = true;
			}

			// Clearing the cached step makes the override apply only once, so a later reopen
			// chooses its tab from the pending gifts.
			if (resetOverrideFTUEData)
			{
				FTUEManager.CachedProtoActionData = null;
			}
		}
	}

	/// <summary>
	/// Rebuilds both caches as new lists, so a panel holding the old list keeps that list and does
	/// not see this refresh.
	/// </summary>
	public void Refresh()
	{
		// Refresh data
		_giftsCache = new List<MarketV2EntitySocial>(_giftingManager.GetEntitiesForDestination(DestinationLabel, false));
		_giftsCache.Sort(MarketV2EntitySocial.SortExpiring);

		_requestsCache = new List<MarketV2EntitySocial>(_giftingManager.GetEntitiesForDestination(DestinationLabel, true));

		// A tutorial override tab skips the wait for friends, since the tab is already chosen.
		if (!SocialManager.IsLoadingFriends && (!GraphManager.ShouldUseGraphService() || GraphManager.Instance.Friends.IsInitialized()) || OverrideTab != null)
		{
			// All friends have been loaded we can now initialize
			InitializeTabs();
		}
		else // Friends are still being queried the gifts will be filtered out
		{
			// Wait to initialize after friends are loaded up
			OpenTab(GiftingSendTab);
		}
	}

	public virtual bool IsActive()
	{
		// True when at least one of the three tabs is active.
		return GiftingRequestTab.IsActive || GiftingReceiveTab.IsActive || GiftingSendTab.IsActive;
	}

		public void ResetTabs()
		{
			UpdateGiftingTabs(null);
		}

	// Virtual function to allow Hinterland to have its own tab set up functionality
	protected virtual void InitializeTabs()
	{
		// Order of priority: pending requests first, then received gifts, then the send tab, which
		// can always be opened.
		if (OverrideTab != null)
		{
			OpenTab(OverrideTab);
		}
		else if (_requestsCache.Count > 0)
		{
			OpenTab(GiftingRequestTab);
		}
		else if (_giftsCache.Count > 0)
		{
			OpenTab(GiftingReceiveTab);
		}
		else
		{
			// Send a gift is always available
			OpenTab(GiftingSendTab);
		}
	}

	/// <summary>
	/// Gifting only allows one panel to be open at a time, due to alerting users.  So when switching tabs, we go in an switch "exclusive" mode.
	/// </summary>
	protected void OnTabChange(ToggleTab activeTab)
	{
		// Only a real change swaps the tab targets, but Selected is raised even when the same tab
		// is picked again.
		if (CurrentActiveTab != activeTab)
		{
			SetAndCheckTabTargets(activeTab); // Virtual function to allow children the ability to set custom tab functionality as needed
			CurrentActiveTab = activeTab;
		}

		if (Selected != null)
		{
			Selected(activeTab);
		}
	}

	protected virtual void SetAndCheckTabTargets(ToggleTab activeTab)
	{
		SetAndCheckTabTarget(activeTab, GiftingSendTab);
		SetAndCheckTabTarget(activeTab, GiftingReceiveTab);
		SetAndCheckTabTarget(activeTab, GiftingRequestTab);
	}

	protected void SetAndCheckTabTarget(ToggleTab activeTab, ToggleTab tabToCheck)
	{
		if(tabToCheck != null && tabToCheck.target != null)
		{
			// Shows only the active tab's content and hides the other two.
			tabToCheck.target.SetActive(activeTab == tabToCheck);
		}
	}

	protected virtual void UpdateGiftingTabs(ToggleTab selectedTab)
	{
		// Only the selected tab's button stays visible; the send tab also shows when nothing is
		// selected, as with ResetTabs passing null.
		GiftingRequestTab.gameObject.SetActive(selectedTab == GiftingRequestTab);
		GiftingReceiveTab.gameObject.SetActive(selectedTab == GiftingReceiveTab);

		var displayThirdTab = selectedTab != GiftingRequestTab && selectedTab != GiftingReceiveTab;
		GiftingSendTab.gameObject.SetActive(displayThirdTab);
	}

	public void TransitionToGiftingTab(ToggleTab tab)
	{
		if(tab == GiftingSendTab)
		{
			SVAlertManager.RemoveAlertById("sendGifts");
		}
		
		// Fades from whichever child tab is active now; if none is active, tabFrom is null and the
		// transition skips the fade out.
		StartCoroutine( GiftingTabTransition(GetSelectedTab(), tab));
	}
			private ToggleTab GetSelectedTab()
			{
				ToggleTab[] tabArray = GetComponentsInChildren<ToggleTab>();
				foreach (ToggleTab t in tabArray)
				{
					if (t.IsActive)
					{
						return t;
					}
				}

				return null;
			}
	/// <summary>
	/// Runs in three steps: 0.4 s fade out, 0.4 s fade in, then reset. That is about 0.8 s before
	/// OpenTab runs.
	/// </summary>
	private IEnumerator GiftingTabTransition(ToggleTab tabFrom, ToggleTab tabTo)
	{
		// Fade out tab 1
		var fadeDuration = 0.4f;
		if (tabFrom != null) UIHelper.TweenAlphaRecursive(tabFrom.target, fadeDuration, 0, -1);
		yield return new WaitForSeconds(fadeDuration);
		// Unity objects compare equal to null once destroyed, so this ends the transition after
		// the dialog closes during the wait.
		if (this == null) yield break; // Dialog may have been closed and destroyed

		// Show tab 2
		tabTo.target.SetActive(true);

		// Fade in tab 2
		UIHelper.TweenAlphaRecursive(tabTo.target, fadeDuration, 1, 0);
		yield return new WaitForSeconds(fadeDuration);
		if (this == null) yield break; // Dialog may have been closed and destroyed

		// End
		if (tabFrom != null)
		{
			UIHelper.TweenAlphaRecursive(tabFrom.target, 0f, 1, 1); // Return to fully opaque so that it is the proper alpha next time it is enabled
			// Alpha is reset before hiding so the old tab shows fully opaque the next time it opens.
			tabFrom.target.SetActive(false);
		}

		// Open tab
		OpenTab(tabTo);
	}

	protected void OpenTab(ToggleTab tab)
	{
		if (tab != null)
		{
			tab.Select();
		}
	
		UpdateGiftingTabs(tab);
	}
}
