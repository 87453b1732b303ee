/*
 * Sends a localized push notification to every loaded friend or every member of the current
 * alliance, and holds the request back when the data it needs isn't ready yet. Each public Send
 * overload builds a PendingPushNotifData record. It drops the request if a record with the same
 * eventId is already queued in the matching list. Friend requests go out at once when
 * AreFriendsReady holds; otherwise they are queued and flushed from OnFriendsDataUpdated. Alliance
 * requests wait for AllianceManager's AllianceInitialized event. Both routes end in
 * SendPushNotifToFriend, which applies the optional filter and fills in friendName before calling
 * PushNotificationManager.
 */
using System.Collections.Generic;
using Legacy.Wellezo.Zdk;

/// <summary>
/// One queued or in-flight notification request. eventId is the key used to spot duplicates, and
/// customFilterFunction and replacements may stay null.
/// </summary>
public class PendingPushNotifData
{
    public int eventId;
    public string trackingKey;
    public string localizationKey;
    public AllFriendsPushNotificationHelper.CustomFilterFunction customFilterFunction;
    public Dictionary<string, object> replacements;
}

public class AllFriendsPushNotificationHelper
{
    /// <summary>
    /// Returning false for a friend skips that recipient; a null filter lets every recipient
    /// through.
    /// </summary>
    public delegate bool CustomFilterFunction(Friend friend);

    /// <summary>
    /// Friend requests waiting for a non-empty friend list and a session object; the list is
    /// replaced with an empty one after OnFriendsDataUpdated sends them.
    /// </summary>
    private List<PendingPushNotifData> _pendingFriendsPushNotifs;
    /// <summary>
    /// Alliance requests waiting for alliance initialization; the list is replaced with an empty
    /// one after HandleAllianceInitialized sends them.
    /// </summary>
    private List<PendingPushNotifData> _pendingCoopPushNotifs;

    public AllFriendsPushNotificationHelper()
    {
        _pendingFriendsPushNotifs = new List<PendingPushNotifData>();
        _pendingCoopPushNotifs = new List<PendingPushNotifData>();
    }

    public List<PendingPushNotifData> PendingFriendsPushNotifs { get { return _pendingFriendsPushNotifs; } }

    public List<PendingPushNotifData> PendingCoopPushNotifs { get { return _pendingCoopPushNotifs; } }

    public void SendPushNotifToAllFriends(int eventId, string trackingKey, string localizationKey)
    {
        // Only the queue is checked, so an eventId that has already been sent can be sent again;
        // only an identical one still waiting is dropped.
        if (!IsPushNotifPending(eventId, _pendingFriendsPushNotifs))
        {
            PendingPushNotifData pushNotifData = new PendingPushNotifData();
            pushNotifData.eventId = eventId;
            pushNotifData.trackingKey = trackingKey;
            pushNotifData.localizationKey = localizationKey;

            SendPushNotifToAllFriends(pushNotifData);
        }
    }

    public void SendPushNotifToAllFriends(int eventId, string trackingKey, string localizationKey, Dictionary<string, object> replacements)
    {
        if (!IsPushNotifPending(eventId, _pendingFriendsPushNotifs))
        {
            PendingPushNotifData pushNotifData = new PendingPushNotifData();
            pushNotifData.eventId = eventId;
            pushNotifData.trackingKey = trackingKey;
            pushNotifData.localizationKey = localizationKey;
            // The caller's dictionary is stored by reference, so the friendName entry added during
            // sending is written into that same dictionary.
            pushNotifData.replacements = replacements;

            SendPushNotifToAllFriends(pushNotifData);
        }
    }

    public void SendPushNotifToAllFriends(int eventId, string trackingKey, string localizationKey, CustomFilterFunction filterFunction, Dictionary<string, object> replacements = null)
    {
        if (!IsPushNotifPending(eventId, _pendingFriendsPushNotifs))
        {
            PendingPushNotifData pushNotifData = new PendingPushNotifData();
            pushNotifData.eventId = eventId;
            pushNotifData.trackingKey = trackingKey;
            pushNotifData.localizationKey = localizationKey;
            pushNotifData.customFilterFunction = filterFunction;
            pushNotifData.replacements = replacements;

            SendPushNotifToAllFriends(pushNotifData);
        }
    }

    public void SendPushNotifToAllCoop(int eventId, string trackingKey, string localizationKey, CustomFilterFunction filterFunction = null, Dictionary<string, object> replacements = null)
    {
        if (!IsPushNotifPending(eventId, _pendingCoopPushNotifs))
        {
            PendingPushNotifData pushNotifData = new PendingPushNotifData();
            pushNotifData.eventId = eventId;
            pushNotifData.trackingKey = trackingKey;
            pushNotifData.localizationKey = localizationKey;
            pushNotifData.customFilterFunction = filterFunction;
            pushNotifData.replacements = replacements;

            // The request is sent at once if alliance data is loaded. Otherwise it is queued and
            // the handler is subscribed, and all queued alliance requests go out when the event
            // fires.
            if (AllianceManager.IsAllianceInitialized)
            {
                SendPushNotifToAllCoop(pushNotifData);
            }
            else
            {
                _pendingCoopPushNotifs.Add(pushNotifData);
                AllianceManager.AllianceInitialized += HandleAllianceInitialized;
            }
        }
    }

