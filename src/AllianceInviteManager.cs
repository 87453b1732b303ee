/*
 * Collects alliance invites that arrive as private messages, filters them, and handles sending,
 * declining and marking invites read. After the game loads, three private messengers are created
 * and a coroutine polls them one per frame. Each new message becomes an Invite that is applied as
 * a decline reply, dropped, or appended to the shared static ReceivedInvites list with
 * OnAllianceInviteReceived raised. FilterOutDisbandedInvites later prunes that list against a
 * batch guild lookup and records how many survived, which FilteredInvites exposes. Outgoing
 * invites are registered with the guild service and then sent through the first messenger;
 * declines go back as replies through the invite's own messenger.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Legacy.Wellezo.Zdk;
using Wellezo.Zdk.Services.Common;
using StreamingScrollPanelListExtension;

#region Delegates
/// <summary>
/// Manages WOG alliance invites.
/// </summary>
public class AllianceInviteManager : MonoBehaviour
{
    /// <summary>
    /// Static and shared by every static method; filled only by SetupMessengers, so it is empty
    /// until the game has loaded and SendInvite does nothing before then. Index 0 is the
    /// Facebook-keyed messenger, the one SendInvite sends through.
    /// </summary>
    private static List<SVPrivateMessenger> messengers = new List<SVPrivateMessenger>(0);

    /// <summary>
    /// Invites in arrival order; appended by UpdateMessenger and pruned by replies, duplicates,
    /// DeleteInvite and FilterOutDisbandedInvites. FilterOutDisbandedInvites replaces the list
    /// object, so code holding the old reference will not see later changes.
    /// </summary>
    public static List<Invite> ReceivedInvites = new List<Invite>(0);

    // filtered invites based on whether or not they still exist in guild pipeline
    // separate from ReceivedInvites because they might not be materialized until a batch query returns and they're asynchronously filtered
    private static int NumInvitesAfterFiltering = 0;

    public static int ClubInviteTTL = 259200;  // 72 hours in seconds
    public static int ClubRequestTTL = 259200;  // 72 hours in seconds
    private DateTime nextSocialInviteRefresh;

    /// <summary>
    /// Called when an invitation is received.
    /// </summary>
    /// <param name="invite">The invite that was received./</param>
    public delegate void OnAllianceInviteReceivedHandler(Invite invite);

    /// <summary>
    /// Called when an invite was successfully declined.
    /// </summary>
    /// <param name="invite">The invite that was successfully declined.</param>
    public delegate void OnAllianceInviteRemovedHandler(Invite invite);

    public static event OnAllianceInviteReceivedHandler OnAllianceInviteReceived;

    /// <summary>
    /// Each raise helper checks for subscribers first, because invoking an event with no handlers
    /// throws a NullReferenceException.
    /// </summary>
    public static void RaiseOnAllianceInviteReceived(Invite invite)
    {
        if (OnAllianceInviteReceived != null)
        {
            OnAllianceInviteReceived(invite);
        }
    }

    public static event OnAllianceInviteRemovedHandler OnAllianceInviteRemoved;

    public static void RaiseOnAllianceInviteRemoved(Invite invite)
    {
        if (OnAllianceInviteRemoved != null)
        {
            OnAllianceInviteRemoved(invite);
        }
    }

    public static event Action OnAllianceInvitesFiltered;

    public static void RaiseOnAllianceInvitesFiltered()
    {
        if (OnAllianceInvitesFiltered != null)
        {
            OnAllianceInvitesFiltered();
        }
    }

    #endregion

    #region Public Methods
    /// <summary>
    /// Returns the first NumInvitesAfterFiltering entries of ReceivedInvites. Invites appended
    /// after the last filter pass sit beyond that count and are excluded: if filtering kept 3 and
    /// two more then arrive, Count is 5 but only the first 3 are returned. Before any filter pass
    /// the count is 0.
    /// </summary>
    public static List<Invite> FilteredInvites
    {
        get
        {
            return ReceivedInvites.GetRangeSafe(0, NumInvitesAfterFiltering);
        }
    }

    /// <summary>
    /// Expression-evaluator hook: ignores its context and arguments and returns the unread count
    /// boxed as an object.
    /// </summary>
    public static object GetNumReceivedAllianceInvites(ProtoExpressionEvalContext evalContext, object[] args)
    {
        return GetUnreadInvitesCount();
    }
    #endregion

    #region Private Helpers
    /// <summary>
    /// Builds "&lt;numeric snid&gt;:&lt;user id&gt;" from the session for that network; for
    /// example, an snid with integer value 2 and user id "u7" gives "2:u7". Returns null when there
    /// is no session, which SetupMessengers tests for.
    /// </summary>
    private string GetDecoratedUserId(ZDKSNID snid)
    {
        WellezoUsersession session = WellezoUsersessionManager.Singleton.GetSession(snid, false);
        return (session == null) ? null : WellezoConvert.ToStringInvariant((int)snid) + ":" + session.UserId; ;
    }

    /// <summary>
    /// Returns the game's player id as an invariant string, but only while an anonymous session
    /// exists; otherwise it returns null.
    /// </summary>
    private string GetPlayerId()
    {
        WellezoUsersession session = WellezoUsersessionManager.Singleton.GetSession(ZDKSNID.Anonymous, false);
        return (session == null) ? null : WellezoConvert.ToStringInvariant(SVGameManager.PlayerID);
    }
    #endregion

    #region MonoBehaviours
    /// <summary>
    /// Appends three messengers that share one key format, each with a delegate supplying its user
    /// id: Facebook, the game player id, and a Google one. A second call would append three more,
    /// and OnGameDidLoad unsubscribes itself so that it calls this only once.
    /// </summary>
    public void SetupMessengers()
    {
        messengers.Add(new SVPrivateMessenger("AllianceInvites_{0}", SVPrivateMessenger.FetchHistoryMode.Last50Messages, delegate()
        {
            return GetDecoratedUserId(ZDKSNID.Facebook);
        }));

        messengers.Add(new SVPrivateMessenger("AllianceInvites_{0}", SVPrivateMessenger.FetchHistoryMode.Last50Messages, delegate()
        {
            return GetPlayerId();
        }));


        // The Google id is resolved once here and captured. Only when it is null does the added
        // messenger look up a GoogleGames id, each time its delegate runs.
        string googleId = GetDecoratedUserId(ZDKSNID.Google);
        if (googleId == null)
        {
            messengers.Add(new SVPrivateMessenger("AllianceInvites_{0}", SVPrivateMessenger.FetchHistoryMode.Last50Messages, delegate()
            {
                return GetDecoratedUserId(ZDKSNID.GoogleGames);
            }));

        }
        else
        {
            messengers.Add(new SVPrivateMessenger("AllianceInvites_{0}", SVPrivateMessenger.FetchHistoryMode.Last50Messages, delegate()
            {
                return googleId;
            }));
        }
    }

    private void Start()
    {
        // Messenger setup and polling are deferred until GameDidLoad fires.
        SVEngineNotifications.GameDidLoad += OnGameDidLoad;
    }

    private void OnDestroy()
    {
        SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
    }

    void OnGameDidLoad()
    {
        SetupMessengers();

        SVEngineNotifications.GameDidLoad -= OnGameDidLoad; // only do it once

        // The poll loop runs as a coroutine on this component, so it stops if the GameObject is
        // deactivated or destroyed.
        StartCoroutine(UpdateMessengers());
    }

    /// <summary>
    /// An endless loop that updates one messenger per frame, then idles one frame; with three
    /// messengers, each one is updated once every four frames. While SVGameManager.VisitMode is
    /// set, no messenger is updated at all.
    /// </summary>
    IEnumerator UpdateMessengers()
    {
        while (true)
        {
            if (!SVGameManager.VisitMode)
            {
                foreach (SVPrivateMessenger messenger in messengers)
                {
                    UpdateMessenger(messenger);
                    yield return null;
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Advances the messenger, then drains its cursor's new messages in order. The first check that
    /// matches decides what happens to a message; only an invite that passes every check is
    /// appended and announced.
    /// </summary>
    private void UpdateMessenger(SVPrivateMessenger messenger)
    {
        messenger.Update();

        if (messenger.Cursor != null)
        {
            foreach (SVConversationMessage msg in messenger.Cursor.NextMessages)
            {
                Invite invite = new Invite(msg, messenger);

                // A nonzero ReplyTo marks a decline reply like the ones DeleteInvite sends. The
                // first invite whose message ID equals it is removed, and the reply itself is
                // never stored; a reply whose invite is no longer listed changes nothing.
                if (invite.ReplyTo != 0)
                {
                    int index = ReceivedInvites.FindIndex((i) => { return i.CorrespondingMessage.MessageID == invite.ReplyTo; });
                    if (index >= 0)
                    {
                        ReceivedInvites.RemoveAt(index);
                    }
                    continue;
                }

                // Invites to the alliance the player already belongs to are marked read, so they
                // stop counting as unread, and are then dropped.
                if (AllianceManager.CurrentAlliance != null && AllianceManager.CurrentAlliance.Id == invite.GuildId)
                {
                    invite.Messenger.Conversation.SetMarkedReadMessageID(invite.CorrespondingMessage.MessageID, null);
                    continue;
                }

                // An invite with no alliance name is likewise marked read and dropped.
                if (string.IsNullOrEmpty(invite.AllianceName))
                {
                    invite.Messenger.Conversation.SetMarkedReadMessageID(invite.CorrespondingMessage.MessageID, null);
                    continue;
                }

                // Expired invites are dropped but, unlike the two cases above, are not marked
                // read.
                if (PastExpiration(invite))
                {
                    continue;
                }

                // discard duplicates
                CheckForDuplicates(invite);

                // The newest copy wins: any older invite from the same sender for the same
                // alliance has just been removed.
                ReceivedInvites.Add(invite);
                RaiseOnAllianceInviteReceived(invite);
            }
        }
    }

    /// <summary>
    /// Asks the guild service for metadata on every invite's guild and keeps only the invites whose
    /// guild id comes back. The callback runs on both the failure and success paths; the filtered
    /// event runs only on success.
    /// </summary>
    public static void FilterOutDisbandedInvites(System.Action callback)
    {
        List<string> guildIds = new List<string>(0);
        List<string> validInviteGuildIds = new List<string>(0);

        // build a list of guilds to query for
        foreach (AllianceInviteManager.Invite invite in ReceivedInvites)
        {
            // Guild ids are not de-duplicated, so two invites to one guild send the same id twice.
            guildIds.Add(invite.GuildId);
        }

        // The code below runs later, in the service callback, so ReceivedInvites may have gained
        // invites since the id list was built; those new invites are judged by the same response.
        GuildsV2.GetBatchMeta(guildIds, (ServiceClientResult<string> result) =>
        {
            // On a failed call the list, NumInvitesAfterFiltering and the filtered event are all
            // left untouched; only the caller's callback runs.
            if (result == null)
            {
                // network call failed
                if (callback != null)
                {
                    callback();
                }
                return;
            }

            // save ids for valid invites
            object obj = Legacy.Wellezo.Zdk.ZMiniJSON.Json.Deserialize(result.ResponseValue);
            Dictionary<string, object> dict = obj as Dictionary<string, object>;
            // Each lookup level yields null when it is missing, following the expected shape
            // data.metaList[].guildId.
            Dictionary<string, object> dataDict = (dict != null) ? dict.GetDictionary("data") : null;

            List<Dictionary<string, object>> list = (dataDict != null) ? dataDict.GetList("metaList") : null;
            // If metaList is absent, validInviteGuildIds stays empty and the filter below drops
            // every invite.
            if (list != null)
            {
                string guildId = null;
                foreach (Dictionary<string, object> d in list)
                {
                    guildId = d.GetOrDefault("guildId", (string)null);
                    if (guildId != null)
                    {
                        validInviteGuildIds.Add(guildId);
                    }
                }
            }

            // filter out any invites that don't have a valid guild id associated with them
            ReceivedInvites = ReceivedInvites.FindAll(delegate (Invite invite)
            {
                // An invite survives only if its GuildId exactly matches one of the returned ids.
                bool remove = (validInviteGuildIds.IndexOf(invite.GuildId) == -1);
                return !remove;
            });
            // Set after the replacement so FilteredInvites covers exactly the survivors; for
            // example, 5 invites with 2 in disbanded guilds leaves 3.
            NumInvitesAfterFiltering = ReceivedInvites.Count;

            // done
            RaiseOnAllianceInvitesFiltered();
            if (callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// Reports whether any stored invite has the same sender and alliance name. Invites missing
    /// either field never match.
    /// </summary>
    bool IsDuplicateInvite(Invite invite)
    {
        if (ReceivedInvites == null || string.IsNullOrEmpty(invite.SenderPlayerId) || string.IsNullOrEmpty(invite.AllianceName)) return false;

        foreach (Invite item in ReceivedInvites)
        {
            if (string.IsNullOrEmpty(item.AllianceName) || string.IsNullOrEmpty(item.SenderPlayerId))
            {
                continue;
            }
            else if (item.SenderPlayerId == invite.SenderPlayerId && item.AllianceName == invite.AllianceName)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Scans from the end and removes only the newest stored invite with the same sender and
    /// alliance name. Invites missing either field are skipped on both sides.
    /// </summary>
    void CheckForDuplicates(Invite invite)
    {
        if (ReceivedInvites == null || string.IsNullOrEmpty(invite.SenderPlayerId) || string.IsNullOrEmpty(invite.AllianceName)) return;

        for (int i = ReceivedInvites.Count - 1; i >= 0; --i)
        {
            Invite item = ReceivedInvites[i];
            if (string.IsNullOrEmpty(item.AllianceName) || string.IsNullOrEmpty(item.SenderPlayerId))
            {
                continue;
            }
            else if (item.SenderPlayerId == invite.SenderPlayerId && item.AllianceName == invite.AllianceName)
            {
                ReceivedInvites.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Reads the message's creation time as seconds since the Unix epoch, converts it to local
    /// time, and compares its age with ClubInviteTTL.
    /// </summary>
    bool PastExpiration(Invite invite)
    {
        // Returning false here means an invite lacking a sender id or alliance name is never
        // treated as expired by this check.
        if (ReceivedInvites == null || string.IsNullOrEmpty(invite.SenderPlayerId) || string.IsNullOrEmpty(invite.AllianceName)) return false; // it's empty; trash

        // The cast to long drops any fractional seconds before the value is scaled to ticks.
        long ticks = (long)invite.CorrespondingMessage.CreationTime * TimeSpan.TicksPerSecond;
        TimeSpan timeSinceEpoch = new TimeSpan(ticks);

        DateTime utcEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        DateTime utcCreationTime = utcEpoch + timeSinceEpoch;

        DateTime localCreationTime = utcCreationTime.ToLocalTime();
        DateTime localTime = SVTime.ToLocalDateTime(SVTime.CurrentUnix());
        // Both ends are in local time, so the difference matches the UTC difference except when
        // the offset changed between the two instants.
        TimeSpan dif = localTime - localCreationTime;

        // The cast truncates and the comparison is strict: an invite exactly 259200 seconds old is
        // kept, while one 259201 seconds old is expired.
        int secondsDifference = (int)dif.TotalSeconds;

        return (secondsDifference > ClubInviteTTL);
    }

    /// <summary>
    /// Creates the invite on the guild service first and delivers the message only after the server
    /// accepts it. When no messenger has been set up, it does nothing and errorCallback is not
    /// called.
    /// </summary>
    public static void SendInvite(Friend recipient, Invite invite, System.Action<string> errorCallback)
    {
        if (messengers.Count > 0 && messengers[0] != null)
        {
            invite.allianceInfo.Invite(recipient.PlayerID, delegate (Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs cba)
            {
                // PLAYER_ALREADY_INVITED counts as success, so re-inviting someone still re-sends
                // the message and records the stat and request time.
                if (cba.Result == Legacy.Wellezo.Zdk.GuildsV2.Result.Success 
                    || cba.ResponseCodeAsEnum == Legacy.Wellezo.Zdk.GuildsModelV2.ResultCode.PLAYER_ALREADY_INVITED)
                {
                    StatManager.Instance.TrackCount("hud_clicks", "social_center", "beach_buddies", "invite_to_co-op", "view", 1);
                    SocialManager.Instance.SetFriendRequestTime(recipient.ZID, SocialManager.RequestType.AllianceInvite);
                    // Addresses the message to the recipient's decorated user id, falling back to
                    // the bare PlayerID when that id is empty or exactly ":".
                    if (string.IsNullOrEmpty(recipient.DecoratedUserId) || recipient.DecoratedUserId == ":")
                    {
                        messengers[0].SendMessageTo(recipient.PlayerID, invite, errorCallback);
                    }
                    else
                    {
                        messengers[0].SendMessageTo(recipient.DecoratedUserId, invite, errorCallback);
                    }
                }
                else if (errorCallback != null)
                {
                    // For any other failure, the response code is passed to errorCallback as its
                    // invariant string form.
                    errorCallback(WellezoConvert.ToStringInvariant(cba.ResponseCodeAsEnum));
                }
            });
        }
    }

   /// <summary>
   /// Declines an invite by sending it back as a reply through its own messenger. With no
   /// messenger, declineCb gets an error string; with no CorrespondingMessage, nothing is sent and
   /// declineCb is never called.
   /// </summary>
   public static void DeleteInvite(Invite invite, Action<string> declineCb)
    {
        if (invite.Messenger == null)
        {
            if (declineCb != null)
            {
                declineCb("Unable to delete invite");
            }
            return;
        }
        if (invite.CorrespondingMessage != null)
        {
            // Setting ReplyTo makes the outgoing metadata carry this invite's message ID, and
            // UpdateMessenger removes the matching invite when the reply is read back. ReplyTo
            // stays set on this object even if the send fails.
            invite.ReplyTo = invite.CorrespondingMessage.MessageID;
            invite.Messenger.SendMessageTo(invite.Messenger.Key, invite, delegate (string error)
            {
                // Only a null error counts as success. The invite is then removed locally at once,
                // without waiting for the reply to come back, and declineCb receives null.
                if (error == null)
                {
                    ReceivedInvites.Remove(invite);
                    RaiseOnAllianceInviteRemoved(invite);
                }
                if (declineCb != null)
                {
                    declineCb(error);
                }
            });
        }
    }

    /// <summary>
    /// For each messenger with a conversation, marks read up to the message of the last listed
    /// invite that came through it. The same callback is passed to every such call, so it may run
    /// once per messenger, or not at all when there are no invites.
    /// </summary>
    public static void MarkAllInvitesAsViewed(Action<bool> callback = null)
    {
        foreach (SVPrivateMessenger messenger in messengers)
        {
            if (messenger == null) continue;

            if (messenger.Conversation == null) continue;

			Invite invite = null;
			// Later entries overwrite earlier ones, so the invite chosen is the last one added for
			// this messenger in arrival order.
			foreach (Invite curInvite in ReceivedInvites)
			{
				if (curInvite.Messenger == messenger)
				{
					invite = curInvite;
				}
			}

			if (invite != null)
			{
				invite.Messenger.Conversation.SetMarkedReadMessageID(invite.CorrespondingMessage.MessageID, callback);
			}
        }
    }

    /// <summary>
    /// Counts invites whose message ID is above their conversation's marked-read ID; for example,
    /// marked-read 10 with invites 8 and 12 gives 1. Invites lacking a message, messenger or
    /// conversation are not counted.
    /// </summary>
    public static int GetUnreadInvitesCount()
    {
        int unreadInvites = 0;

        foreach (AllianceInviteManager.Invite invite in ReceivedInvites)
        {
            if (invite.CorrespondingMessage != null && invite.Messenger != null && invite.Messenger.Conversation != null
                && invite.CorrespondingMessage.MessageID > invite.Messenger.Conversation.MarkedReadMessageID)
            {
                unreadInvites++;
            }
        }

        return unreadInvites;
    }
    #endregion

    /// <summary>
    /// One alliance invite, either built locally for sending or parsed from a received message; it
    /// writes itself out as message metadata through IGetConversationMessageData.
    /// </summary>
    public class Invite : IGetConversationMessageData
    {
        public SVConversationMessage CorrespondingMessage = default(SVConversationMessage);

        public string SenderPlayerId;
        public string SenderName;
        public string SenderPicUrl;
        public bool SenderIsFriend;
        public long ReplyTo;

        private AllianceInfo _allianceInfo;

        public SVPrivateMessenger Messenger;

        /// <summary>
        /// Outgoing invite from the local player: the sender fields come from the player id and
        /// SocialManager, and no message or messenger is attached yet.
        /// </summary>
        public Invite(AllianceInfo alliance)
        {
            SocialManager socialMgr = SocialManager.Instance;
            SenderPlayerId = WellezoConvert.ToStringInvariant(SVGameManager.PlayerID);
            SenderName = (socialMgr != null) ? socialMgr.FarmName : null;
            SenderPicUrl = (socialMgr != null) ? socialMgr.PictureURL : null;
            SenderIsFriend = true;
            _allianceInfo = alliance;
            ReplyTo = 0;
            Messenger = null;
        }

        /// <summary>
        /// Incoming invite: a field keeps its current value (null or false) when the metadata lacks
        /// its key, and the AllianceInfo is built from the same metadata.
        /// </summary>
        public Invite(SVConversationMessage message, SVPrivateMessenger messenger)
        {
            CorrespondingMessage = message;

            Dictionary<string, object> metadata = message.Meta;
            SenderPlayerId = metadata.GetOrDefault("senderPlayerId", SenderPlayerId);
            SenderName = metadata.GetOrDefault("senderName", SenderName);
            SenderPicUrl = metadata.GetOrDefault("senderPicUrl", SenderPicUrl);
            SenderIsFriend = metadata.GetOrDefault("senderIsFriend", SenderIsFriend);
            _allianceInfo = new AllianceInfo(metadata);
            // "replyTo" is the key GetMetadata writes, so a decline sent by DeleteInvite reads
            // back here as a nonzero ReplyTo.
            ReplyTo = metadata.GetOrDefault("replyTo", 0L);

            Messenger = messenger;
        }

        public string AllianceName
        {
            get { return _allianceInfo.Name; }
        }

        public string GuildId
        {
            get { return _allianceInfo.Id; }
        }

        public AllianceInfo allianceInfo
        {
            get { return _allianceInfo; }
        }

        /// <summary>
        /// The invite carries no text; all of its content travels in the metadata.
        /// </summary>
        string IGetConversationMessageData.GetText()
        {
            return string.Empty;
        }

        /// <summary>
        /// The sender fields and replyTo written here are the keys the incoming constructor reads
        /// back.
        /// </summary>
        Dictionary<string, object> IGetConversationMessageData.GetMetadata()
        {
            return new Dictionary<string, object>() {
                { "senderPlayerId", SenderPlayerId },
                { "senderName", SenderName },
                { "senderPicUrl", SenderPicUrl },
                { "senderIsFriend", SenderIsFriend },
                { "senderIsLeader", _allianceInfo.LocalPlayerIsLeader },
                { "guildId", _allianceInfo.Id },
                { "allianceName", _allianceInfo.Name },
                { "allianceBanner", _allianceInfo.BannerIcon },
                { "description", _allianceInfo.Description },
                { "achievements", _allianceInfo.Achievements },
                { "knightsDonated", _allianceInfo.KnightsDonated },
                { "memberCount", _allianceInfo.MemberCount },
                { "replyTo", ReplyTo },
            };
        }
    }
}
