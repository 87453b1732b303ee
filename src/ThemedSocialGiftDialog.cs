/*
 * Gift dialog with an extra progress tab. Start reads any forced tab from cached FTUE action data
 * without clearing it, subscribes to the progress tab and raises a disperse HUD tween.
 * InitializeTabs then opens the forced tab, clearing that data and optionally disabling the other
 * tabs. Without a forced tab it opens the first that applies of requests, received gifts, progress
 * and send.
 */
using UnityEngine;

public class ThemedSocialGiftDialog : SocialGiftDialog
{
	public ToggleTab ProgressTab;
	
	protected override void Start()
	{
		SetOverrideTab(false);
		
		ProgressTab.Selected += OnTabChange;
		
		base.Start();
		
		HUDTween.RaiseTween(HUDTweenType.disperse);
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		ProgressTab.Selected -= OnTabChange;
	}
	
	/// <summary>
	/// Counts as active when the base dialog does or the progress tab is active.
	/// </summary>
	public override bool IsActive()
	{
		return base.IsActive() || ProgressTab.IsActive;
	}

	/// <summary>
	/// Acts only when param1 is themedsocialgiftdialog and param2 is overridetab, both compared
	/// case-insensitively. param3 names the tab; an unknown name is logged and leaves OverrideTab
	/// null. A param7 of "1" disables the other tabs.
	/// </summary>
	protected override void SetOverrideTab(bool resetOverrideFTUEData = true)
	{
		OverrideTab = null;
		string tabName = string.Empty;
		if (FTUEManager.CachedProtoActionData != null) {
			if(FTUEManager.CachedProtoActionData.param1.ToLower() == "themedsocialgiftdialog" &&
			   FTUEManager.CachedProtoActionData.param2.ToLower() == "overridetab") {
				
				tabName = FTUEManager.CachedProtoActionData.param3.ToLower();
				
				if(tabName == "giftingrequesttab") {
					OverrideTab = GiftingRequestTab;
				} else if (tabName == "giftingreceivetab") {
					OverrideTab = GiftingReceiveTab;
				} else if(tabName == "progresstab") {
					OverrideTab = ProgressTab;
				} else if (tabName == "giftingsendtab") {
					OverrideTab = GiftingSendTab;
				} else {
					SVDebugLog.SplunkLog("ThemedSocialGiftDialog  Invalid OverrideTab value. Found: " + FTUEManager.CachedProtoActionData.param3, "", "", false);
				}
				
				if(FTUEManager.CachedProtoActionData.param7 == "1") {
					OverrideDisableOtherTabs = true;
				}
				
				if(resetOverrideFTUEData) {
					FTUEManager.CachedProtoActionData = null;
				}
			}
		}
	}

	protected override void InitializeTabs()
	{
		int cachedPhaseIndex = ThemedContentManager.Instance.GetActivePhaseIndex();
		
		// Example: with no forced tab, no requests and two received gifts, the receive tab opens.
		if(OverrideTab != null) {
			if(OverrideDisableOtherTabs) {
				if(OverrideTab != GiftingRequestTab) {
					GiftingRequestTab.Disabled = true;
				}
				if(OverrideTab != GiftingReceiveTab) {
					GiftingReceiveTab.Disabled = true;
				}
				if(OverrideTab != ProgressTab) {
					ProgressTab.Disabled = true;
				}
				if(OverrideTab != GiftingSendTab) {
					GiftingSendTab.Disabled = true;
				}
			}
			OpenTab(OverrideTab);	
			FTUEManager.CachedProtoActionData = null;
		} else if(RequestsCache.Count > 0) {
			OpenTab(GiftingRequestTab);
		} else if(GiftsCache.Count > 0) {
			OpenTab(GiftingReceiveTab);
		} else if(cachedPhaseIndex != -1) {
			OpenTab(ProgressTab);
		} else {
			OpenTab(GiftingSendTab);
		}
	}

	protected override void SetAndCheckTabTargets(ToggleTab activeTab)
	{
		base.SetAndCheckTabTargets(activeTab);
		
		SetAndCheckTabTarget(activeTab, ProgressTab);
	}

	protected override void UpdateGiftingTabs(ToggleTab selectedTab)
	{
		GiftingRequestTab.gameObject.SetActive(selectedTab == GiftingRequestTab);
		GiftingReceiveTab.gameObject.SetActive(selectedTab == GiftingReceiveTab);
		
		// Any tab other than requests or receive, the progress tab included, leaves the send tab's
		// object active.
		bool giftingSendTab = selectedTab != GiftingRequestTab && selectedTab != GiftingReceiveTab;
		GiftingSendTab.gameObject.SetActive(giftingSendTab);
	}
}
