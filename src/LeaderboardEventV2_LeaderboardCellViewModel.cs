/*
 * Backs one row of the event leaderboard: player name, score, display rank, trophy, reward icon
 * and tooltip for the rank's tier, and boost details. Initialize takes the player's leaderboard
 * data plus a second model. It parses the player's Extra JSON into a dictionary and reads the
 * event context from the parent tab view model, caching the current stage once. Boost getters take
 * two paths: for the local player they query active boosts grouped under the event id, and for
 * other players they read a BoostId from the parsed extra data. ShowContextMenu opens a profile
 * dialog for the row's player.
 */
using System.Collections.Generic;

public class LeaderboardEventV2_LeaderboardCellViewModel : ViewModelBase
{
    private Legacy.Wellezo.Zdk.LeaderboardsV2Model.LeaderboardPlayerData _memberInfo;
    /// <summary>
    /// Parsed from the member's Extra JSON. It stays null when Extra is empty or the parse result
    /// is not a string-keyed dictionary.
    /// </summary>
    private Dictionary<string, object> _extraData;
    /// <summary>
    /// Captured once in Initialize, so later stage changes are not reflected in this row's tier
    /// lookups.
    /// </summary>
    private LeaderboardStage _currentStage;
    private LeaderboardEventV2Manager.EventContext _context;

