/*
 * Holds the client-side view of one guild, called an alliance here, and wraps the guild server
 * calls that read and change it. Data arrives through one of three constructors or through
 * Refresh, RefreshMembers and RefreshRequesters. Those methods throttle themselves and pass server
 * responses into LoadFullGuild, LoadGuild, LoadMeta, LoadCurrencies, LoadMembers and
 * LoadRequesters. Member lists are then filled in from the social cache by LookupPlayerDetails and
 * from the guild's membersData meta group. Write calls go to the server first; EditDetails, the
 * role changes, Leave and KickMember change local state or raise AllianceManager events only on a
 * success result. A static cache and AllianceManager.CurrentAlliance answer repeated lookups of
 * guilds, and almost every result arrives through an asynchronous callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class AllianceInfo
{
    /// <summary>
    /// LoadMembers clears this list and refills it with new AllianceMemberInfo objects, and this
    /// class never reassigns it. A reference to the list stays valid across reloads, but references
    /// to its items go stale.
    /// </summary>
    public List<AllianceMemberInfo> Members = new List<AllianceMemberInfo>(0);
    /// <summary>
    /// Join requests for this guild. Only LoadRequesters fills this list, reached through
    /// RefreshRequesters, which needs LocalPlayerIsLeader.
    /// </summary>
    public List<AllianceMemberInfo> Requesters = new List<AllianceMemberInfo>(0);
    public const string LAPSED_CLUB_THRESHOLD_DAYS = "LapsedClubTreshDays";
    public const string NEW_CLUB_THRESHOLD_DAYS = "NewClubTreshDays";
    public const string CLUB_FEATURED_MAX_DAYS = "ClubFeaturedMaxDays";
    /// <summary>
    /// Guild-wide matchmaking medians. LoadMeta reads them only while matchmaking data collection
    /// is on, and GetMeta writes them back. They start at 0.
    /// </summary>
    public int medianMADBucket = 0;
    public int medianLoginsBucket = 0;
    public int medianLevelBucket = 0;
    public long lastPlayerValueUpdate = 0;
    /// <summary>
    /// EditDetails sends the kAttribute keys through Guild.Attributes.Put. The kMeta keys and
    /// kCreatedAt live in the guild meta dictionary that LoadMeta reads and GetMeta, EditDetails
    /// and Create write.
    /// </summary>
    public const string kAttributeDescription = "description";
    public const string kMetaBanner = "banner";
    public const string kCreatedAt = "createdAt";
    public const string kMotd = "motd";
    public const string kMetaLevelRequirement = "levelRequirement";
    public const string kMetaLanguage = "language";
    public const string kAttributeInviteStatus = "inviteStatus";
    public const string kAttributeOpenInvite = "open";
    public const string kAttributeClosedInvite = "closed";

    public AllianceInfo(Legacy.Wellezo.Zdk.GuildsModelV2.FullGuildDataModel data)
    {
        LoadFullGuild(data);
    }

    /// <summary>
    /// Builds a partial guild from an invite payload. Each field falls back to its starting value
    /// when its key is absent, so Id, Name and BannerIcon stay null, Description becomes empty and
    /// MemberCount becomes 1. Stars, meta values and both member lists stay at their defaults.
    /// </summary>
    public AllianceInfo(Dictionary<string, object> inviteJson)
    {
        LocalPlayerIsLeader = inviteJson.GetOrDefault("senderIsLeader", LocalPlayerIsLeader);
        Id = inviteJson.GetOrDefault("guildId", Id);
        Name = inviteJson.GetOrDefault("allianceName", Name);
        BannerIcon = inviteJson.GetOrDefault("allianceBanner", BannerIcon);
        Description = inviteJson.GetOrDefault(kAttributeDescription, string.Empty);
        Achievements = inviteJson.GetOrDefault("achievements", 0);
        KnightsDonated = inviteJson.GetOrDefault("knightsDonated", 0);
        GiftsSent = inviteJson.GetOrDefault("giftsSent", 0);
        MemberCount = inviteJson.GetOrDefault("memberCount", 1);
    }

    /// <summary>
    /// Loads only guild fields, meta and currencies. Members stays empty until Refresh or
    /// RefreshMembers runs.
    /// </summary>
    public AllianceInfo(Legacy.Wellezo.Zdk.GuildsModelV2.GuildDataModel data) { LoadGuild(data); }

    /// <summary>
    /// This class never assigns LocalPlayerIsModerator or LocalPlayerJoinDate. LocalPlayerIsLeader
    /// is set here only by the invite constructor, and RefreshRequesters checks it before any
    /// request.
    /// </summary>
    public bool LocalPlayerIsLeader;
    public bool LocalPlayerIsModerator;
    public long LocalPlayerJoinDate;

    public delegate void OnAllianceRequestReceivedHandler(AllianceMemberInfo allianceMemberInfo);

    public static event OnAllianceRequestReceivedHandler OnAllianceRequestReceived;

    /// <summary>
    /// The event is static, so subscribers hear about requesters from every AllianceInfo instance.
    /// LoadRequesters raises it once per pending user on each successful load, so a requester who
    /// is still pending is raised again on every refresh.
    /// </summary>
    public static void RaiseOnAllianceRequestReceived(AllianceMemberInfo allianceMemberInfo)
    {
        if (OnAllianceRequestReceived != null)
        {
            OnAllianceRequestReceived(allianceMemberInfo);
        }
    }

    public string Id { get; private set; }
    public string Name { get; private set; }
    public string Description { get; private set; }
    public string Language { get; private set; }
    public string Motd { get; private set; }
    public DateTime LastUpdated { get; private set; }
    public DateTime LastFeatured { get; private set; }
    public long MemberCount { get; private set; }

    /// <summary>
    /// A default DateTime is the minimum value, so the first call to Refresh, RefreshMembers or
    /// RefreshRequesters is never throttled.
    /// </summary>
    private DateTime nextAllowedFullFetch = new DateTime();
    private DateTime nextAllowedMembersFetch = new DateTime();
    private DateTime nextAllowedRequestersFetch = new DateTime();
    private const int kSecondsBetweenAllowedFullFetch = 5;   // 5 seconds, enough to combat spamminess but not that noticeable for the real server request
    private const int kSecondsBetweenAllowedMembersFetch = 5; // 5 seconds, enough to combat spamminess but not that noticeable for the real server request
    private const int kSecondsBetweenAllowedRequestersFetch = 5; // 5 seconds, enough to combat spamminess but not that noticeable for the real server request

    public Legacy.Wellezo.Zdk.GuildsModelV2.GuildInviteStatus InviteStatus { get; private set; }

    public string BannerIcon { get; private set; }
    public long LevelRequirement { get; private set; }
    public long CreatedAt { get; private set; }

    public long Achievements { get; private set; }
    public long Stars { get; private set; }
    public int WcpPrevPts { get; private set; }
    public long KnightsDonated { get; private set; }
    public long GiftsSent { get; private set; }

    /// <summary>
    /// Checks each member against the social cache's displayable friends by player id. Each read
    /// builds a new list, and the list is empty when either source is null.
    /// </summary>
    public List<AllianceMemberInfo> MembersThatAreBeachBuddies
    {
        get
        {
            List<AllianceMemberInfo> buddies = new List<AllianceMemberInfo>(0);

            if (Members != null && SocialCenterCacheManager.Instance.FriendsToDisplay != null)
            {
                foreach (AllianceMemberInfo member in Members)
                {
                    if (SocialCenterCacheManager.Instance.FriendsToDisplay.Any(friend => friend.PlayerId == member.Id))
                    {
                        buddies.Add(member);
                    }
                }
            }

            return buddies;
        }
    }

    public string ChatConversationId
    {
        get
        {
            return FormatChatConversationId(Id);
        }
    }

    public string NotifConversationId
    {
        get
        {
            return FormatNotifConversationId(Id);
        }
    }

    /// <summary>
    /// Both conversation ids come from the guild id alone, so any code that has the id can address
    /// the conversations without an AllianceInfo. For example, id abc gives guild_abc_chat here and
    /// guild_abc_notif below.
    /// </summary>
    public static string FormatChatConversationId(string guildId)
    {
        return string.Format("guild_{0}_chat", guildId);
    }

    public static string FormatNotifConversationId(string guildId)
    {
        return string.Format("guild_{0}_notif", guildId);
    }

    /// <summary>
    /// Matches member ids against the local player id converted to an invariant string. Returns
    /// null when Members is null or the player is not in the loaded list, for example before
    /// RefreshMembers has run.
    /// </summary>
    public AllianceMemberInfo LocalPlayer
    {
        get
        {
            if (Members == null)
            {
                return null;
            }

            string myId = WellezoConvert.ToStringInvariant(SVGameManager.PlayerID);
            AllianceMemberInfo player = Members.FirstOrDefault(x => x.Id == myId);
            return player;
        }
    }

    /// <summary>
    /// True only when this object's Id matches the alliance that AllianceManager holds as current.
    /// LookupPlayerDetails2 passes this value to GetFriendByPID.
    /// </summary>
    public bool LocalPlayerIsMember
    {
        get
        {
            return AllianceManager.CurrentAlliance != null && AllianceManager.CurrentAlliance.Id == Id;
        }
    }

    /// <summary>
    /// Looks first at the current alliance, then the shared cache, then the server. A successful
    /// fetch is cached before the callback runs. A failed fetch never calls back, so callers must
    /// cope with no answer. A null callback returns before any lookup.
    /// </summary>
    public static void GetInfoFromServerCached(string guildId, Action<AllianceInfo> callback)
    {
        if (callback == null)
        {
            return;
        }
        if (AllianceManager.CurrentAlliance != null && AllianceManager.CurrentAlliance.Id == guildId)
        {
            // this is the cache from your own guild. short circuit and return direct
            callback(AllianceManager.CurrentAlliance);
        }
        else
        {
            // check our local cache
            AllianceInfo guild = _allianceInfoCache.Get(guildId);
            if (guild != null)
            {
                callback(guild);
            }
            else
            {
                GetInfoFromServer(guildId, (AllianceInfoFetchResult result) =>
                {
                    if (result.Result.Result == Legacy.Wellezo.Zdk.GuildsV2.Result.Success && result.AllianceInfo != null)
                    {
                        _allianceInfoCache.Add(guildId, result.AllianceInfo);
                        callback(result.AllianceInfo);
                    }
                    // don't even callback if we fail - will try again next time
                });
            }
        }
    }

    // same as GetInfoFromServerCached except will not add new entries to the cache if it's full
    public static void GetInfoFromCacheOrServer(string guildId, Action<AllianceInfo> callback)
    {
        if (callback == null)
        {
            return;
        }
        if (AllianceManager.CurrentAlliance != null && AllianceManager.CurrentAlliance.Id == guildId)
        {
            // this is the cache from your own guild. short circuit and return direct
            callback(AllianceManager.CurrentAlliance);
        }
        else
        {
            // check our local cache
            AllianceInfo guild = _allianceInfoCache.Get(guildId);
            if (guild != null)
            {
                callback(guild);
            }
            else
            {
                GetInfoFromServer(guildId, (AllianceInfoFetchResult result) =>
                {
                    if (result.Result.Result == Legacy.Wellezo.Zdk.GuildsV2.Result.Success && result.AllianceInfo != null)
                    {
                        // Checking IsAtCapacity keeps this path from adding entries to a full
                        // cache. The fetched object is still passed to the caller either way.
                        if (!_allianceInfoCache.IsAtCapacity())
                        {
                            _allianceInfoCache.Add(guildId, result.AllianceInfo);
                        }
                        callback(result.AllianceInfo);
                    }
                    // don't even callback if we fail - will try again next time
                });
            }
        }
    }

    /// <summary>
    /// Shared by all instances and by both cached lookup methods, keyed by guild id and built with
    /// 10 as its capacity argument. Neither lookup method adds the current alliance to it.
    /// </summary>
    private static PriorityAccessCache<string, AllianceInfo> _allianceInfoCache = new PriorityAccessCache<string, AllianceInfo>(10);

    /// <summary>
    /// Fetches the guild with its members without the cache and without the throttle that Refresh
    /// uses. The raw callback args are wrapped in AllianceInfoFetchResult, which carries the result
    /// code and AllianceInfo the cached lookups read.
    /// </summary>
    public static void GetInfoFromServer(string guildId, Action<AllianceInfoFetchResult> callback)
    {
        if (callback == null)
        {
            return;
        }

        Legacy.Wellezo.Zdk.GuildsV2.Guild.GetWithFullInformation(guildId, (Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs<Legacy.Wellezo.Zdk.GuildsModelV2.FullGuildDataModel> cba) =>
        {
            callback(new AllianceInfoFetchResult(cba));
        });
    }

    // try to find an existing member in our list and return that
    // it's important to use the member object already in place because other code depends on it
    // (i.e. refreshing the reference will lose extra data that we don't request a second time)
    public AllianceMemberInfo GetMemberByPid(string pid)
    {
        if (Members != null && Members.Count > 0)
        {
            for (int i = 0; i < Members.Count; ++i)
            {
                // Null entries are skipped, and if ids repeat, the first match wins.
                if ((Members[i] != null) && (Members[i].Id == pid))
                {
                    return Members[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Iterates AllianceManager.CurrentAlliance's members, not this instance's, and uses this
    /// instance's Language for every push. Members without cached friend data are fetched in one
    /// batch first. Success and failure both go on to the internal send, so a failed fetch only
    /// logs an error.
    /// </summary>
    public void SendPushNotifToAllianceMembers(int eventType, string package, string key, Dictionary<string, object> replacements, string eventName = "", string trackData = "")
    {
        // if our social data for any alliance members is lacking, we'll fetch it here
        List<string> zyIdsToFetch = new List<string>();
        foreach (AllianceMemberInfo member in AllianceManager.CurrentAlliance.Members)
        {
            // check if we have the friend data cached
            Friend memberFriend = SocialManager.Instance.GetFriendByPID(member.Id);
            if (memberFriend == null)
            {
                // if we don't have the member, add him to the list of zyids to try to fetch
                zyIdsToFetch.Add(member.Id);
            }
        }

        if (zyIdsToFetch.Count > 0)
        {
            // load all of the game data
            SocialManager.Instance.GetGameDataForFriends(zyIdsToFetch, () =>
            {
                // and callback with the real info
                SendPushNotifToAllianceMembersInternal(eventType, package, key, replacements, eventName, trackData);
            }, () =>
            {
                // failed to load the game data so we can't find anything for him
                SVDebugLog.SplunkLogError("SendPushNotifToAllianceMembers async load of friend data failed?!");
                SendPushNotifToAllianceMembersInternal(eventType, package, key, replacements, eventName, trackData);
            });
        }
        else
        {
            // we already have friend data for each alliance meber, just continue
            SendPushNotifToAllianceMembersInternal(eventType, package, key, replacements, eventName, trackData);
        }
    }

    private void SendPushNotifToAllianceMembersInternal(int eventType, string package, string key, Dictionary<string, object> replacements, string eventName = "", string trackData = "")
    {
        // push notifications will still be sent to the fallback notifs handler, so they can be sent from anonymous accounts just fine
        foreach (AllianceMemberInfo member in AllianceManager.CurrentAlliance.Members)
        {
            // Skips the local player by comparing against the player id string, so the sender
            // never gets its own push.
            if (member.Id != SVGameManager.PlayerIDString)
            {
                PushNotificationManager.Instance.PushNotification(member.Id, eventType, Language, package, key, replacements, eventName, trackData);
            }
        }
    }

    /// <summary>
    /// Changes only the local copy and sends nothing to the server. MotdMessage, MotdAuthorId and
    /// MotdTimestamp all parse this value.
    /// </summary>
    public void UpdateMotd(string motd)
    {
        Motd = motd;
    }

    /// <summary>
    /// Guild fields must load first, because LoadMembers builds each AllianceMemberInfo with the
    /// current Id and fetches membersData for that Id. The null callback means nothing waits for
    /// the asynchronous member lookups to finish.
    /// </summary>
    private void LoadFullGuild(Legacy.Wellezo.Zdk.GuildsModelV2.FullGuildDataModel data)
    {
        LoadGuild(data.Guild);
        LoadMembers(data.Members, null);
    }

    private void LoadGuild(Legacy.Wellezo.Zdk.GuildsModelV2.GuildDataModel data)
    {
        Id = data.GuildId;
        Name = data.Name;
        Description = data.Description;
        // Null server values fall back to member count 0, timestamps 0 (the Unix epoch) and invite
        // status OPEN.
        MemberCount = (long)(data.MemberCount ?? 0);
        // Server timestamps are in milliseconds and SVTime takes seconds, so they are divided by
        // 1000 with integer division. For example, 1500999 ms becomes 1500 s.
        LastUpdated = SVTime.ToLocalDateTime((data.LastUpdated ?? 0) / 1000);
        LastFeatured = SVTime.ToLocalDateTime((data.LastFeatured ?? 0) / 1000);
        InviteStatus = data.InviteStatus ?? Legacy.Wellezo.Zdk.GuildsModelV2.GuildInviteStatus.OPEN;
        LoadMeta(data.Meta);
        LoadCurrencies(data.Currencies);
    }

    /// <summary>
    /// Rebuilds a server-shaped model from the local fields, multiplying seconds back to
    /// milliseconds, so sub-second precision is lost. A loaded 1500999 comes back as 1500000.
    /// MemberCount is narrowed to int.
    /// </summary>
    public Legacy.Wellezo.Zdk.GuildsModelV2.GuildDataModel GetGuildDataModel()
    {
        var data = new Legacy.Wellezo.Zdk.GuildsModelV2.GuildDataModel
        {
            GuildId = Id,
            Name = Name,
            Description = Description,
            MemberCount = (int)MemberCount,
            LastUpdated = SVTime.UnixTimestampFromDateTime(LastUpdated) * 1000,
            LastFeatured = SVTime.UnixTimestampFromDateTime(LastFeatured) * 1000,
            InviteStatus = InviteStatus,
            Meta = GetMeta(),
            Currencies = GetCurrencies()
        };
        return data;
    }
    /// <summary>
    /// Each read builds a full model, with new meta and currency dictionaries, just to read its
    /// isNew value.
    /// </summary>
    public bool isNew => GetGuildDataModel().isNew;

    /// <summary>
    /// Leaves out motd and the matchmaking timestamp key, so the model from GetGuildDataModel has
    /// neither, although LoadMeta reads both.
    /// </summary>
    private Dictionary<string, object> GetMeta()
    {
        return new Dictionary<string, object>()
        {
            {kMetaBanner, BannerIcon},
            {kMetaLevelRequirement, LevelRequirement},
            {kMetaLanguage, Language},
            {kCreatedAt, CreatedAt},
            {MatchmakingHelper.Buckets.getMedianMADBucketKey, medianMADBucket},
            {MatchmakingHelper.Buckets.getMedianLoginsBucketKey, medianLoginsBucket},
            {MatchmakingHelper.Buckets.getMedianLevelBucketKey, medianLevelBucket},
        };
    }

    /// <summary>
    /// Absent keys keep the current banner, level requirement and created-at values. Language,
    /// however, resets to en_US and Motd to empty, so a partial meta dictionary clears a message
    /// that was set before. Matchmaking values are read only while data collection is on; otherwise
    /// they keep their old values.
    /// </summary>
    public void LoadMeta(Dictionary<string, object> meta)
    {
        BannerIcon = meta.GetOrDefault(kMetaBanner, BannerIcon);
        LevelRequirement = meta.GetOrDefault(kMetaLevelRequirement, LevelRequirement);
        Language = meta.GetOrDefault(kMetaLanguage, "en_US");
        CreatedAt = meta.GetOrDefault(kCreatedAt, CreatedAt);
        Motd = meta.GetOrDefault(kMotd, string.Empty);
        if (MatchmakingManager.IsMatchmakingDataCollectionOn())
        {
            medianMADBucket = meta.GetOrDefault(MatchmakingHelper.Buckets.getMedianMADBucketKey, 0);
            medianLoginsBucket = meta.GetOrDefault(MatchmakingHelper.Buckets.getMedianLoginsBucketKey, 0);
            medianLevelBucket = meta.GetOrDefault(MatchmakingHelper.Buckets.getMedianLevelBucketKey, 0);
            lastPlayerValueUpdate = meta.GetOrDefault(MatchmakingHelper.Buckets.getTimestampKey, 0);
        }
    }

    /// <summary>
    /// These key names match the ones LoadCurrencies reads, so GetGuildDataModel and the loader use
    /// the same shape.
    /// </summary>
    private Dictionary<string, long> GetCurrencies()
    {
        return new Dictionary<string, long>()
        {
            {"achievements", Achievements},
            {"stars", Stars},
            {"knightsDonated", KnightsDonated},
            {"giftsSent", GiftsSent},
            {"wcp_prevpts", WcpPrevPts}
        };
    }

    /// <summary>
    /// A currency changes only when its key is present; a missing key keeps the previous value
    /// instead of resetting to zero. wcp_prevpts is narrowed to int by an unchecked cast.
    /// </summary>
    private void LoadCurrencies(Dictionary<string, long> currencies)
    {
        long value;
        if (currencies.TryGetValue("achievements", out value))
        {
            Achievements = value;
        }
        if (currencies.TryGetValue("stars", out value))
        {
            Stars = value;
        }
        if (currencies.TryGetValue("knightsDonated", out value))
        {
            KnightsDonated = value;
        }
        if (currencies.TryGetValue("giftsSent", out value))
        {
            GiftsSent = value;
        }
        if (currencies.TryGetValue("wcp_prevpts", out value))
        {
            WcpPrevPts = (int)value;
        }
    }

    /// <summary>
    /// Null description, banner or level requirement fall back to the current values, but
    /// newLanguage has no fallback and is sent as given. The attributes call runs first, and its
    /// failure ends the chain with that result. The meta call follows, and local fields change only
    /// if it succeeds. The callback gets whichever result ended the chain.
    /// </summary>
    public void EditDetails(string newDescription, string newBannerIcon, long? newLevelRequirement, string newLanguage, bool isPublic, AllianceResultCallback callback)
    {
        newDescription = newDescription ?? Description;
        newBannerIcon = newBannerIcon ?? BannerIcon;
        long levelReq = newLevelRequirement ?? LevelRequirement;

        // Invite status goes out as the upper-case literals OPEN or CLOSED, not as the
        // kAttributeOpenInvite or kAttributeClosedInvite constants.
        var attributes = new Dictionary<string, object>()
        {
            {kAttributeDescription, newDescription},
            {kAttributeInviteStatus, (isPublic ? "OPEN" : "CLOSED")}
        };
        Dictionary<string, object> metadata = new Dictionary<string, object>()
        {
            {kMetaBanner, newBannerIcon},
            {kMetaLevelRequirement, levelReq},
            {kMetaLanguage, newLanguage}
        };

        Legacy.Wellezo.Zdk.GuildsV2.Guild.Attributes.Put(Id, attributes, (cba1) =>
        {
            if (cba1.Result != Legacy.Wellezo.Zdk.GuildsV2.Result.Success)
            {
                if (callback != null)
                {
                    callback(cba1);
                }
                return;
            }
            Legacy.Wellezo.Zdk.GuildsV2.Guild.Meta.Put(Id, metadata, (cba2) =>
            {
                if (cba2.Result == Legacy.Wellezo.Zdk.GuildsV2.Result.Success)
                {
                    Description = newDescription;
                    BannerIcon = newBannerIcon;
                    LevelRequirement = levelReq;
                    Language = newLanguage;
                }
                if (callback != null)
                {
                    callback(cba2);
                }
            });
        });
    }

    /// <summary>
    /// A call within 5 seconds of the last accepted call returns a made-up success without
    /// contacting the server or changing any data. The next allowed time is set before the request,
    /// so a failed request still blocks retries for that window.
    /// </summary>
    public void Refresh(AllianceResultCallback callback = null)
    {
        if (SVDateTime.Now < nextAllowedFullFetch)
        {
            if (callback != null)
            {
                callback(new AllianceProgrammaticResultArgs(Legacy.Wellezo.Zdk.GuildsV2.Result.Success, Legacy.Wellezo.Zdk.GuildsModelV2.ResultCode.SUCCESS));
            }
            return;
        }

        nextAllowedFullFetch = SVDateTime.Now.AddSeconds(kSecondsBetweenAllowedFullFetch);

        Legacy.Wellezo.Zdk.GuildsV2.Guild.GetWithFullInformation(Id, (cba) =>
        {
            if (cba.Result == Legacy.Wellezo.Zdk.GuildsV2.Result.Success)
            {
                // Success replaces the guild fields and rebuilds Members. The callback below can
                // run before the member lookups started by LoadFullGuild have finished.
                LoadFullGuild(cba.ResponseContainer.SingleItem);
            }

            if (callback != null)
            {
                callback(cba);
            }
        });
    }

    /// <summary>
    /// Uses the same 5 second throttle as Refresh, with its own timer. On success the callback
    /// waits until LoadMembers has looked up player details and applied membersData.
    /// </summary>
    public void RefreshMembers(AllianceResultCallback callback)
    {
        if (SVDateTime.Now < nextAllowedMembersFetch)
        {
            if (callback != null)
            {
                callback(new AllianceProgrammaticResultArgs(Legacy.Wellezo.Zdk.GuildsV2.Result.Success, Legacy.Wellezo.Zdk.GuildsModelV2.ResultCode.SUCCESS));
            }
            return;
        }

        nextAllowedMembersFetch = SVDateTime.Now.AddSeconds(kSecondsBetweenAllowedMembersFetch);

        Legacy.Wellezo.Zdk.GuildsV2.Members.Get(Id, (cba) =>
        {
            if (cba.Result == Legacy.Wellezo.Zdk.GuildsV2.Result.Success)
            {
                LoadMembers(cba.ResponseContainer.SingleItem, () =>
                {
                    if (callback != null)
                    {
                        callback(cba);
                    }
                });
            }
            else
            {
                if (callback != null)
                {
                    callback(cba);
                }
            }
        });
    }

    /// <summary>
    /// Only leaders may load requesters; anyone else gets MethodFail with PERMISSION_DENIED and no
    /// request is made. force skips the throttle check but still restarts the 5 second window.
    /// </summary>
    public void RefreshRequesters(AllianceResultCallback callback, bool force = false)
    {
        if (!LocalPlayerIsLeader)
        {
            if (callback != null)
            {
                callback(new AllianceProgrammaticResultArgs(Legacy.Wellezo.Zdk.GuildsV2.Result.MethodFail, Legacy.Wellezo.Zdk.GuildsModelV2.ResultCode.PERMISSION_DENIED));
            }
            return;
        }

        if (!force && SVDateTime.Now < nextAllowedRequestersFetch)
        {
            if (callback != null)
            {
                callback(new AllianceProgrammaticResultArgs(Legacy.Wellezo.Zdk.GuildsV2.Result.Success, Legacy.Wellezo.Zdk.GuildsModelV2.ResultCode.SUCCESS));
            }
            return;
        }

        nextAllowedRequestersFetch = SVDateTime.Now.AddSeconds(kSecondsBetweenAllowedRequestersFetch);

        // Requests at most 30 pending users, starting at index 0.
        int index = 0;
        int size = 30;
        Legacy.Wellezo.Zdk.GuildsV2.Pending.Get(Id, index, size, false, (cba) =>
        {
            if (cba.Result == Legacy.Wellezo.Zdk.GuildsV2.Result.Success)
            {
                LoadRequesters(cba.ResponseContainer.SingleItem, () =>
                {
                    if (callback != null)
                    {
                        callback(cba);
                    }
                });
            }
            else
            {
                if (callback != null)
                {
                    callback(cba);
                }
            }
        });
    }

    /// <summary>
    /// Members is cleared first, so it is empty or only partly filled while the asynchronous steps
    /// run, and a null model leaves it empty. Every member object is replaced by a new one.
    /// </summary>
    private void LoadMembers(Legacy.Wellezo.Zdk.GuildsModelV2.GuildMembersDataModel guildMembersDataModel, Action callback)
    {
        Members.Clear();
        if (guildMembersDataModel != null && guildMembersDataModel.Members != null)
        {
            foreach (Legacy.Wellezo.Zdk.GuildsModelV2.GuildMemberDataModel memberData in guildMembersDataModel.Members)
            {
                Members.Add(new AllianceMemberInfo(Id, memberData));
            }
        }

        // Player details are looked up before membersData is applied. So whenever membersData has
        // a stars key, it overwrites any Stars value that LookupPlayerDetails2 copied from the
        // friend level.
        LookupPlayerDetails(Members, () =>
        {
            Legacy.Wellezo.Zdk.GuildsV2.Guild.Meta.GetSubset(Id, "membersData", (cba) =>
            {
                // membersData is a meta subset keyed by player id. Members without an entry keep
                // their values, and each stat keeps its current value when its key is missing. The
                // callback below runs whether or not this fetch succeeds.
                if (cba.Result == Legacy.Wellezo.Zdk.GuildsV2.Result.Success && cba.ResponseContainer.SingleItem.Data != null)
                {
                    var membersData = cba.ResponseContainer.SingleItem.Data.GetDictionary("membersData");
                    if (membersData != null)
                    {
                        foreach (AllianceMemberInfo member in Members)
                        {
                            var memberData = membersData.GetDictionary(member.Id);
                            if (memberData != null)
                            {
                                member.Achievements = memberData.GetOrDefault("achievements", member.Achievements);
                                member.Stars = memberData.GetOrDefault("stars", member.Stars);
                                member.KnightsDonated = memberData.GetOrDefault("knightsDonated", member.KnightsDonated);
                                member.GiftsSent = memberData.GetOrDefault("giftsSent", member.GiftsSent);
                                member.PlayersThatLikeMe = memberData.GetOrDefault("playerLikes", member.PlayersThatLikeMe);
                                member.Orders = memberData.GetOrDefault("orders", member.Orders);
                                member.WcpPrevPts = memberData.GetOrDefault("wcp_prevpts", member.WcpPrevPts);
                                // When GetNullableBoolean returns null, the flag is stored as
                                // false.
                                member.InvitedToLeader = memberData.GetNullableBoolean("InvitedToLeader", member.InvitedToLeader) ?? false;
                                if (MatchmakingManager.IsMatchmakingDataCollectionOn())
                                {
                                    member.MADBucket = memberData.GetOrDefault(MatchmakingHelper.Buckets.getMADBucketKey, 0);
                                    member.LoginBucket = memberData.GetOrDefault(MatchmakingHelper.Buckets.getLoginsBucketKey, 0);
                                    member.LevelBucket = memberData.GetOrDefault(MatchmakingHelper.Buckets.getLevelBucketKey, 0);
                                    member.lastActiveTimestamp = memberData.GetOrDefault(MatchmakingHelper.Buckets.getTimestampKey, 0);
                                }
                            }
                        }
                    }
                }

                if (callback != null)
                {
                    callback();
                }
            });
        });
    }

    /// <summary>
    /// Rebuilds Requesters from scratch. Each user raises the static request event before any
    /// player details are looked up.
    /// </summary>
    private void LoadRequesters(Legacy.Wellezo.Zdk.GuildsModelV2.GuildPendingUsersDataModel guildPendingUsersDataModel, Action callback)
    {
        Requesters.Clear();
        if (guildPendingUsersDataModel != null && guildPendingUsersDataModel.Users != null)
        {
            foreach (Legacy.Wellezo.Zdk.GuildsModelV2.GuildMemberDataModel userData in guildPendingUsersDataModel.Users)
            {
                var joinRequester = new AllianceMemberInfo(Id, userData);
                Requesters.Add(joinRequester);
                RaiseOnAllianceRequestReceived(joinRequester);
            }
        }

        LookupPlayerDetails(Requesters, callback);
    }

    /// <summary>
    /// This method and LookupPlayerDetails2 both call back at once when there is no SocialManager,
    /// leaving the list without friend data.
    /// </summary>
    private void LookupPlayerDetails(List<AllianceMemberInfo> list, Action callback)
    {
        if (SocialManager.Instance == null)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }

        LookupPlayerDetails2(list, callback);
    }

    private void LookupPlayerDetails2(List<AllianceMemberInfo> list, Action callback)
    {
        if (SocialManager.Instance == null)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }

        // Members whose friend data is already cached get it now; the rest are gathered by id for
        // one batched fetch. A repeated id in the list would make Dictionary.Add throw.
        Dictionary<string, AllianceMemberInfo> todoMap = new Dictionary<string, AllianceMemberInfo>();
        foreach (AllianceMemberInfo member in list)
        {
            // attempt to copy the friend reference if we know it
            Friend localFriend;
            // if we're a member, the friends data is better than the player data because it's freshed when the alliance is refreshed
            if ((localFriend = SocialManager.Instance.GetFriendByPID(member.Id, LocalPlayerIsMember)) != null)
            {
                member.FriendInfo = localFriend;
                
                // if the stars are zero, (probably just from joining because we don't get it from the invite response, use the friends value
                if (member.Stars == 0)
                {
                    member.Stars = localFriend.Level;
                }
            }
            else
            {
                todoMap.Add(member.Id, member);
            }
        }

        if (todoMap.Count > 0)
        {
            // On success, social help requests are fetched for the missing ids and friend data is
            // attached. The caller's callback is also the failure handler, so on failure it runs
            // with those members still lacking FriendInfo.
            SocialManager.Instance.GetGameDataForFriends(todoMap.Keys.ToList(), () =>
            {
                SocialHelpManager.Instance.FetchSocialRequestsByZids(string.Join(",", todoMap.Keys.ToArray()));

                foreach (var kvp in todoMap)
                {
                    // attempt to copy the friend reference if we know it
                    Friend friend = SocialManager.Instance.GetFriendByPID(kvp.Key);
                    if (friend != null)
                    {
                        var member = kvp.Value;
                        member.FriendInfo = friend;

                        // if the stars are zero, (probably just from joining because we don't get it from the invite response, use the friends value
                        if (member.Stars == 0)
                        {
                            member.Stars = friend.Level;
                        }
                    }
                }

                if (callback != null)
                {
                    callback();
                }
            }, callback, true);
        }
        else
        {
            if (callback != null)
            {
                callback();
            }
        }
    }

    /// <summary>
    /// Fetches game data for every member whatever is already cached, attaches any friend record
    /// that now exists, then requests social help data for all ids. As in LookupPlayerDetails2, the
    /// caller's callback also handles failure.
    /// </summary>
    public void RefreshMemberSummaryBlobs(Action callback)
    {
        // make sure member data is up to date
        if (SocialManager.Instance == null)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }

        List<string> memberTodo = Members.Select(x => x.Id).ToList();
        SocialManager.Instance.GetGameDataForFriends(memberTodo, () =>
        {
            // pass the member info along to the AllianceMemberInfo so we can update their avatar without being a friend
            foreach (AllianceMemberInfo member in Members)
            {
                Friend memberFriend = SocialManager.Instance.GetFriendByPID(member.Id);
                if (memberFriend == null)
                {
                    continue;
                }

                member.FriendInfo = memberFriend;
            }

            SocialHelpManager.Instance.FetchSocialRequestsByZids(string.Join(",", memberTodo.ToArray()));

            if (callback != null)
            {
                callback();
            }
        }, callback, true);
    }

    /// <summary>
    /// Creates the guild with meta holding banner, level requirement, language and a creation time
    /// from SVTime.CurrentUnix. Invite status is CLOSED when privateGuild is set. On success it
    /// raises the create and join events and records a stat. The callback runs only after a forced
    /// AllianceManager.Refresh, on failure too; with a null callback that refresh is skipped.
    /// </summary>
    public static void Create(
        string name,
        string description,
        string bannerIcon,
        long levelRequirement,
        string language,
        bool privateGuild,
        Legacy.Wellezo.Zdk.GuildsV2.Callback<Legacy.Wellezo.Zdk.GuildsModelV2.GuildCreateResponseDataModel> callback)
    {
        Legacy.Wellezo.Zdk.GuildsV2.Guild.Create(
            new Legacy.Wellezo.Zdk.GuildsModelV2.GuildCreateParameters(name, description)
            {
                Meta =
                {
                    { kMetaBanner, bannerIcon },
                    { kMetaLevelRequirement, levelRequirement },
                    { kMetaLanguage, language },
                    { kCreatedAt, SVTime.CurrentUnix() }
                },
                InviteStatus = privateGuild ? Legacy.Wellezo.Zdk.GuildsModelV2.GuildInviteStatus.CLOSED : Legacy.Wellezo.Zdk.GuildsModelV2.GuildInviteStatus.OPEN
            }, (cba) =>
        {
            if (cba.Result == Legacy.Wellezo.Zdk.GuildsV2.Result.Success && cba.ResponseContainer != null && cba.ResponseContainer.SingleItem != null)
            {
                // we don't cache creation because it's owner status changes instantly. instead we force refresh our alliance right after
                string allianceId = cba.ResponseContainer.SingleItem.GuildId;
                AllianceManager.RaiseAllianceCreate(!privateGuild, (int)levelRequirement, language);
                AllianceManager.RaiseAllianceJoin(allianceId, true);
                StatManager.Instance.TrackCount("game_actions", "beach_club", "create_co-op", "create_co-op", cba.ResponseContainer.SingleItem.GuildId, WellezoConvert.ToStringInvariant(levelRequirement), 1);
            }

            // always pass through
            if (callback != null)
            {
                AllianceManager.forcePollRequest = true;
                AllianceManager.Refresh((Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs result) =>
                {
                    callback(cba);
                });
            }
        });
    }

    /// <summary>
    /// The request-join event fires before the server call, so it fires even if the request fails.
    /// The callback waits for AllianceManager.Refresh and gets the join result, not the refresh
    /// result.
    /// </summary>
    public void Join(AllianceResultCallback callback)
    {
        AllianceManager.RaiseAllianceRequestJoin(Id);
        Legacy.Wellezo.Zdk.GuildsV2.Pending.PostRequestOrInvite(Id, null, (cba) =>
        {
            if (callback != null)
            {
                // force refresh so we can get info about the alliance
                AllianceManager.Refresh((Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs result) =>
                {
                    callback(cba);
                });
            }
        });
    }

    /// <summary>
    /// A null or empty playerId returns with no request and no callback. This uses the same
    /// PostRequestOrInvite call as Join, which passes null instead of a player id.
    /// </summary>
    public void Invite(string playerId, AllianceResultCallback callback)
    {
        if (string.IsNullOrEmpty(playerId))
        {
            return;
        }

        Legacy.Wellezo.Zdk.GuildsV2.Pending.PostRequestOrInvite(Id, playerId, (cba) =>
        {
            if (callback != null)
            {
                if (cba.Result == Legacy.Wellezo.Zdk.GuildsV2.Result.Success)
                {
                    callback(cba);
                }
                else
                {
                    // if invite fails, likely the users guild is out of date.
                    // do a refresh to trigger alliance fail if this user no longer has an alliance
                    AllianceManager.Refresh((Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs result) =>
                    {
                        callback(cba);
                    });
                }
            }
        });
    }

    /// <summary>
    /// Deletes the local player's membersData entry, then removes the player whatever the delete
    /// returned. The last seen motd id and knights donated are reset, and the quit event raised,
    /// only if removal succeeds. The callback waits for a forced AllianceManager.Refresh.
    /// </summary>
    public void Leave(AllianceResultCallback callback)
    {
        Legacy.Wellezo.Zdk.GuildsV2.Guild.MetaGroup.Delete(Id, "membersData", WellezoConvert.ToStringInvariant(SVGameManager.PlayerID), (cba1) =>
        {
            Legacy.Wellezo.Zdk.GuildsV2.Members.RemovePlayerFromGuild(Id, null, (cba) =>
            {
                //After leaving alliance, remove last variable with last alliance conversation id 
                if (cba.Result == Legacy.Wellezo.Zdk.GuildsV2.Result.Success)
                {
                    AllianceManager.LastSeenMotdMessageId = 0;
                    AllianceManager.ResetKnightsDonated();
                    AllianceManager.RaiseAllianceQuit(Id);
                }

                if (callback != null)
                {
                    AllianceManager.forcePollRequest = true;
                    AllianceManager.Refresh((Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs result) =>
                    {
                        callback(cba);
                    });
                }
            });
        });
    }

    /// <summary>
    /// Sends the notification type name and this guild's id as event data with an empty message
    /// through AllianceManager.EventMessenger. There is no result callback, so delivery is not
    /// confirmed here.
    /// </summary>
    public void SendNotificationToMember(string playerId, AllianceNotificationType type)
    {
        var eventData = new Dictionary<string, object>();
        eventData["allianceNotifType"] = type.ToString();
        eventData["allianceNotifId"] = Id;

        AllianceManager.EventMessenger.SendMessageTo(playerId, string.Empty, eventData);
    }

    /// <summary>
    /// Uses the same PostRequestOrInvite call as Invite, with the requester's id. Success sends
    /// JoinAccepted to the player and raises the accept event. Requesters is not changed here.
    /// </summary>
    public void AcceptRequest(string playerId, AllianceResultCallback callback)
    {
        Legacy.Wellezo.Zdk.GuildsV2.Pending.PostRequestOrInvite(Id, playerId, (cba) =>
        {
            if (cba.Result == Legacy.Wellezo.Zdk.GuildsV2.Result.Success)
            {
                SendNotificationToMember(playerId, AllianceNotificationType.JoinAccepted);
                AllianceManager.RaiseAllianceAcceptMember(Id);
            }
            if (callback != null)
            {
                callback(cba);
            }
        });
    }

    /// <summary>
    /// Success sends JoinDenied to the player. No event is raised and Requesters is not changed.
    /// </summary>
    public void DenyRequest(string playerId, AllianceResultCallback callback)
    {
        Legacy.Wellezo.Zdk.GuildsV2.Pending.DeleteRequestOrInvite(Id, playerId, (cba) =>
        {
            if (cba.Result == Legacy.Wellezo.Zdk.GuildsV2.Result.Success)
            {
                SendNotificationToMember(playerId, AllianceNotificationType.JoinDenied);
            }
            if (callback != null)
            {
                callback(cba);
            }
        });
    }

    /// <summary>
    /// Builds the whole membersData group from AllianceManager.GetPlayerMemberData for each member,
    /// clearing each visited member's InvitedToLeader flag. If player is set and a member already
    /// has the flag, the loop stops and nothing is written. For example, members A (false) and B
    /// (true) clear A, stop at B, and send nothing.
    /// </summary>
    public void AskMemberToLeader(AllianceMemberInfo player, AllianceMemberInfo currentLeader, AllianceResultCallback callback)
    {
        // reset all vote counts
        var allMembers = new Dictionary<string, object>();
        var member = new Dictionary<string, object>();
        var playerInfo = new Dictionary<string, object>();
        bool resetVote = false;
        foreach (AllianceMemberInfo iMember in Members)
        {
            allMembers[iMember.Id] = AllianceManager.GetPlayerMemberData(iMember);
            playerInfo = (Dictionary<string, object>)allMembers[iMember.Id];
            if (player != null && (bool)playerInfo["InvitedToLeader"])
            {
                resetVote = true;
                break;
            }

            playerInfo["InvitedToLeader"] = false;
        }
        // When writing, player's own flag is set and the whole group is put back, with
        // currentLeader.Id attached to the result as ExtraData. player must be in Members,
        // currentLeader must not be null, and each member dictionary must hold a bool
        // InvitedToLeader, or the casts and lookups throw. With a null player, every flag is
        // cleared and written.
        if (resetVote == false)
        {
            //add own vote
            if (player != null)
            {
                playerInfo = (Dictionary<string, object>)allMembers[player.Id];
                playerInfo["InvitedToLeader"] = true;
            }
            Legacy.Wellezo.Zdk.GuildsV2.Guild.MetaGroup.Put(Id, "membersData", allMembers, (cba) =>
            {
                cba.ExtraData = currentLeader.Id;
                if (callback != null)
                {
                    callback(cba);
                }
            });
        }
       
    }

    /// <summary>
    /// Server roles use different names from the game's terms: leader here maps to OWNER and
    /// moderator to LEADER.
    /// </summary>
    public void PromoteMemberToLeader(string playerId, AllianceResultCallback callback)
    {
        PromoteMember(playerId, "OWNER", callback);
    }

    public void PromoteMemberToModerator(string playerId, AllianceResultCallback callback)
    {
        PromoteMember(playerId, "LEADER", callback);
    }

    /// <summary>
    /// Success sends Promoted to the player and raises the promote event. Local Members is not
    /// changed.
    /// </summary>
    private void PromoteMember(string playerId, string role, AllianceResultCallback callback)
    {
        Legacy.Wellezo.Zdk.GuildsV2.Members.AddRole(Id, playerId, role, (cba) =>
        {
            if (cba.Result == Legacy.Wellezo.Zdk.GuildsV2.Result.Success)
            {
                SendNotificationToMember(playerId, AllianceNotificationType.Promoted);
                AllianceManager.RaiseAlliancePromoteMember(Id);
            }
            if (callback != null)
            {
                callback(cba);
            }
        });
    }

    /// <summary>
    /// DemoteMemberToModerator and DemoteMemberToMember pass OWNER and LEADER to RemoveRole,
    /// respectively.
    /// </summary>
    public void DemoteMemberToModerator(string playerId, AllianceResultCallback callback)
    {
        DemoteMember(playerId, "OWNER", callback);
    }

    public void DemoteMemberToMember(string playerId, AllianceResultCallback callback)
    {
        DemoteMember(playerId, "LEADER", callback);
    }

    /// <summary>
    /// Success sends Demoted to the player. Unlike PromoteMember, no AllianceManager event is
    /// raised.
    /// </summary>
    private void DemoteMember(string playerId, string role, AllianceResultCallback callback)
    {
        Legacy.Wellezo.Zdk.GuildsV2.Members.RemoveRole(Id, playerId, role, (cba) =>
        {
            if (cba.Result == Legacy.Wellezo.Zdk.GuildsV2.Result.Success)
            {
                SendNotificationToMember(playerId, AllianceNotificationType.Demoted);
            }
            if (callback != null)
            {
                callback(cba);
            }
        });
    }

    /// <summary>
    /// Like Leave, deletes the player's membersData entry before removing the player, and goes on
    /// whatever the delete returned. On success, a playerKicked chat message is posted only when
    /// playerName is not null; then the player is notified and the eject event raised.
    /// </summary>
    public void KickMember(string playerId, string playerName, AllianceResultCallback callback)
    {
        Legacy.Wellezo.Zdk.GuildsV2.Guild.MetaGroup.Delete(Id, "membersData", playerId, (cba1) =>
        {
            Legacy.Wellezo.Zdk.GuildsV2.Members.RemovePlayerFromGuild(Id, playerId, (cba) =>
            {
                if (cba.Result == Legacy.Wellezo.Zdk.GuildsV2.Result.Success)
                {
                    if (playerName != null)
                    {
                        var messageObj = new AllianceChatMessage("playerKicked");
                        messageObj.KickedName = playerName;
                        AllianceManager.SendCustomMessageToChat(Id, messageObj);
                    }
                    SendNotificationToMember(playerId, AllianceNotificationType.Kicked);
                    AllianceManager.RaiseAllianceEjectMember(Id);
                }
                if (callback != null)
                {
                    callback(cba);
                }

            });
        });
    }
    /// <summary>
    /// Equality uses the guild id alone, so two instances loaded at different times are equal. Id
    /// must be set before hashing, since a null Id throws here.
    /// </summary>
    public override int GetHashCode()
    {
        return Id.GetHashCode();
    }

    public override bool Equals(object obj)
    {
        AllianceInfo other = obj as AllianceInfo;
        if (other == null)
        {
            return false;
        }
        return other.Id == Id;
    }

    /// <summary>
    /// Members for which IsActiveInThreshold returns true when given 1209600. The list is rebuilt
    /// on each read.
    /// </summary>
    public List<AllianceMemberInfo> ActiveMembers
    {
        get
        {
            List<AllianceMemberInfo> activeMembers = new List<AllianceMemberInfo>();
            foreach (AllianceMemberInfo member in Members)
            {
                if (member.IsActiveInThreshold(1209600))
                {
                    activeMembers.Add(member);
                }
            }
            return activeMembers;
        }
    }

    /// <summary>
    /// Returns -1 when no member is active. The two indexes pick the middle element twice for an
    /// odd count and the two middle elements for an even count. For example, buckets 1, 3, 4, 8
    /// give indexes 2 and 1, (4 + 3) / 2 = 3.5, which truncates to 3. ActiveMembers is rebuilt once
    /// for the count and again for sorting.
    /// </summary>
    public int MedianMemberMADBucket()
    {
        int numMembers = ActiveMembers.Count();
        if (numMembers == 0)
        {
            return -1;
        }
        IOrderedEnumerable<AllianceMemberInfo> orderedMembers = ActiveMembers.OrderBy(m => m.MADBucket);
        float median = (orderedMembers.ElementAt(numMembers / 2).MADBucket + orderedMembers.ElementAt((numMembers - 1) / 2).MADBucket);
        median = median / 2;
        int medianInt = (int)median;
        return medianInt;
    }

    /// <summary>
    /// Same median rule as MedianMemberMADBucket, applied to LoginBucket. For example, buckets 2,
    /// 2, 5, 7, 9 pick index 2 twice and return 5.
    /// </summary>
    public int MedianMemberLoginBucket()
    {
        int numMembers = ActiveMembers.Count();
        if (numMembers == 0)
        {
            return -1;
        }
        IOrderedEnumerable<AllianceMemberInfo> orderedMembers = ActiveMembers.OrderBy(m => m.LoginBucket);
        float median = (orderedMembers.ElementAt(numMembers / 2).LoginBucket + orderedMembers.ElementAt((numMembers - 1) / 2).LoginBucket);
        median = median / 2;
        int medianInt = (int)median;
        return medianInt;
    }

    /// <summary>
    /// Same median rule, on LevelBucket. ElementAt walks the ordered sequence again for each of its
    /// two lookups.
    /// </summary>
    public int MedianMemberLevelBucket()
    {
        int numMembers = ActiveMembers.Count();
        if (numMembers == 0)
        {
            return -1;
        }
        IOrderedEnumerable<AllianceMemberInfo> orderedMembers = ActiveMembers.OrderBy(m => m.LevelBucket);
        float median = (orderedMembers.ElementAt(numMembers / 2).LevelBucket + orderedMembers.ElementAt((numMembers - 1) / 2).LevelBucket);
        median = median / 2;
        int medianInt = (int)median;
        return medianInt;
    }

    /// <summary>
    /// Motd is stored as message|authorId|seconds. For example, Hello|42|90 gives message Hello and
    /// author 42. A Motd with no separator counts entirely as the message.
    /// </summary>
    public string MotdMessage
    {
        get
        {
            string motdMsg = string.Empty;
            if (string.IsNullOrEmpty(Motd))
            {
                return motdMsg;
            }
            string[] motdComponets = Motd.Split('|');
            if (motdComponets != null && motdComponets.Length > 0)
            {
                motdMsg = motdComponets[0];
            }
            return motdMsg;
        }
    }

    /// <summary>
    /// Returns null, not an empty string, when Motd is empty or has no second part.
    /// </summary>
    public string MotdAuthorId
    {
        get
        {
            string motdAuthorId = null;
            if (string.IsNullOrEmpty(Motd))
            {
                return motdAuthorId;
            }
            string[] motdComponets = Motd.Split('|');
            if (motdComponets != null && motdComponets.Length > 1)
            {
                motdAuthorId = motdComponets[1];
            }
            return motdAuthorId;
        }
    }
    /// <summary>
    /// Returns empty when Motd is empty or has fewer than three parts, and returns the raw third
    /// part when it does not parse as a long. Otherwise it turns the value into local time and
    /// formats how long ago it was, measured from SVDateTime.Now.
    /// </summary>
    public string MotdTimestamp
    {
        get
        {
            string timeString = string.Empty;
            if (string.IsNullOrEmpty(Motd))
            {
                return timeString;
            }
            string[] motdComponents = Motd.Split('|');
            if (motdComponents != null && motdComponents.Length > 2)
            {
                timeString = motdComponents[2];
                long time = 0;
                bool result = long.TryParse(timeString, out time);
                if (result)
                {
                    // NET C# time is in ticks; which are 1 ten-millionth of a second.  Need time in seconds..so multiply by this
                    time = time * 10000000;
                    // For example, a stored 90 becomes 900,000,000 ticks, a 90 second span that is
                    // added to the UTC epoch below.
                    TimeSpan wallTime = new TimeSpan(time);

                    // DateTIme expects time since 0001-01-01, so add to 1970-01-01, the epoxh
                    DateTime time1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc) + wallTime;
                    DateTime toDate = time1970.ToLocalTime();
                    DateTime fromDate = SVDateTime.Now;
                    // The gap is positive for past times, and the int cast drops fractional
                    // seconds.
                    timeString = Legacy.Wellezo.Zdk.ZLocalization.LocaleFormatter.formatRelativeTime((int)(fromDate - toDate).TotalSeconds, "%mhdy", 1);
                }
            }
            return timeString;
        }
    }
}
