/*
 * Drives the alliance chat button. Awake registers the button with AllianceChatManager, hides it,
 * and applies cheater status, which it rechecks on each notification. Update refreshes the alert
 * badge at most twice a second. PerformAction opens the community dialog and selects its club tab
 * once the dialog starts.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;

using Wellezo.Zdk;

public class ButtonOpenAllianceChat : SVButtonAction
{
    public SVDialog AllianceChatPanelPrefab;
    public SVAlertBadge AlertBadge;
    public GameObject EnabledIcon;
    public GameObject DisabledIcon;
    private SVConversationInfo conversation;
    private SVConversationMessageCursor messageCursor;
    private bool chatPanelOpen;
    private bool iconEnabled;
    private bool disableForCheaters;
    private DateTime nextUpdate;

    void Awake()
    {
        AllianceChatManager.ChatButton = this;
        gameObject.SetActive(false);
        SwitchIconState(false);
        CheckMarkForCheater();
        SVGameNotifications.CheckMarkedAsCheater += new SVGameNotifications.CheckMarkedAsCheaterHandler(CheckMarkForCheater);
    }

    private void CheckMarkForCheater()
    {
        UIButtonPlayAnimation buttonPlayAnimation = GetComponent<UIButtonPlayAnimation>();
        // The flag is cleared first so that SwitchIconState is not blocked while the new state is
        // applied.
        disableForCheaters = false;

        if (PlayerPurchaseTracker.IsMarkedAsCheater())
        {
            // The icon is switched off before the flag is set, because SwitchIconState ignores
            // calls once the flag is true.
            SwitchIconState(false);
            disableForCheaters = true;            
        }
        else
        {
            SwitchIconState(true);
        }

        if (buttonPlayAnimation != null)
        {
            buttonPlayAnimation.enabled = !disableForCheaters;
        }
    }

    void Update()
    {
        // This throttles the badge work to once every half second.
        if (SVDateTime.Now < nextUpdate)
        {
            return;
        }
        nextUpdate = SVDateTime.Now.AddSeconds(0.5);
        if (AlertBadge != null && iconEnabled)
        {
            int numAlerts = AllianceChatManager.GetNewMessageCount(AllianceChatConversationType.Chat);
            numAlerts += AllianceChatManager.GetNewMessageCount(AllianceChatConversationType.Notif);
            if (SocialBoostManager.Instance.isCoinBottleBadgeOn())
            {
                // A coin bottle badge adds one alert on top of the chat and notification counts.
                numAlerts += 1;
            }

            // The count is capped for the badge; for example, 120 shows as 99.
            numAlerts = Math.Min(99, numAlerts);
            AlertBadge.UpdateNumAlerts(numAlerts);
        }
    }

    public void SwitchIconState(bool enabled)
    {
        // Once the player is flagged, the icon state is frozen.
        if (disableForCheaters == true)
        {
            return;
        }
        EnabledIcon.SetActive(enabled);
        DisabledIcon.SetActive(!enabled);

        if (!enabled && AlertBadge != null)
        {
            AlertBadge.UpdateNumAlerts(0);
        }
        iconEnabled = enabled;
    }

    override protected void PerformAction()
    {
        if (disableForCheaters == true)
        {
            return;
        }

        base.PerformAction();
        if (!SocialManager.FastConnectivityCheck())
        {
            ToasterHelper.ShowMDSToaster(5.0f);
            return;
        }
        CommunityDialog communityDialog = SVUIManager.Instance.OpenCustomDialog<CommunityDialog>();
       
        if (communityDialog != null)
        {
            // The handler removes itself after its first call, so the tab is selected only for
            // this opening.
            CommunityDialog.OnCommunityDialogStarted += CoopChatTabSelect;
        }
    }

    private void CoopChatTabSelect()
    {
        if (CommunityDialog.Instance != null && CommunityDialog.Instance.FarmClubTab != null)
        {
            CommunityDialog.Instance.FarmClubTab.Select();
        }
        CommunityDialog.OnCommunityDialogStarted -= CoopChatTabSelect;
    }

    void OnDestroy()
    {
        // This removes the handler even though it is a new delegate instance, because delegates
        // with the same target and method compare equal.
        SVGameNotifications.CheckMarkedAsCheater -= new SVGameNotifications.CheckMarkedAsCheaterHandler(CheckMarkForCheater);
    }
}