    public LeaderboardEventV2_LeaderboardCellViewModel()
    {
    }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);
        // Exactly two models are required, and the first must be player data; the second is not
        // read here.
        if (models.Length != 2 || ! (models[0] is Legacy.Wellezo.Zdk.LeaderboardsV2Model.LeaderboardPlayerData))
        {
            LogError("Wrong argument types");
            return;
        }
        _memberInfo = models[0] as Legacy.Wellezo.Zdk.LeaderboardsV2Model.LeaderboardPlayerData;

        if (_memberInfo != null && !string.IsNullOrEmpty(_memberInfo.Extra))
        {
            _extraData = ( Legacy.Wellezo.Zdk.ZMiniJSON.Json.Deserialize(_memberInfo.Extra) as Dictionary<string, object>);
        }
        // Expects the parent to be a LeaderboardEventV2_LeaderboardTabViewModel, from which the
        // event context is read.
        LeaderboardEventV2_LeaderboardTabViewModel tabVM = parent as LeaderboardEventV2_LeaderboardTabViewModel;
        _context = tabVM.getEventContext as LeaderboardEventV2Manager.EventContext;
        if(_context != null)
        {
            _currentStage = _context.CurrentStageData;
        }
    }

    public void Start()
    {
        SubscribeToEvents();
    }

    public override void SubscribeToEvents()
    {
    }

    public override void UnsubscribeFromEvents()
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        UnsubscribeFromEvents();
    }

    public string getMemberName
    {
        get
        {
            if (_memberInfo != null)
            {
                // The name comes from the social friend list. A player not in that list shows a
                // localized loading label, and a row without player data shows "*".
                var friend = SocialManager.Instance.GetFriendByPID(_memberInfo.PlayerId);
                if (friend != null)
                {
                    return friend.FarmName;
                }
                return Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs", "WeeklyChallenge_GEM_Leaderboard_Loading_Label");
            }
            return "*";
        }
    }

    public long getChallengePoints
    {
        get
        {
            if (_memberInfo == null)
            {
                return 0;
            }

            return _memberInfo.Score;
        }
    }

    public long getMemberRank
    {
        get
        {
            if (_memberInfo == null)
            {
                return 0;
            }

            // The stored rank is shifted by one for display; for example, a stored 0 shows as 1.
            return (_memberInfo.Rank + 1);
        }
    }

    public string getTrophyIcon
    {
        get
        {
            if(_memberInfo == null || _currentStage == null)
            {
                return string.Empty;
            }

            // The tier lookup uses the stored, unshifted rank, not getMemberRank.
            ProtoLeaderboardRewardTier tier = _currentStage.GetRewardTierByRank((int)_memberInfo.Rank);
            return tier != null ? tier.iconName : string.Empty;
        }
    }

    public string getRewardIcon
    {
        get
        {
            if (_memberInfo == null || _currentStage == null)
            {
                return string.Empty;
            }

            ProtoLeaderboardRewardTier ProtoLeaderboardRewardTier = _currentStage.GetRewardTierByRank((int)_memberInfo.Rank);
            if (ProtoLeaderboardRewardTier == null)
            {
                return string.Empty;
            }
            // The tier's loot table supplies the icon through GetLootTableIcon. A missing tier or
            // loot table gives an empty string.
            ProtoLootTable protoLootTable = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTable>(ProtoLeaderboardRewardTier.lootTableId);
            return protoLootTable != null ? protoLootTable.GetLootTableIcon() : string.Empty;
        }
    }

    public string RewardTooltip
    {
        get
        {
            if (_memberInfo == null || _currentStage == null)
            {
                return string.Empty;
            }

            var tier = _currentStage.GetRewardTierByRank((int)_memberInfo.Rank);
            if (tier == null)
            {
                return string.Empty;
            }
            ProtoLootTable protoLootTable = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTable>(tier.lootTableId);
            // The tooltip is the loot table's hint text, under the same tier and table fallbacks
            // as getRewardIcon.
            return protoLootTable != null ? ProtoExtensions.GetHintText(protoLootTable) : string.Empty;
        }
    }

    public bool isBoostActivated
    {
        get
        {
            // For the local player, any active boost in the group keyed by the event id counts.
            // For other players, the BoostId in their extra data must resolve to a ProtoBoost.
            if (isMe)
            {
                if (_context == null) { return false; }
                List<Boost> activeBoosts = BoostManager.GetActiveBoostsByGroupId(_context.ID);
                if (activeBoosts != null && activeBoosts.Count > 0)
                {
                    return true;
                }
            }
            else
            {
                if (_extraData != null && _extraData.ContainsKey("BoostId"))
                {
                    string boostId = _extraData["BoostId"] as string;
                    ProtoBoost protoBoost = BoostManager.GetProtoBoostByID(boostId);
                    if (protoBoost != null)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    public string getBoostIconName
    {
        get
        {
            if (isMe)
            {
                if (_context == null) { return string.Empty; }
                List<Boost> activeBoosts = BoostManager.GetActiveBoostsByGroupId(_context.ID);
                // Only the first active boost is used, even when several are active.
                if (activeBoosts != null && activeBoosts.Count > 0 && activeBoosts[0] != null)
                {
                    ProtoBoost protoBoost = BoostManager.GetProtoBoostByID(activeBoosts[0].id);
                    if (protoBoost != null)
                    {
                        return protoBoost.icon;
                    }
                }
            }
            else
            {
                if (_extraData != null && _extraData.ContainsKey("BoostId"))
                {
                    string boostId = _extraData["BoostId"] as string;
                    ProtoBoost protoBoost = BoostManager.GetProtoBoostByID(boostId);
                    if (protoBoost != null)
                    {
                        return protoBoost.icon;
                    }
                }
            }

            return string.Empty;
        }
    }

    public int getBoostPercent
    {
        get
        {
            if (isMe)
            {
                if (_context == null) { return 0; }
                List<Boost> activeBoosts = BoostManager.GetActiveBoostsByGroupId(_context.ID);
                if (activeBoosts != null && activeBoosts.Count > 0 && activeBoosts[0] != null)
                {
                    ProtoBoost protoBoost = BoostManager.GetProtoBoostByID(activeBoosts[0].id);
                    if (protoBoost != null && protoBoost.mods != null)
                    {
                        // Returns the amount of the first EventPoints modifier. A boost without
                        // one falls through to 0.
                        foreach (ProtoBoostModifier mod in protoBoost.mods)
                        {
                            if (mod.type == BoostModifierType.EventPoints)
                            {
                                return mod.amount;
                            }
                        }
                    }
                }
            }
            else
            {
                if (_extraData != null && _extraData.ContainsKey("BoostId"))
                {
                    string boostId = _extraData["BoostId"] as string;
                    ProtoBoost protoBoost = BoostManager.GetProtoBoostByID(boostId);
                    if (protoBoost != null && protoBoost.mods != null)
                    {
                        foreach (ProtoBoostModifier mod in protoBoost.mods)
                        {
                            if (mod.type == BoostModifierType.EventPoints)
                            {
                                return mod.amount;
                            }
                        }
                    }
                }
            }

            return 0;
        }
    }

    public bool isMe
    {
        get
        {
            if (_memberInfo != null)
            {
                // Compares the row's player id with the local player id converted to an invariant
                // string.
                return _memberInfo.PlayerId == WellezoConvert.ToStringInvariant(SVGameManager.PlayerID);
            }
            return false;
        }
    }

    public bool showTrophyAndRank
    {
        get
        {
            if (_memberInfo == null)
            {
                return false;
            }
            // A stored rank of -1 turns trophy and rank display off for this row.
            return (_memberInfo.Rank != -1);
        }
    }

    public Friend getFriendObject
    {
        get
        {
            if (_memberInfo != null && _extraData != null)
            {
                // Builds a Friend from the player id and display name, then fills the rest from
                // the extra data. Without extra data, a Friend constructed from null is returned
                // instead.
                Dictionary<string, string> friendSummaryDict = new Dictionary<string, string>()
                {
                    {"playerId", _memberInfo.PlayerId}, 
                    {"name", getMemberName},
                };
                Friend friend = new Friend(friendSummaryDict);
                friend.UpdateFromSummaryData(_extraData);
                return friend;
            }
            return new Friend(null);
        }
    }

    public void ShowContextMenu()
    {
        Friend targetFriend;
        // The local player is matched against SocialManager's own Friend entry. Other players must
        // be in the friend list, or no dialog opens.
        if (_memberInfo.PlayerId == SocialManager.Instance.PlayerAsFriend.PlayerID)
        {
            targetFriend = SocialManager.Instance.PlayerAsFriend;
        }
        else
        {
            targetFriend = SocialManager.Instance.GetFriendByPID(_memberInfo.PlayerId);
        }
        if (targetFriend == null)
        {
            return;
        }
        RichProfileDialog profileDialog = SVUIManager.Instance.OpenCustomDialog<RichProfileDialog>() as RichProfileDialog;
        if (profileDialog != null)
        {
            // The dialog is initialized with only the target friend; the other two arguments are
            // null.
            profileDialog.Initialize(null, targetFriend, null);
        }
    }
}