    private void SendPushNotifToAllCoop(PendingPushNotifData pushNotifData)
    {
        // With no alliance or member list, nothing is sent and the request is not queued again.
        if (AllianceManager.CurrentAlliance == null || AllianceManager.CurrentAlliance.Members == null)
        {
            return;
        }

        foreach (var member in AllianceManager.CurrentAlliance.Members)
        {
            if (member.FriendInfo == null)
            {
                continue;
            }

            Friend friend = member.FriendInfo;
            SendPushNotifToFriend(friend, pushNotifData);
        }
    }

    private void HandleAllianceInitialized()
    {
        // The handler unsubscribes before sending. The pending list is replaced only after the
        // loop has finished iterating it.
        AllianceManager.AllianceInitialized -= HandleAllianceInitialized;

        foreach (var pushNotifData in _pendingCoopPushNotifs)
        {
            SendPushNotifToAllCoop(pushNotifData);
        }

        _pendingCoopPushNotifs = new List<PendingPushNotifData>();
    }

    private void SendPushNotifToFriend(Friend friend, PendingPushNotifData pushNotifData)
    {
        if (friend == null)
        {
            return;
        }

        if (pushNotifData.customFilterFunction != null && pushNotifData.customFilterFunction(friend) == false)
        {
            return;
        }

        // A missing map is created here and stored back on the record, so later recipients of the
        // same request share it.
        if (pushNotifData.replacements == null)
        {
            pushNotifData.replacements = new Dictionary<string, object>();
        }

        // This entry is overwritten for each recipient, so after a loop the shared dictionary
        // holds the name written for the last recipient.
        pushNotifData.replacements["friendName"] = PushNotificationManager.Instance.GetAnonymousNameForPN();

        PushNotificationManager.Instance.PushNotification(friend.SNZID, pushNotifData.eventId, friend.LanguageLocale, "App", pushNotifData.localizationKey, pushNotifData.replacements, string.Empty, pushNotifData.trackingKey);
    }

    public bool IsPushNotifPending(int eventId, List<PendingPushNotifData> pendingNotifs)
    {
        // A null or empty list counts as nothing pending.
        if (pendingNotifs == null || pendingNotifs.Count == 0)
        {
            return false;
        }

        return (GetPendingPushNotifDataByEventId(eventId, pendingNotifs) != null);
    }

    //===SEND NOTIFICATIONS==========
    private void SendPushNotifToAllFriends(PendingPushNotifData pushNotifData)
    {
        if (AreFriendsReady() == true)
        {
            SendPushNotifsToLoadedFriendList(pushNotifData);
        }
        else if (!IsPushNotifPending(pushNotifData.eventId, _pendingFriendsPushNotifs))
        {
            _pendingFriendsPushNotifs.Add(pushNotifData);
            SVEngineNotifications.FriendsDataUpdated += OnFriendsDataUpdated;
        }
    }

    //  HANDLERS ----------------------------
    void OnFriendsDataUpdated(bool error)
    {
        // On an error, or while friends are still unavailable, the handler stays subscribed and
        // the requests stay queued until a later update.
        if (error == true || !AreFriendsReady())
        {
            return;
        }

        SVEngineNotifications.FriendsDataUpdated -= OnFriendsDataUpdated;

        foreach (PendingPushNotifData data in _pendingFriendsPushNotifs)
        {
            SendPushNotifsToLoadedFriendList(data);
        }

        _pendingFriendsPushNotifs = new List<PendingPushNotifData>();
    }

    private void SendPushNotifsToLoadedFriendList(PendingPushNotifData pushNotifData)
    {
        SocialManager socialManager = SocialManager.Instance;

        if (socialManager != null && socialManager.AppUserFriends != null)
        {
            foreach (Friend userFriend in socialManager.AppUserFriends.Values)
            {
                SendPushNotifToFriend(userFriend, pushNotifData);
            }
        }
    }

    //=== UTILITIES ==================
    private bool AreFriendsReady()
    {
        SocialManager socialManager = SocialManager.Instance;

        // An empty friend map counts as not ready, so friend requests stay queued until an update
        // brings at least one friend together with a session object.
        if (socialManager == null || socialManager.AppUserFriends == null || socialManager.AppUserFriends.Count == 0 || DapiClientV2.Singleton.CurrentSessionObject == null)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    //=== GETTER/SETTERS ===================
    private PendingPushNotifData GetPendingPushNotifDataByEventId(int eventId, List<PendingPushNotifData> pendingNotifs)
    {
        // A linear scan that returns the first record with a matching eventId, or null.
        foreach (PendingPushNotifData curData in pendingNotifs)
        {
            if (curData.eventId == eventId)
            {
                return curData;
            }
        }

        return null;
    }

}
