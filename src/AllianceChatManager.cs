/*
 * Runs the alliance chat from a MonoBehaviour. It owns the static list of AllianceChatController
 * objects, one Chat and one Notif, which the startup initializer creates. Update polls them once a
 * second and keeps the chat button's visibility and connection icon in step. It also tracks which
 * notification messages the local player has read, in a static id list saved through the user blob
 * and matched against each message's readPlayerIds metadata. When the alliance finishes
 * initializing, it unsubscribes from guild conversations that don't belong to the current
 * alliance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Legacy.Wellezo.Zdk;
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

public class AllianceChatManager : MonoBehaviour, IUserBlobCallbacks2
{
    public static ButtonOpenAllianceChat ChatButton;

    /// <summary>
    /// Ids of messages read locally whose read mark has not yet been seen in readPlayerIds; cleared
    /// when the alliance changes and saved under the rnids blob key.
    /// </summary>
    private static List<string> readNotificationIds = new List<string>();
    /// <summary>
    /// Static, so every instance and every static helper share the same controllers.
    /// </summary>
    private static List<AllianceChatController> chatControllers = new List<AllianceChatController>(0);

    /// <summary>
    /// Stays false in visit mode, which makes Update return at once.
    /// </summary>
    bool _prerequisitesReady = false;
    /// <summary>
    /// Set by a disconnect or a pause, and used up by the next poll to make every controller
    /// rejoin.
    /// </summary>
    bool _zoomDisconnected = false;
    DateTime _nextPoll;

    public static AllianceChatManager Instance;

    public AllianceChatManager()
    {
        // Only an instance whose exact type is AllianceChatManager sets Instance; a subclass
        // leaves it as it was.
        if (this.GetType() == typeof(AllianceChatManager))
        {
            Instance = this;
        }
    }

    public static SVConversationInfo ChatConversation
    {
        get { return GetConversation(AllianceChatConversationType.Chat); }
    }

    public static SVConversationInfo NotifConversation
    {
        get { return GetConversation(AllianceChatConversationType.Notif); }
    }

    private static bool _allowSelfNotifications = false;

    public static bool AllowSelfNotifications
    {
        get { return _allowSelfNotifications; }
        set { _allowSelfNotifications = value; }
    }

    bool Busy
    {
        get
        {
            foreach (var controller in chatControllers)
            {
                if (controller.Busy)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// True only when no controller is busy and each one has joined successfully; an empty
    /// controller list gives true.
    /// </summary>
    bool Success
    {
        get
        {
            foreach (var controller in chatControllers)
            {
                if (controller.Busy || !controller.Success)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public void Awake()
    {
        // The startup coroutine is handed to the startup manager together with the three types
        // passed alongside it. The event subscriptions made here are undone in OnDestroy.
        SVStartupManager.AddInitializer(new SVInitializerCoroutine(this.StartupInitializer), typeof (SVZDKInitializer), typeof(AllianceManager), typeof(ExperimentManager));
        AllianceManager.CurrentAllianceChanged += OnCurrentAllianceChanged;
        AllianceManager.AllianceInitialized += OnAllianceInitialized;
        SVConversationManager.AddOnDisconnect(OnZoomDisconnect);
        // Save the local blob objects to the blob
        SVGameManager.Instance.RegisterComponentForUserBlob(this);
    }

    void OnDestroy()
    {
        AllianceManager.CurrentAllianceChanged -= OnCurrentAllianceChanged;
        AllianceManager.AllianceInitialized -= OnAllianceInitialized;
        SVConversationManager.RemoveOnDisconnect(OnZoomDisconnect);
    }

    // this is the initialize coroutine that gets called during startup
    IEnumerator StartupInitializer()
    {
        if (!SVGameManager.VisitMode)
        {
            _prerequisitesReady = true;
        }

        // Controllers are created even in visit mode, Chat first and then Notif.
        CreateChatController(AllianceChatConversationType.Chat);
        CreateChatController(AllianceChatConversationType.Notif);

        yield break;
    }

    void OnCurrentAllianceChanged()
    {
        readNotificationIds.Clear();
        // Setting the next poll to now means the next Update that gets past its checks refreshes
        // the controllers straight away.
        _nextPoll = SVDateTime.Now;
    }

    void OnZoomDisconnect()
    {
        _zoomDisconnected = true;
    }

    public void OnApplicationPause(bool paused)
    {
        _zoomDisconnected = true;
    }

    void Update()
    {
        if (!_prerequisitesReady)
            return;

        if (Busy)
        {
            // Don't do anything in between opening and closing a conversation
            return;
        }

        if (ChatButton != null && ChatButton.gameObject.activeSelf != AllianceManager.IsUnlocked)
        {
            ChatButton.gameObject.SetActive(AllianceManager.IsUnlocked);
        }

        bool isNetworkAvailable = NetStatus.IsOnline() && DapiClientV2.Singleton != null && DapiClientV2.Singleton.CurrentSessionObject != null;
        // While offline or without a session object, the icon shows disconnected and no polling
        // happens, so _zoomDisconnected is kept until the network returns.
        if (!isNetworkAvailable)
        {
            if (ChatButton != null)
            {
                ChatButton.SwitchIconState(false);
            }
            return;
        }
        if (SVDateTime.Now > _nextPoll)
        {
            // Once a second, poll the status of our various connections
            _nextPoll = SVDateTime.Now.AddSeconds(1);

            foreach (var controller in chatControllers)
            {
                // The disconnect flag goes to every controller before it is cleared, so each one
                // rejoins once after a disconnect.
                controller.Refresh(_zoomDisconnected);
            }
            _zoomDisconnected = false;

            if (ChatButton != null)
            {
                bool isChatSubscribed = ChatConversation != null && ChatConversation.IsSubscribed;
                bool isNotifSubscribed = NotifConversation != null && NotifConversation.IsSubscribed;
                // The icon shows connected only when both the chat and the notif conversation are
                // subscribed.
                bool tcpStatus = isChatSubscribed && isNotifSubscribed;
                ChatButton.SwitchIconState(tcpStatus);
            }
        }
    }

    void OnAllianceInitialized()
    {
        // With no current alliance both ids stay null, so every matching guild chat or notif
        // conversation found below is unsubscribed.
        string chatConversationId = null;
        string notifConversationId = null;
        if (AllianceManager.CurrentAlliance != null)
        {
            chatConversationId = AllianceManager.CurrentAlliance.ChatConversationId;
            notifConversationId = AllianceManager.CurrentAlliance.NotifConversationId;
        }

        Regex guildChatRegex = new Regex("^guild_[0-9]+_chat$");
        Regex guildNotifRegex = new Regex("^guild_[0-9]+_notif$");

        // Asks the server for every conversation the player is subscribed to, and leaves each
        // matching one that isn't the current alliance's. Example: with chat id guild_12_chat, a
        // subscribed guild_7_chat is unsubscribed and guild_12_chat is kept.
        Legacy.Wellezo.Zdk.WellezoConversationManager.GetSubscribedConversations(DapiClientV2.Singleton.PlayerId, (data, error) =>
        {
            if (data != null && data.ContainsKey("info"))
            {
                List<Dictionary<string, object>> infoData = data.GetList("info");
                foreach (var convData in infoData)
                {
                    if (convData == null || !convData.ContainsKey("convId"))
                    {
                        continue;
                    }

                    string convId = convData["convId"] as string;
                    this.ValidateChat(guildChatRegex, convId, chatConversationId);
                    this.ValidateChat(guildNotifRegex, convId, notifConversationId);
                }
            }
        });
    }

    void ValidateChat(Regex idRegex, string curConversationId, string id)
    {
        if (idRegex.IsMatch(curConversationId) && curConversationId != id)
        {
            SVConversationInfo conversation = SVConversationInfo.Get(curConversationId);
            if (conversation != null)
            {
                conversation.Unsubscribe(true);
            }
        }
    }

    public static bool AllianceChatNotificationsEnabled()
    {
        const bool defaultValue = true;
        // The setting is evaluated with false as the fallback, so notifications count as enabled
        // only when it evaluates to true.
        bool enabled = ProtoExpressionExtensions.EvaluateOrDefault(SVProtoDatabase.GetSetting("AllianceChatNotifsEnabled").expressionValue, false);
        return (enabled == defaultValue);
    }

    public static bool IsAllianceChatMessage(SVConversationMessage message)
    {
        if (message == null)
        {
            return false;
        }
        foreach (var controller in chatControllers)
        {
            if (controller.Conversation == null)
            {
                continue;
            }
            if (controller.Conversation.Id == message.ConversationID)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Notif counts only messages that are valid, unread, not sent by the local player (unless
    /// AllowSelfNotifications is set) and whose sender still has a club request pending. It gives
    /// zero while notifications are disabled. Chat uses the conversation's own new-message count.
    /// </summary>
    public static int GetNewMessageCount(AllianceChatConversationType type)
    {
        int count = 0;
        string playerIdString = SVGameManager.PlayerID.ToStringInvariant();
        foreach (var controller in chatControllers)
        {
            if (controller.ConversationType != type || controller.Conversation == null)
            {
                continue;
            }
            if (controller.ConversationType == AllianceChatConversationType.Notif)
            {
                if (!AllianceChatNotificationsEnabled())
                {
                    continue;
                }

                SVConversationInfo info = controller.Conversation;
                foreach (var msg in info.ReceivedMessages)
                {
                    AllianceChatMessage acm = new AllianceChatMessage(msg);
                    if (acm != null && acm.IsValid() && !IsNotificationRead(acm))
                    {
                        // Don't notify about our own messages, unless we're testing
                        if (AllowSelfNotifications || msg.FromZid != playerIdString)
                        {
                            if (IsClubRequestPending(acm))
                            {
                                ++count;
                            }
                        }
                    }
                }
            }
            else
            {
                count += controller.Conversation.GetNewMessageCount();
            }
        }
        return count;
    }

    // This is just to clean up legacy blob data, and to ensure our array of conversations is ok.
    public static bool AllConversationsAreValid()
    {
        if (chatControllers == null)
        {
            return false;
        }
        for (int i = 0; i < chatControllers.Count; ++i)
        {
            if (chatControllers[i] == null)
            {
                return false;
            }
        }
        return true;
    }

    public static SVConversationInfo GetConversation(AllianceChatConversationType type)
    {
        string conversationId = GetConversationId(type);
        if (string.IsNullOrEmpty(conversationId))
        {
            return null;
        }
        return SVConversationInfo.Get(conversationId);
    }

    public static AllianceChatConversationType GetConversationType(SVConversationInfo conversation)
    {
        if (conversation != null)
        {
            foreach (var controller in chatControllers)
            {
                if ((controller.Conversation != null) && (controller.Conversation == conversation))
                {
                    return controller.ConversationType;
                }
            }
        }
        return AllianceChatConversationType.Invalid;
    }

    /// <summary>
    /// Any type other than Notif, including Invalid, maps to the chat conversation id.
    /// </summary>
    public static string GetConversationId(AllianceChatConversationType type)
    {
        AllianceInfo alliance = AllianceManager.CurrentAlliance;
        if (alliance == null)
        {
            return null;
        }
        switch (type)
        {
            case AllianceChatConversationType.Chat:
            default:
                return alliance.ChatConversationId;
            case AllianceChatConversationType.Notif:
                return alliance.NotifConversationId;
        }
    }

    void CreateChatController(AllianceChatConversationType type)
    {
        chatControllers.Add(new  AllianceChatController(type));
    }

    /// <summary>
    /// Only ids already in the local read list are checked again; other messages are left alone.
    /// </summary>
    public static void CleanupNotif(AllianceChatMessage acm)
    {
        if (acm == null)
        {
            return;
        }

        if (readNotificationIds.Contains(acm.MessageID.ToStringInvariant()))
        {
            MarkMessageAsReadByLocalPlayer(acm);
        }
    }

    /// <summary>
    /// If the message's readPlayerIds already lists the player, the local id is dropped as
    /// confirmed. Otherwise the player is added and the edited metadata is sent to the notif
    /// conversation, and the local id stays until a later call sees it confirmed.
    /// </summary>
    private static void MarkMessageAsReadByLocalPlayer(AllianceChatMessage acm)
    {
        if (acm == null)
        {
            return;
        }
        if (acm.ReadPlayerIds == null)
        {
            acm.ReadPlayerIds = new List<string>(0);
        }

        string playerIdString = SVGameManager.PlayerID.ToStringInvariant();
        string messageIdString = acm.MessageID.ToStringInvariant();

        if (acm.ReadPlayerIds.Contains(playerIdString))
        {
            if (readNotificationIds.Contains(messageIdString))
            {
                // Consume Read Notifications from Local Cache
                readNotificationIds.Remove(messageIdString);
            }
        }
        else
        {
            acm.ReadPlayerIds.Add(playerIdString);
            AllianceManager.EditNotifMessageMetaData(NotifConversation, acm, error =>
            {
            });
        }
    }

    public static void MarkNotificationAsRead(AllianceChatMessage acm)
    {
        if (acm == null || readNotificationIds.Contains(acm.MessageID.ToStringInvariant()))
        {
            return;
        }

        // Expired messages are not recorded, because IsNotificationRead already treats them as
        // read. The change event is raised either way.
        if (!acm.IsExpired())
        {
            readNotificationIds.Add(acm.MessageID.ToStringInvariant());
            MarkMessageAsReadByLocalPlayer(acm);
        }
        AllianceChatController.RaiseConversationChanged(AllianceChatConversationType.Notif);
    }

    public static bool IsNotificationRead(AllianceChatMessage acm)
    {
        if (acm == null || readNotificationIds == null || AllianceManager.CurrentAlliance == null)
        {
            // Missing input, or no alliance, makes the message count as read, so it adds nothing
            // to the counts.
            return true;
        }

        // Remove from the read-notification list if it expired.
        bool expired = acm.IsExpired();
        bool readLocally = readNotificationIds.Contains(acm.MessageID.ToStringInvariant());
        // Checking a message also removes its id from the local list once it has expired.
        if (expired && readLocally)
        {
            readNotificationIds.Remove(acm.MessageID.ToStringInvariant());
        }

        // The message is read if any of these holds: read locally, expired, listed in
        // readPlayerIds, or created before the local player joined. Example: a join date of 1000
        // and a creation time of 900 give read.
        return readLocally ||
               expired ||
               (acm.ReadPlayerIds != null && acm.ReadPlayerIds.Contains(SVGameManager.PlayerID.ToStringInvariant())) ||
               AllianceManager.CurrentAlliance.LocalPlayerJoinDate > Convert.ToInt64(acm.CreationTime);
    }

    public static bool IsClubRequestPending(AllianceChatMessage acm)
    {
        if (acm == null || AllianceManager.CurrentAlliance == null )
        {
            return false;
        }

        List<SocialHelpRequest> requests = SocialHelpManager.Instance.GetSocialRequestsForPlayer(acm.FromPlayerId);
        // Only the sender's first request is looked at, and it must be unexpired and of Club type.
        if (requests.Count > 0 && requests[0] != null && requests[0]._expires  > SVTime.CurrentUnix() && requests[0]._type == SocialHelpRequestType.Club)
        {
            return true;
        }

        return false;
    }

    public BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary blobSaveDict = new BlobSaveDictionary();
        BlobSaveList blobSaveReadNotificationMessagesList = new BlobSaveList();

        foreach (var readId in readNotificationIds)
        {
            blobSaveReadNotificationMessagesList.Add(readId);
        }
        blobSaveDict.Add("rnids", blobSaveReadNotificationMessagesList);

        return blobSaveDict;
    }

    public void RestoreFromBlobData(Dictionary<string, object> dict)
    {
        // Replaces the static list outright; a missing key gives an empty list.
        readNotificationIds = dict.GetList<string>("rnids");
        if (readNotificationIds == null)
        {
            readNotificationIds = new List<string>();
        }
    }
}
