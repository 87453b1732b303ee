/*
 * Runs a tabbed social dialog. Awake shows one of two tab sets, chosen by whether Facebook gifting
 * is replaced, and copies that set's tabs into the shared DefaultTab, GlobalTradingTab,
 * FarmClubTab and BoostTab fields. Start may close at once to ask for friend permissions;
 * otherwise it subscribes the tabs' Selected events, sets up the gifting tabs, selects the
 * default, enables camera effects and pushes the mini HUD state. Selection handlers log stats and
 * pass the tab to OnTabChange, which shows only that tab's content. OnDialogClosing undoes Start's
 * camera and HUD changes, OnDestroy clears Instance and unsubscribes, and Update closes the dialog
 * when connectivity is lost.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk;
using Legacy.Wellezo.Zdk.ZLocalization;

public class CommunityDialog : MonoBehaviour
{
    public GameObject TabsWithoutGifting;
    public ToggleTab DefaultTabWithoutGifting;
    public ToggleTab GlobalTradingTabWithoutGifting;
    public ToggleTab FarmClubTabWithoutGifting;
    public ToggleTab BoostTabWithoutGifting;

    public GameObject TabsWithGifting;
    public ToggleTab DefaultTabWithGifting;
    public ToggleTab GlobalTradingTabWithGifting;
    public ToggleTab FarmClubTabWithGifting;
    public ToggleTab GiftingSendTab;
    public ToggleTab GiftingReceiveTab;
    public ToggleTab GiftingRequestTab;
    public ToggleTab BoostTabWithGifting;

    /// <summary>
    /// The last tab passed through OnTabChange; handlers compare against it so selecting the
    /// current tab again neither logs stats nor toggles content.
    /// </summary>
    private ToggleTab CurrentActiveTab;

    /// <summary>
    /// Awake overwrites DefaultTab, GlobalTradingTab, FarmClubTab and BoostTab with the chosen
    /// set's tabs, so inspector values for those four are replaced; TwitterTab keeps its assigned
    /// value.
    /// </summary>
    public ToggleTab DefaultTab;
    public ToggleTab GlobalTradingTab;
    public ToggleTab FarmClubTab;
    public ToggleTab TwitterTab;
    public ToggleTab BoostTab;

    public bool enableDOF = false;
    public bool enableGrayscale = false;

    /// <summary>
    /// When noResetHud is true, OnDialogClosing skips the HUD restore. pushedMiniHud records
    /// whether Start pushed the mini HUD state, so OnDialogClosing pops only a state this dialog
    /// pushed.
    /// </summary>
    bool noResetHud = false;
    bool pushedMiniHud = false;

    /// <summary>
    /// Names accepted by SetDefaultTab(string); GetTab maps Chat, GiftingReceive, GiftingSend and
    /// Twitter to their tabs and sends every value without a case of its own to GlobalTradingTab.
    /// </summary>
    private enum TabName
    {
        GlobalTrading,
        Chat,
        GiftingSend,
        GiftingReceive,
        GiftingRequest,
        Twitter
    }

    void Awake()
    {
        // Both sets start hidden, and exactly one of them is shown below.
        TabsWithGifting.SetActive(false);
        TabsWithoutGifting.SetActive(false);

        TwitterManager.Instance.SetTwitterAlert();

        // Awake runs before Start, so the shared tab fields that Start subscribes to already point
        // at the visible set.
        if (ShouldReplaceFacebookGifting)
        {
            TabsWithoutGifting.SetActive(true);
            DefaultTab = DefaultTabWithoutGifting;
            GlobalTradingTab = GlobalTradingTabWithoutGifting;
            FarmClubTab = FarmClubTabWithoutGifting;
            BoostTab = BoostTabWithoutGifting;
        }
        else
        {
            TabsWithGifting.SetActive(true);
            DefaultTab = DefaultTabWithGifting;
            GlobalTradingTab = GlobalTradingTabWithGifting;
            FarmClubTab = FarmClubTabWithGifting;
            BoostTab = BoostTabWithGifting;
        }

        // Boost tab is only enabled when feature is on.
        BoostTab.gameObject.SetActive(SocialBoostManager.IsFeatureOn());
    }

    /// <summary>
    /// Raised at the end of a Start that completes; not raised when Start closes the dialog early
    /// for Facebook permissions.
    /// </summary>
    public static event Action OnCommunityDialogStarted;

	/// <summary>
	/// Set in Start only after the permission check passes and cleared in OnDestroy, so it stays
	/// null for a dialog that closed early; other dialogs use it to close this one.
	/// </summary>
	public static CommunityDialog Instance;

    void Start()
    {
        // The player is signed in to Facebook but lacks the friends permission: ask for it and
        // close, returning before Instance is set or any handler is subscribed.
        if (!WellezoMiSocialFacebook.FBFriendsPermission && SocialManager.IsFacebookAuthenticated)
        {
            SocialManager.CheckAskFbFriendPerms();
            SVUIManager.Instance.CloseDialog(gameObject);
            return;
        }

        Instance = this;

        FarmClubTab.Selected += OnFarmClubTabSelected;
        GlobalTradingTab.Selected += OnGlobalTradingTabSelected;
        GiftingSendTab.Selected += OnGiftingTabSelected;
        GiftingReceiveTab.Selected += OnGiftingReceiveTabSelected;
        GiftingRequestTab.Selected += OnGiftingRequestTabSelected;
        TwitterTab.Selected += OnTwitterTabSelected;

        // With native gifting, the gifting button matching DefaultTab is shown first (Send unless
        // DefaultTab is Request or Receive), then Request replaces it if requests exist, or else
        // Receive if gifts are waiting.
        if (!ShouldReplaceFacebookGifting)
        {
            UpdateGiftingTabs(DefaultTab);
            FacebookGiftingManager fgmgr = FacebookGiftingManager.Instance;
            if (fgmgr != null)
            {
                if (fgmgr.AnyGiftRequests())
                {
                    UpdateGiftingTabs(GiftingRequestTab);
                }
                else if (fgmgr.AnyGiftsToAccept())
                {
                    UpdateGiftingTabs(GiftingReceiveTab);
                }

                fgmgr.GetGiftsToSend(true);
            }
        }

        if (DefaultTab != null)
        {
            DefaultTab.Select();
        }

        if(enableDOF && Camera.main != null)
        {
            DepthOfField dof = Camera.main.gameObject.GetComponent<DepthOfField>();
            dof.enabled = true;
        }

        if (enableGrayscale && Camera.main != null)
        {
            GrayscaleEffect gray = Camera.main.gameObject.GetComponent<GrayscaleEffect>();
            gray.enabled = true;
        }
        
        HUDTween.RaiseTween(HUDTweenType.disperse);
        
        {
            SVGameState currentState = SVGameStateManager.Instance.CurrentState();
            MiniHudState miniHudState = MiniHudState.Instance;

            // If the game state is already MiniHud state, do not add/remove it again from pile.
            // Because in mini hud state pop operation will restore the state to default hud state which we do not want in this cases.
            if (currentState == miniHudState)
            {
                // Already in the mini HUD state: only move it to the left, and leave pushedMiniHud
                // false so OnDialogClosing won't pop a state this dialog didn't push.
                miniHudState.SetPosition(MiniHudState.MiniHudPosition.Left);
            }
            else
            {
                SVGameStateManager.Instance.PushGameState(miniHudState);
                pushedMiniHud = true;
            }
        }

        if (WellezoMiSocial.AnyFriendChannels())
        {
            SeafarerManager seafarerManager = SeafarerManager.Instance;
            if (seafarerManager != null)
            {
                seafarerManager.FetchFriendsAndClanMembers((newUsers) => { });
            }
        }

        if (OnCommunityDialogStarted != null)
        {
            OnCommunityDialogStarted();
        }

        if (SocialBoostManager.Instance.isCoinBottleBadgeOn())
        {
            SVAlertManager.AddAlert("SocialBoostCoinBottleAvailable", "SocialBoostNewItem");
        }
    }

    /// <summary>
    /// Priority order: an active and unlocked Twitter tab wins; otherwise, with native gifting,
    /// Request if requests exist, then Receive if gifts wait, else Send (also when there is no
    /// gifting manager). With gifting replaced and no Twitter, the current DefaultTab is only
    /// re-applied.
    /// </summary>
    public void ChooseDefaultTab()
    {
        if (TwitterManager.Instance.IsTwitterActive() && TwitterManager.Instance.IsTwitterUnlocked())
        {
            DefaultTab = TwitterTab;
        }
        else if (!ShouldReplaceFacebookGifting)
        {
            FacebookGiftingManager fgmgr = FacebookGiftingManager.Instance;
            if (fgmgr != null)
            {
                if (fgmgr.AnyGiftRequests())
                {
                    DefaultTab = GiftingRequestTab;
                }
                else if (fgmgr.AnyGiftsToAccept())
                {
                    DefaultTab = GiftingReceiveTab;
                }
                else
                {
                    DefaultTab = GiftingSendTab;
                }
            }
            else
            {
                DefaultTab = GiftingSendTab;
            }
        }

        SetDefaultTab(DefaultTab);
    }

    bool closingDueToConnectionLoss = false;
    void Update()
    {
        // The flag makes the close and the toaster happen once; without it every later frame
        // before destruction would close again and show another toaster.
        if (!closingDueToConnectionLoss && !SocialManager.FastConnectivityCheck())
        {
            closingDueToConnectionLoss = true;
            // Close the community dialog
            SVUIManager.Instance.CloseDialog(gameObject);
            ToasterHelper.ShowMDSToaster(5, null);
        }
    }
        
    /// <summary>
    /// Reverses what Start turned on: disables the camera effects, pops the mini HUD state only if
    /// Start pushed it, and resets the dispersed HUD tween, unless noResetHud is set.
    /// </summary>
    void OnDialogClosing()
    {
        if(enableDOF && Camera.main != null)
        {
            DepthOfField dof = Camera.main.gameObject.GetComponent<DepthOfField>();
            if(dof != null)
                dof.enabled = false;
        }
        
        if (enableGrayscale && Camera.main != null)
        {
            GrayscaleEffect gray = Camera.main.gameObject.GetComponent<GrayscaleEffect>();
            if (gray != null)
                gray.enabled = false;
        }

        if (!noResetHud)
        {
            SVGameStateManager gameStateManager = SVGameStateManager.Instance;
            MiniHudState miniHudState = MiniHudState.Instance;
            if (pushedMiniHud && gameStateManager != null && miniHudState != null)
            {
                gameStateManager.PopGameState(miniHudState);
            }
            
            HUDTween.RaiseReset(HUDTweenType.disperse);
        }
    }
    
    /// <summary>
    /// Clears Instance so other dialogs stop closing this one, and removes the six Selected
    /// handlers added in Start.
    /// </summary>
    void OnDestroy()
    {
        Instance = null;
      
        GiftingSendTab.Selected -= OnGiftingTabSelected;
        FarmClubTab.Selected -= OnFarmClubTabSelected;
        GlobalTradingTab.Selected -= OnGlobalTradingTabSelected;
        GiftingReceiveTab.Selected -= OnGiftingReceiveTabSelected;
        GiftingRequestTab.Selected -= OnGiftingRequestTabSelected;
        TwitterTab.Selected -= OnTwitterTabSelected;
    }

    public void Close()
    {
        SVUIManager.Instance.CloseDialog(gameObject);
    }

    /// <summary>
    /// Records the tab as the default and updates which gifting button is shown; it does not select
    /// the tab. A null tab is ignored.
    /// </summary>
    public void SetDefaultTab(ToggleTab tab)
    {
        if (tab != null)
        {
            DefaultTab = tab;
            UpdateGiftingTabs(tab);
        }
    }

    public void SetDefaultTab(string tabName)
    {
        try
        {
            // Enum.Parse throws ArgumentException on an unknown or empty name and
            // ArgumentNullException (a subclass) on null, and both are caught below. It also
            // accepts numeric strings such as "3", which IsDefined then rejects because it checks
            // the string against names only.
            TabName tName = (TabName)Enum.Parse(typeof(TabName), tabName);

            if (!Enum.IsDefined(typeof (TabName), tabName))
            {
                //Not a defined tab name. Can happen for invalid Json Configs so return here.
                return;
            }
            
            SetDefaultTab(GetTab(tName));
        }
        catch(ArgumentException)
        {
            //Invalid tab name in the configuration, keep the current default tab.
        }
    }

    private ToggleTab GetTab(TabName tabName)
    {
        ToggleTab tab;

        switch (tabName)
        {
            case TabName.Chat:
                tab = FarmClubTab;
                break;
            case TabName.GiftingReceive:
                tab = GiftingReceiveTab;
                break;
            case TabName.GiftingSend:
                tab = GiftingSendTab;
                break;
            case TabName.Twitter:
                tab = TwitterTab;
                break;
            default:
                tab = GlobalTradingTab;
                break;
        }

        return tab;
    }

    /// <summary>
    /// Unlike the public overloads, this first clears the status of the old default tab before
    /// switching.
    /// </summary>
    private void SetDefaultTab(TabName tabName)
    {
        if (DefaultTab != null)
        {
            DefaultTab.SetStatus(false);
        }

        ToggleTab tab = GetTab(tabName);
        SetDefaultTab(tab);
    }


    /// <summary>
    /// Selects the tab and shows its gifting button; called at the end of GiftingTabTransition.
    /// </summary>
    private void OpenTab(ToggleTab tab)
    {
        if (tab != null)
        {
            tab.Select();
            UpdateGiftingTabs(tab);
        }
    }

    private void OnGiftingRequestTabSelected(ToggleTab tab)
    {
        OnTabChange(tab);
    }

    private void OnTwitterTabSelected(ToggleTab tab)
    {
        OnTabChange(tab);
    }

    /// <summary>
    /// Logs a view only when the tab changes, marked "open" or "locked". While gifting is locked
    /// the content is not switched. When the seed intro is eligible, this dialog closes and the
    /// intro dialog opens instead of switching tabs.
    /// </summary>
    private void OnGiftingTabSelected(ToggleTab tab)
    {
        if (tab != CurrentActiveTab)
        {
            StatManager.Instance.TrackCount("game_actions", "gifting", "gifting_tab", "view", FacebookGiftingManager.IsUnlocked?"open":"locked", "");
        }

        if (!FacebookGiftingManager.IsUnlocked)
        {
            return;
        }
        if (SpeedSeedIntroDialog.IsEligible())
        {
            SVUIManager.Instance.CloseDialog(gameObject);
            SVUIManager.Instance.OpenCustomDialog<SpeedSeedIntroDialog>();
        }

        else
        {
            OnTabChange(tab);    
        }
    }

    /// <summary>
    /// Stats are logged and the content switched only when the tab differs from the current one.
    /// </summary>
    private void OnGlobalTradingTabSelected(ToggleTab tab)
    {
        if (tab != CurrentActiveTab)
        {
            StatManager.Instance.TrackCount("game_actions", "social_trading", "view_buy", "click_tab", "global");
            OnTabChange(tab);
        }
    }

    private void OnFarmClubTabSelected(ToggleTab tab)
    {
        if (tab != CurrentActiveTab)
        {
            StatManager.Instance.TrackCount("hud_clicks", "social", "chat", "view", AllianceChatManager.GetNewMessageCount(AllianceChatConversationType.Chat).ToString());
            OnTabChange(tab);
        }
    }

    private void OnGiftingReceiveTabSelected(ToggleTab tab)
    {
        OnTabChange(tab);
    }

    /// <summary>
    /// Returns the first child ToggleTab that reports IsActive, in GetComponentsInChildren order,
    /// or null if none does; objects that are not active are skipped, since includeInactive
    /// defaults to false.
    /// </summary>
    private ToggleTab GetSelectedTab()
    {
        ToggleTab[] tabs = GetComponentsInChildren<ToggleTab>();
        foreach (ToggleTab tab in tabs)
        {
            if (tab.IsActive)
            {
                return tab;
            }
        }

        return null;
    }

    /// <summary>
    /// The from-tab comes from GetSelectedTab and its target is used without a null check, so some
    /// tab must be active when this is called.
    /// </summary>
    public void TransitionToGiftingTab(ToggleTab tab)
    {
        StartCoroutine(GiftingTabTransition(GetSelectedTab(), tab));
    }

    /// <summary>
    /// Shows the content of the active tab and hides the content of the other five listed tabs;
    /// BoostTab's content is not touched.
    /// </summary>
    void OnTabChange(ToggleTab activeTab)
    {
        if (CurrentActiveTab != activeTab)
        {
            SetAndCheckTabTarget(activeTab, GlobalTradingTab);
            SetAndCheckTabTarget(activeTab, FarmClubTab);
            SetAndCheckTabTarget(activeTab, GiftingSendTab);
            SetAndCheckTabTarget(activeTab, GiftingReceiveTab);
            SetAndCheckTabTarget(activeTab, GiftingRequestTab);
            SetAndCheckTabTarget(activeTab, TwitterTab);
            // Stored only after the content is switched, so a repeated call with the same tab does
            // nothing.
            CurrentActiveTab = activeTab;
        }
    }

    private void SetAndCheckTabTarget(ToggleTab activeTab, ToggleTab tabToCheck)
    {
        if (tabToCheck != null && tabToCheck.target != null)
        {
            tabToCheck.target.SetActive(activeTab == tabToCheck);
        }
    }

    /// <summary>
    /// Fades the old tab's content out over 0.4 s, then activates the new tab's content and fades
    /// it in over another 0.4 s, about 0.8 s in all, before resetting and hiding the old content
    /// and opening the new tab.
    /// </summary>
    private IEnumerator GiftingTabTransition(ToggleTab tabFrom, ToggleTab tabTo)
    {
        float fadeDuration = 0.4f;
        UIHelper.TweenAlphaRecursive(tabFrom.target, fadeDuration, 0, -1);
        yield return new WaitForSeconds(fadeDuration);

        // Unity's overloaded == makes a destroyed dialog compare equal to null, so the coroutine
        // stops here before touching tabs of a dialog destroyed during the wait.
        if(this == null)
        {
            yield break;
        }

        tabTo.target.SetActive(true);
        UIHelper.TweenAlphaRecursive(tabTo.target, fadeDuration, 1, 0);
        yield return new WaitForSeconds(fadeDuration);

        if(this == null)
        {
            yield break;
        }

        // Resets the old content to full alpha right away before hiding it, so it doesn't appear
        // faded the next time it is shown.
        UIHelper.TweenAlphaRecursive(tabFrom.target, 0, 1, 1);
        tabFrom.target.SetActive(false);

        OpenTab(tabTo);
    }


    public bool ShouldReplaceFacebookGifting
    {
        get
        {
            return SocialGiftManager.ShouldReplaceFacebookGifting;
        }
    }

    /// <summary>
    /// With native gifting, exactly one of the three gifting buttons is shown: Request or Receive
    /// when it is the selected tab, otherwise Send (selecting GlobalTradingTab, for example, shows
    /// Send).
    /// </summary>
    void UpdateGiftingTabs(ToggleTab selectedTab)
    {
        if (!ShouldReplaceFacebookGifting)
        {
            GiftingRequestTab.gameObject.SetActive(selectedTab == GiftingRequestTab);
            GiftingReceiveTab.gameObject.SetActive(selectedTab == GiftingReceiveTab);
            bool showSendTab = (selectedTab != GiftingRequestTab && selectedTab != GiftingReceiveTab);
            GiftingSendTab.gameObject.SetActive(showSendTab);
        }
    }
}
