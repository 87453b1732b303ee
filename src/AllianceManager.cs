using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Facebook.Unity;

using Wellezo.Zdk;

using Legacy.Wellezo.Zdk;
using Legacy.Wellezo.Zdk.GuildsV2;
using Legacy.Wellezo.Zdk.GuildsModelV2;
using Legacy.Wellezo.Zdk.ZLocalization;
using GuildsV2 = Legacy.Wellezo.Zdk.GuildsV2;


/// <summary>
/// Central static hub for co-op state. It holds the current co-op, polls the guild service from
/// Update, and pushes the local player's stats into guild currencies and member meta. It also saves
/// its own fields into the user blob through IUserBlobCallbacks2. Almost all state is static, so it
/// outlives this component and is shared by every caller.
/// </summary>
public class AllianceManager : MonoBehaviour, IUserBlobCallbacks2, IRecommendedFriendProvider
{
	#region Events and Delegates
	public delegate void AllianceRebuildHandler();
	public static event AllianceRebuildHandler AllianceRebuild;
	/// <summary>
	/// This method raises the UI Alliance Rebuild event. This event is watched for by the BeachClubDialog and
	/// forces it to check if the co-op had a new member added to it after the event is triggered. Re-build refers
	/// to the original use-case of having to rebuild the co-op building to join a co-op.
	/// </summary>
	public static void RaiseAllianceRebuild()
	{
		// Copying the event to a local is not done here. A subscriber removed on another thread
		// between the check and the call would throw, but Unity callers stay on the main thread.
		if (AllianceRebuild != null)
			AllianceRebuild();
	}

	public delegate void AllianceSearchHandler(string text);
	public static event AllianceSearchHandler AllianceSearch;
	/// <summary>
	/// This method raises the UI Alliance Search event. This event is watched for by the AllianceV2ChooseCoop dialog
	/// and forces it to get the next list of top co-ops in the community
    /// </summary>
	/// <param name="text">The string containing the query to search for in the AllianceV2ChooseCoop dialog</param>
	public static void RaiseAllianceSearch(string text)
	{
		if (AllianceSearch != null)
			AllianceSearch(text);
	}

	/// <summary>
	/// The kInvitedToLeader key for the guildMeta blob
	/// I am leaving it here, not in the guildDataModel
	/// just to keep it close to kCurrenciesCruiseShipOrders member below,
	/// and because it is only used in AllianceManager
	/// </summary>
	public const string kInvitedToLeader = "InvitedToLeader";
	/// <summary>
	/// Keys used to set footprint update data into guild currencies
	/// I am leaving it here, not in the guildDataModel
	/// just to keep it close to kCurrenciesCruiseShipOrders member below,
	/// and because it is only used in AllianceManager
	/// </summary>
	public const string kCurrenciesAchievements = "achievements";
	public const string kCurrenciesStars = "stars";
	public const string kCurrenciesWcpPrevPts = "wcp_prevpts";
	public const string kCurrenciesKnightsDonated = "knightsDonated";
	public const string kCurrenciesGiftsSent = "giftsSent";
	public const string kCurrenciesLikes = "playerLikes";
	
	/// <summary>
	/// Key used to set the cruise ship order count into the guild members data in the co-ops's meta
	/// </summary>
	public const string kCurrenciesCruiseShipOrders = "orders";
	public const string kMetaGroupMembersData = "membersData";

	public const string kMetaChallenge = "challenges";

	public const string kDeletePendingRequestsFlag = "DeletePendingRequests";
	
	public const string kAllianceNotifTypeKey = "allianceNotifType";
	public const string kAllianceNotifIdKey = "allianceNotifId";

    public const string kExperimentForFeature = "castlem_alliances_feature";

	private const string lsErrorHeader = "AllianceError_Title";
	private const string lsErrorPrefix = "AllianceError_";
	private const string lsOK = "AllianceCommon_OK";
	private const string lsToasterJoined = "AllianceManager_Toaster_Joined";
	public const string lsToasterJoinAccepted = "AllianceToaster_JoinAccepted";
	public const string lsToasterJoinDenied = "AllianceToaster_JoinDenied";
	public const string lsToasterInviteAccepted = "AllianceToaster_InviteAccepted";
	public const string lsToasterInviteDenied = "AllianceToaster_InviteDenied";
	public const string lsToasterPromoted = "AllianceToaster_Promoted";
	public const string lsToasterPromotedModerator = "AllianceToaster_Promoted_Moderator";
	public const string lsToasterDemoted = "AllianceToaster_Demoted";
	public const string lsToasterDemotedModerator = "AllianceToaster_Demoted_Moderator";
	public const string lsToasterKicked = "AllianceToaster_Kicked";

	public delegate void AllianceRequestJoinHandler(string allianceId);
	public static event AllianceRequestJoinHandler AllianceRequestJoin;
	/// <summary>
	/// This method raises the AllianceRequestJoin event. This event is watched for by the achievement and metrics
	/// modules. This event is raised when the currently available actions are taken to join a co-op, that being
	/// the process of requesting to join a co-op (using the microapp).
    /// </summary>
	/// <param name="allianceId">The unique ID of the co-op for which this event was raised.</param>
	public static void RaiseAllianceRequestJoin(string allianceId)
	{
		if (AllianceRequestJoin != null)
			AllianceRequestJoin(allianceId);
	}

	public delegate void AllianceRejectedJoinHandler(string allianceId);
	public static event AllianceRejectedJoinHandler AllianceRejectedJoin;
	/// <summary>
	/// This method raises the AllianceRejectedJoin event. This event is watched for by the metrics submodule.
	/// This event is raised when an attempted join of a co-op fails.
	/// </summary>
	/// <param name="allianceId">The unique ID of the co-op for which this event was raised.</param>
	public static void RaiseAllianceRejectedJoin(string allianceId)
	{
		if (AllianceRejectedJoin != null)
			AllianceRejectedJoin(allianceId);
	}

	public delegate void AllianceJoinHandler(string allianceId, bool isOwner);
	public static event AllianceJoinHandler AllianceJoin;
	/// <summary>
	/// This method raises the AllianceJoin event. This event is watched for by the metrics and achievements submodules.
	/// This event is raised when either a player successfully joins a co-op or when a co-op is created and the
	/// owner is automatically joined to that created co-op.
	/// </summary>
	/// <param name="allianceId">The unique ID of the co-op for which this event was raised.</param>
	/// <param name="isOwner">If the player is the owner of the newly created co-op, this flag will be set to true.</param>
	public static void RaiseAllianceJoin(string allianceId, bool isOwner = false)
	{
		if (AllianceJoin != null)
			AllianceJoin(allianceId, isOwner);
	}

	public delegate void AllianceCreateHandler(bool autoAccept, int levelRequirement, string language);
	public static event AllianceCreateHandler AllianceCreate;
	/// <summary>
	/// This method raises the AllianceCreate event. This event is watched for by the metrics submodule.
	/// This event is raised when a player creates a new co-op (not to be confused with the co-op building).
	/// </summary>
	/// <param name="autoAccept">The option chosen during the co-op creation process that determines if all requests
	/// to join will be accepted automatically or not.</param>
	/// <param name="levelRequirement">The level requirement chosen during the co-op creation process that determines
	/// which players can request to join.</param>
	/// <param name="language">The language chosen during the co-op creation process that determines which players can
	/// request to join. This value may be null if the language setting is ALL.</param>
	public static void RaiseAllianceCreate(bool autoAccept, int levelRequirement, string language)
	{
		if (AllianceCreate != null)
			AllianceCreate(autoAccept, levelRequirement, language);
	}

	public delegate void AllianceQuitHandler(string allianceId);
	public static event AllianceQuitHandler AllianceQuit;
	/// <summary>
	/// This method raises the AllianceQuit event. This event is watched for by the metrics submodule.
	/// This event is raised when a player leaves a co-op and the CurrentAlliance variable is cleared.
	/// </summary>
	/// <param name="allianceId">The unique ID of the co-op for which this event was raised.</param>
	public static void RaiseAllianceQuit(string allianceId)
	{
		// CurrentAlliance is cleared before the handlers run, so AllianceQuit and
		// CurrentAllianceChanged subscribers already see InAlliance as false.
		CurrentAlliance = null;
		if (AllianceQuit != null)
			AllianceQuit(allianceId);
		if(CurrentAllianceChanged != null)
			CurrentAllianceChanged();
	}

	/// <summary>
	/// If the policy for joining the co-op requires the accept join action AND
	/// the member who has requested to join is accepted to join this event is raised
	/// </summary>
	public delegate void AllianceAcceptMemberHandler(string allianceId);
	public static event AllianceAcceptMemberHandler AllianceAcceptMember;
	/// <summary>
	/// This method raises the AllianceAcceptMember event. This event is watched for by the achievements submodule.
	/// If the policy for joining the co-op requires the accept join action AND the member who has requested to join
	/// is accepted to join this event is raised.
	/// </summary>
	/// <param name="allianceId">The unique ID of the co-op for which this event was raised.</param>
	public static void RaiseAllianceAcceptMember(string allianceId)
	{
		if (AllianceAcceptMember != null)
			AllianceAcceptMember(allianceId);
	}

	/// <summary>
	/// If the member who is promoted is promoted to the leader of the co-op,
	/// this event is raised
	/// </summary>
	public delegate void AlliancePromoteMemberHandler(string allianceId);
	public static event AlliancePromoteMemberHandler AlliancePromoteMember;
	/// <summary>
	/// This method raises the AlliancePromoteMember event. This event is watched for by the metrics submodule.
	/// If the member who is promoted is promoted to the leader of the co-op, this event is raised.
	/// </summary>
	/// <param name="allianceId">The unique ID of the Co-op for which this event was raised.</param>
	public static void RaiseAlliancePromoteMember(string allianceId)
	{
		if (AlliancePromoteMember != null)
			AlliancePromoteMember(allianceId);
	}

	/// <summary>
	/// If the member is kicked from the co-op, this event is Raised
	/// </summary>
	public delegate void AllianceEjectMemberHandler(string allianceId);
	public static event AllianceEjectMemberHandler AllianceEjectMember;
	/// <summary>
	/// This method raises the AllianceEjectMember event. This event is watched for by the achievements submodule.
	/// If the member is kicked from the co-op, this event is Raised.
	/// </summary>
	/// <param name="allianceId">The unique ID of the co-op for which this event was raised.</param>
	public static void RaiseAllianceEjectMember(string allianceId)
	{
		if (AllianceEjectMember != null)
			AllianceEjectMember(allianceId);
	}

	/// <summary>
	/// Event used to notify the client that it is participating in the
	/// current CRW event and should show the event accordingly
	/// </summary>
	public static event Action StartEventV2;
	public static void StartEventV2Member()
	{
		if (StartEventV2 != null)
			StartEventV2();
	}
	
	/// <summary>
	/// Event used to notify that the join alliance request was accepted
	/// </summary>
	public static event Action RequestAccepted;
	/// <summary>
	/// Event used to notify that the join alliance request was denied
	/// </summary>
	public static event Action RequestRejected;
	/// <summary>
	/// Event used to notify that this player was promoted to alliance leader. The
	/// players data has been reloaded from the alliance servers to make the promotion stick
	/// </summary>
	public static event Action<CallbackArgs> PromotedToLeader;
	/// <summary>
	/// Event used to notify that this player was demoted to alliance member. The
	/// players data has been reloaded from the alliance servers to make the demotion stick
	/// </summary>
	public static event Action<CallbackArgs> DemotedToMember;
	/// <summary>
	/// Event used to notify that this player was kicked from the alliance
	/// </summary>
	public static event Action KickedFromAlliance;

	public delegate void AllianceFlowStateChangeHandler(AllianceFlowState flowState);
	public static event AllianceFlowStateChangeHandler AllianceFlowStateChange;
	/// <summary>
	/// Unlike the other Raise methods, this one has no null check. It throws if nothing has
	/// subscribed when CurrentAllianceFlowState changes value.
	/// </summary>
	public static void RaiseAllianceFlowStateChange(AllianceFlowState flowState)
	{
		AllianceFlowStateChange(flowState);
	}

	public delegate void AllianceClearHeroHandler();
	public static event AllianceClearHeroHandler AllianceClearHero;
	public static void RaiseAllianceClearHero()
	{
        if (AllianceClearHero != null)
			AllianceClearHero();
	}

    public delegate void AllianceRequestHeroHandler();
	public static event AllianceRequestHeroHandler AllianceRequestHero;
	public static void RaiseAllianceRequestHero()
	{
        if (AllianceRequestHero != null)
			AllianceRequestHero();
	}

    public delegate void AllianceLendHeroHandler(string lendToPlayerId);
	public static event AllianceLendHeroHandler AllianceLendHero;
	public static void RaiseAllianceLendHero(string lendToPlayerId)
	{
        if (AllianceLendHero != null)
			AllianceLendHero(lendToPlayerId);
	}

    // JIRA MB-18255: Agricola counter
    public delegate void AllianceSendChatHandler();
    public static event AllianceSendChatHandler AllianceSendChat;
    public static void RaiseAllianceSendChat()
    {
        if (AllianceSendChat != null)
            AllianceSendChat();
    }
	#endregion

	#region threshold properties
	/// <summary>
	/// Minimum level for player devices to show the Co-Op building
	/// </summary>
	public static int AllianceEligibilityLevel
	{
		get
        {
			// The setting is stored as an object and unboxed with a direct int cast. A setting
			// stored as another numeric type throws InvalidCastException here rather than
			// converting.
			return (int)SVProtoDatabase.GetSetting("AllianceEligibilityLevel");
        }
	}
	/// <summary>
	/// Tier 1 Player Level Threshold for local Co-Op experience
	/// </summary>
	public static int AllianceTier1Threshold
	{
		get
		{
			return (int)SVProtoDatabase.GetSetting("AllianceTier1Threshold");
		}
	}
	/// <summary>
	/// Tier 2 Player Level Threshold for local Co-Op experience
	/// </summary>
	public static int AllianceTier2Threshold
	{
		get
		{
			return (int)SVProtoDatabase.GetSetting("AllianceTier2Threshold");
		}
	}
	/// <summary>
	/// Tier 3 Player Level Threshold for local Co-Op experience
    /// </summary>
	public static int AllianceTier3Threshold
	{
		get
		{
			return (int)SVProtoDatabase.GetSetting("AllianceTier3Threshold");
		}
	}
	/// <summary>
	/// Combined criteria for LaunchStatus, MinimumLevel, and whether the client knows about Alliances.  Does not include server prerequisites, e.g.
	/// AllianceData and ServerUtils.  Not to be confused with CoopV2Manager.IsUnlocked
	/// </summary>
	public static bool IsUnlocked
	{
		get
		{
			// Returns false until the level manager exists, so callers that check early during
			// startup see the feature as locked.
			SVLevelManager lm = SVLevelManager.Instance;
			// if there is no level manager then it is too early to do anything so return "false"
			if(lm == null)
				return false;
			// level manager knows player level from its save data
			return LaunchStatus == AllianceLaunchStatus.FeatureComplete && lm.Level >= AllianceEligibilityLevel;
		}
	}
	#endregion	
	
	public static bool IsAllianceMember(string playerId)
	{
		// The check is a linear scan over the cached member list. A player who joined since the
		// last refresh is not found.
		if(InAlliance)
		{
			foreach(AllianceMemberInfo member in AllianceManager.CurrentAlliance.Members)
			{
				if(member.Id == playerId)
					return true;
			}
			return false;
		}
		else
			return false;
	}
	
	
	public static AllianceLaunchStatus LaunchStatus 
	{ 
		get 
		{ 
			// This is fixed to FeatureComplete, so IsUnlocked depends only on player level.
			return AllianceLaunchStatus.FeatureComplete; 
		} 
	}
	
	public static bool HasRebuiltEmbassy
	{
		get
		{
			// Any flow state past NotStarted counts as rebuilt. OnBuildingConstructionComplete
			// moves the state to RebuiltEmbassy.
			return CurrentAllianceFlowState != AllianceFlowState.NotStarted;
		}
	}
	public static int EmbassyRebuildCost
	{
		get
		{
			return (int)SVProtoDatabase.GetSetting("EmbassyRebuildCost");
		}
	}
	/// <summary>
	/// The soft cost needed to create a new Alliance
	/// </summary>
	public static int AllianceCreationCost
	{
		get
		{
			// When the experiment variant is positive, the creation price switches to the
			// hard-cost setting. AllianceCreationRequirements must switch currency under the same
			// condition so the displayed currency matches the amount.
			if( EosManager.Instance.GetExperimentVariantAsInt( "tt_club_creation_cost") > 0 )
			{
				return (int)SVProtoDatabase.GetSetting( "AllianceCreationHardCost" );
			}

			return (int)SVProtoDatabase.GetSetting( "AllianceCreationCost" );
		}
	}

    public static int AllianceMaxEdicts
    {
        get
        {
            return (int)SVProtoDatabase.GetSetting( "AllianceMaxEdicts" );
        }
    }

    public static int AllianceEdictCooldownSeconds
    {
        get
        {
            // This is a runtime-config value with a default of 7200 seconds (two hours). It also
            // bounds the restored edict times in RestoreFromBlobData.
            return (int)SVZRuntime.GetOrDefault("HelpingHandsCooldownSeconds", 7200);
        }
    }

	/// <summary>
	/// Indicates the costs involved in creating a new Alliance
	/// </summary>
	public static IEnumerable<KeyValuePair<string, int>> AllianceCreationRequirements
	{
		get
		{
        	string sc = GameProtoDatabase.GetSoftCostCurrencyName();
			// This must mirror the experiment check in AllianceCreationCost. Otherwise the
			// hard-cost amount would be shown against the soft currency.
			if( EosManager.Instance.GetExperimentVariantAsInt( "tt_club_creation_cost") > 0 )
			{
				sc = GameProtoDatabase.GetHardCostCurrencyName();
			}

			// Only one requirement is ever yielded: one currency and its amount.
			yield return new KeyValuePair< string, int >( sc, AllianceCreationCost);
		}
	}
	/// <summary>
	/// The fixed limit on the maximum number of players that can join a single Alliance
	/// </summary>
	public static int MaximumMembersPerAlliance
	{
		get
		{
			return (int)SVProtoDatabase.GetSetting("MaximumMembersPerAlliance");
		}
	}

	public delegate void GetAllianceListFinderCallback(bool success, List<AllianceInfo> alliances);

	#region properties and fields for gathering server side data
	/// <summary>
	/// Event used when the status of the Alliance has been changed after a Refresh is done
	/// </summary>
	public static event Action CurrentAllianceChanged;
	
	/// <summary>
	/// Null means not in a co-op. The setter is private, but it is written from poll callbacks,
	/// from the chooser flow and from RaiseAllianceQuit.
	/// </summary>
	public static AllianceInfo CurrentAlliance{get;private set;}

	public static bool InAlliance
	{
		get
		{
			return CurrentAlliance != null;
		}
	}
	
	private bool prerequisitesReady = false;
	private bool gameLoaded = false;

	/// <summary>
	/// Set by the first poll callback whatever its result. Until then the friend recommender
	/// reports itself as not ready.
	/// </summary>
	private bool hasAttemptedRefresh = false;

	/// <summary>
	/// Next wall-clock time at which Update may start a poll. Refresh pulls it to now, unless the
	/// optimized-poll mode is on, in which case forcePollRequest is used instead.
	/// </summary>
	private static DateTime nextPoll;
	private const int MAX_NEXT_POLL_SECONDS = 1200;
	private static CallbackArgs lastRefreshResult;
	#endregion
	
	
	#region properties for interacting with local data
	private Dictionary<string, GraphRecommendedFriend> _cachedRecommendations = new Dictionary<string, GraphRecommendedFriend>();
	private static bool _allianceInitialized = false;
	public static bool IsAllianceInitialized { get { return _allianceInitialized; } }
	/// <summary>
	/// The messenger key is derived from the player id. GetEventMessengerKey returns null while the
	/// id is zero, so no conversation is bound before login.
	/// </summary>
	public static SVPrivateMessenger EventMessenger = new SVPrivateMessenger("AllianceEvents_{0}", SVPrivateMessenger.FetchHistoryMode.UnreadMessagesOnly, GetEventMessengerKey);
	/// <summary>
	/// Holds unix timestamps appended in time order. The rolling-window trim in
	/// UpdatePlayerKnightsDonated relies on the oldest entry being first.
	/// </summary>
	private static List<long> knightsDonatedHistory = new List<long>(0);
	private static long _lastRecommendedGuildsTime = 0;
	/// <summary>
	/// Unix time at which the player last declined leadership. Together with
	/// ASK_LEADERSHIP_COOLDOWN it blocks asking again for that long. This value is saved in the
	/// blob under "ldlt".
	/// </summary>
	private static long _lastDeniedLeadershipTsCheck = 0;
	public static bool everBeenInGuild = false;
	/// <summary>
	/// A non-null value means a join notification is still owed for this co-op id. Update retries
	/// SendJoinNotifs every non-poll frame until it is sent.
	/// </summary>
	private static string _joinAlliancePushNotifId = null;
	private DateTime lastSessionStartStatDateTime;
	private static List<string> lastRecommendedGuilds = new List<string>();
	private static List<long> giftsSentHistory = new List<long>(0);

	public const string BEACH_CLUB_GO_NAME = "Welcome_Sign_01";
	public static long[] EdictAvailableTimes;
	public static CoopEventV2Manager.EventContext _eventContext = null;

    /// <summary>
    /// Zero means no interval has been chosen yet. The first poll then uses the configured base
    /// interval instead of doubling.
    /// </summary>
    private static int nextPollSeconds = 0;
    /// <summary>
    /// 2,628,000 seconds is about 30.4 days, the minimum gap after a declined leadership offer
    /// before the player is asked again.
    /// </summary>
    const int ASK_LEADERSHIP_COOLDOWN = 2628000;

    // Farm Alliances A/B Test Keys
	public static bool forcePollRequest = false;
    private static bool isOptimizePollSeconds = false;

	public static GuildDataModel GuildOfTheMoment;
	private static List<GuildDataModel> FeaturedGuilds;
	private const string FEATURED_CHECK_NONE = "none";
	private const string FEATURED_CHECK_KEEP = "keep";
	/// <summary>
	/// Featured selection asks for this many top co-ops, then trims the list to the caller's limit
	/// after shuffling.
	/// </summary>
	private const int TOP_FEATURED_SIZE = 200;
	/// <summary>14 days, the default window a member counts as active in.</summary>
	public const int kSecondsPerTwoWeeks = 14 * 24 * 3600;

	public static List<string> PendingRequestGuildIds { get; private set; }
	public static long KnightsDonated { get; private set; }
	public static long GiftsSent { get; private set; }
	public static int CruiseOrdersCompleted { get; private set; }
	public static long LastSeenMotdMessageId { get; set; }

    public static GameObject GetBeachClubGO()
	{
        return GameObject.Find( BEACH_CLUB_GO_NAME );
	}

    public static string TimesSeenRecommendedCoopMOTD = "TimesSeenRecommendedCoopMOTD";
    public static string TimesSeenRecommendedCoopGemMOTD = "TimesSeenRecommendedCoopGemMOTD";

	private static string GetEventMessengerKey()
	{
		if (SVGameManager.PlayerID == 0)
			return null;
		return WellezoConvert.ToStringInvariant(SVGameManager.PlayerID);
	}

	public bool IsReadyToRecommendFriends()
	{
		return hasAttemptedRefresh;
	}

	public IEnumerable<GraphRecommendedFriend> GetRecommendedFriends()
	{
		// Yields nothing when out of a co-op. Recommendations are cached per member id, so the
		// same object is returned on later enumerations.
		if(CurrentAlliance != null && CurrentAlliance.Members != null && CurrentAlliance.Members.Count > 0)
		{
			foreach(AllianceMemberInfo member in CurrentAlliance.Members)
			{
				if(member == null)
					continue;
					
				// Don't die when we are checking if the player is a friend
				if(GraphManager.Instance.IsAlreadyFriend(member.Id))
					continue; 
					
				GraphRecommendedFriend recFriend;
				if(!_cachedRecommendations.TryGetValue(member.Id, out recFriend))
				{
					// Members who are already friends are skipped before the cache lookup, so they
					// are never added to the cache.
					recFriend = new GraphRecommendedFriend(member.Id, GraphManager.FriendReason.ALLIANCE);
					recFriend.SetFriendData(true);
					_cachedRecommendations.Add(member.Id, recFriend);
				}
				yield return recFriend;
			}
		}
	}
    #endregion
    readonly public static string HideAlliancesMOTDKey = "MotdAlliancesNeverShowAgain";

	#region proto expression functions
	public static object inAlliance(ProtoExpressionEvalContext evalContext, object[] args)
	{
		// Proto-expression hooks. The argument count is validated against the name list before any
		// argument is read.
		ProtoExpression.CheckArgCount("inAlliance", args, new string[0]);
		return InAlliance;
	}

	public static object everBeenInAlliance(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("everBeenInAlliance", args, new string[0]);
		return everBeenInGuild;
	}

	public static object activeInCoOp(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("activeInCoOp", args, new string[] { "numberOfSeconds" });
		// A direct unbox: the expression argument must already be a boxed int.
		int numberOfSeconds = (int)args[0];
		if (!InAlliance)
			return false;
		return CurrentAlliance.LocalPlayer.IsActiveInThreshold(numberOfSeconds);
	}

	public static object numberOfCoOpMembers(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("numberOfCoOpMembers", args, new string[0]);
		if (!InAlliance)
			return -1;
		return CurrentAlliance.Members.Count;
	}

	public static object numberOfActiveCoOpMembers(ProtoExpressionEvalContext evalContext, object[] args)
	{
		// This validates under the name "activeInCoOp", so an argument-count error message names
		// that function instead of this one.
		ProtoExpression.CheckArgCount("activeInCoOp", args, new string[] { "numberOfSeconds" });
		int numberOfSeconds = (int)args[0];
		if (!InAlliance)
			return -1;
		int activeCount = 0;
		foreach (AllianceMemberInfo member in CurrentAlliance.Members)
		{
			if (member.IsActiveInThreshold(numberOfSeconds))
				activeCount++;
		}
		return activeCount;
	}
	#endregion
	
	
	#region unity overrides for AllianceManager
	public void Awake()
	{
		
		// The startup initializer runs only after the SDK and auth initializers. Polling stays
		// gated on prerequisitesReady until then.
		SVStartupManager.AddInitializer(StartupInitializer, new Type[] { 
			typeof(SVZDKInitializer), typeof(SVWellezoAuthInitializer)
		});
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		SVLevelManager.LevelUp += LevelUpHandler;
		SVEngineNotifications.GameDidLoad += OnGameDidLoad;

		SVAchievementManager.OnAchievementsSynched += OnAchievementsSynched;
		SVEngineNotifications.AchievementCompleted += OnAchievementCompleted;
		SVGameNotifications.BuildingConstructionComplete += OnBuildingConstructionComplete;
		// Delays the first poll by five seconds after Awake.
		nextPoll = SVDateTime.Now.AddSeconds(5);

        // In optimized mode, Refresh sets forcePollRequest instead of resetting nextPoll, and the
        // poll interval backs off by doubling.
        isOptimizePollSeconds = (bool)SVZRuntime.GetOrDefault("Optimize_background_guild_calls", false);
    }

    /// <summary>
    /// EdictAvailableTimes is sized from AllianceMaxEdicts. RestoreFromBlobData may already have
    /// created it, in which case its length is kept.
    /// </summary>
    public void Start() // needed to be Start not Awake because of load order issue with CPE data
    {
        if (AllianceManager.EdictAvailableTimes == null)
            AllianceManager.EdictAvailableTimes = new long[AllianceManager.AllianceMaxEdicts];

		if (GraphManager.Instance != null)
			GraphManager.Instance.Recommended.RegisterRecommendedFriendProvider(this, GraphManager.RecommendationProviderRank.ESSENTIAL);
    }

	void OnDestroy()
	{
		SVLevelManager.LevelUp -= LevelUpHandler;
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
		
		SVAchievementManager.OnAchievementsSynched -= OnAchievementsSynched;
		SVEngineNotifications.AchievementCompleted -= OnAchievementCompleted;
		SVGameNotifications.BuildingConstructionComplete -= OnBuildingConstructionComplete;

        // Static state is cleared so a recreated manager starts uninitialized and fires
        // AllianceInitialized again.
        CurrentAlliance = null;
		_allianceInitialized = false;
		
		if (GraphManager.Instance != null)
			GraphManager.Instance.Recommended.UnregisterRecommendedFriendProvider(this);

    }
	
	IEnumerator StartupInitializer()
	{
		// In visit mode prerequisitesReady is never set, so Update never polls while visiting
		// another farm.
		if(!SVGameManager.VisitMode)
			prerequisitesReady = true;
		yield break;
	}
	
	void OnGameDidLoad()
	{
		// Pending join requests are cleared once per account. DeletePendingRequests sets the flag
		// only after the server list was fetched successfully.
		if(InventoryHelper.GetFlag(kDeletePendingRequestsFlag) < 1)
			DeletePendingRequests();

        if (CurrentAlliance != null)
        {
            CurrentAlliance.RefreshMemberSummaryBlobs(null);
        }
        
		// Polling in Update stays disabled until this point.
		gameLoaded = true;
	}
	
    public static void Refresh(AllianceResultCallback callback)
    {
        // Both modes make the next Update poll at once. Callbacks queued here are released on the
        // first non-poll frame after that poll finishes. Until then they get the previous
        // lastRefreshResult if one was run earlier.
        if (isOptimizePollSeconds)
        {
            forcePollRequest = true;
        }
        else
        {
            nextPoll = SVDateTime.Now;
        }
        if(callback != null)
            waitForReadyCallbacks += callback;
    }
	static AllianceResultCallback waitForReadyCallbacks;

    bool busy = false;
    void Update()
	{
		// While offline, lastRefreshResult is overwritten each frame with an OFFLINE result.
		// Queued Refresh callbacks are not released during that time.
		if(!prerequisitesReady || !gameLoaded)
			return;

		// the next poll has already been setup by the busy call
		if(busy)
			return;

		bool canCallServer =
			NetStatus.IsOnline() 
				&& DapiClientV2.Singleton != null
				&& DapiClientV2.Singleton.CurrentSessionObject != null;
		
		if(!canCallServer)
		{
			// this will remain in effect until we can contact the server to get a better answer
			lastRefreshResult = new AllianceProgrammaticResultArgs(GuildsV2.Result.NetworkFail,ResultCode.OFFLINE);
			return;
		}
		
		if(SVDateTime.Now >= nextPoll || forcePollRequest)
		{
            // Backoff in optimized mode. A regular poll doubles the interval while it is under 600
            // seconds: 30, 60, 120, 240, 480, then 960, where it stays. A forced poll keeps the
            // current interval. In standard mode the interval is reset to the config value
            // (default 30) on every poll.
            if (nextPollSeconds > 0 && isOptimizePollSeconds)
            {
                if (!forcePollRequest && nextPollSeconds < 600)
                {
                    nextPollSeconds = nextPollSeconds * 2;
                }
            }
            else
            {
                nextPollSeconds = (int)SVZRuntime.GetOrDefault("RefreshCurrentAlliancePollSeconds", 30);
            }
            // The next poll time is set before the request is sent, so a slow response does not
            // cause a second immediate poll.
            nextPoll = SVDateTime.Now.AddSeconds(nextPollSeconds);
            if (forcePollRequest)
            {
                forcePollRequest = false;
            }
			RefreshCurrentAlliance();
		}
		else
		{
			// Join notifications, private message events and refresh callbacks are processed only
			// on frames where no poll starts.
			if (_joinAlliancePushNotifId != null)
				SendJoinNotifs(_joinAlliancePushNotifId);
			HandlePrivateMessageEvents();
			
			RaiseRefreshCallbacks();
		}
	}

    void RefreshCurrentAlliance()
    {
        // Every return path in the callbacks below must clear busy, or polling stops for good.
        busy = true; // done once per refresh even if not actually calling server
        Player.Get(null, delegate(CallbackArgs<PlayerDataModel> cba)
        {
            lastRefreshResult = cba;
            hasAttemptedRefresh = true;

            // Unity overloads == so a destroyed component compares equal to null. The callback can
            // outlive this object.
            if (this == null)
            {
                busy = false;
                return;
            }
            
            if (cba.Result != GuildsV2.Result.Success)
            {
                SVDebugLog.SplunkLogSampled("Alliance Manager: GuildsV2.Player.Get Not Successful for player " + SVGameManager.PlayerID, string.Empty, string.Empty);
                int retrySeconds = (int)SVZRuntime.GetOrDefault("RefreshCurrentAllianceRetrySeconds", 5);
                // On failure the retry delay (default 5 seconds) replaces the poll interval chosen
                // in Update.
                nextPoll = SVDateTime.Now.AddSeconds(retrySeconds);
                busy = false;
                return; // server is still not giving us a useful answer
            }

            if (DapiClientV2.Singleton.CurrentSessionObject == null)
            {
                SVDebugLog.SplunkLogSampled("Alliance Manager: DapiClientV2.Singleton.CurrentSessionObject is null for player " + SVGameManager.PlayerID, string.Empty, string.Empty);
                busy = false;
                return; // server is still not giving us a useful answer
            }

            // find which guild has an explicit relation with our player
            bool isLeader = false;
            bool isModerator = false;
            string oldAllianceId = CurrentAlliance != null ? CurrentAlliance.Id : null;
            string guildId = null; // assume no alliance
            // The first membership with any recognised role wins. The role flags are overwritten
            // on every iteration, so they keep the values of the membership that was chosen. When
            // no membership matches, they keep the values of the last one examined.
            foreach (GuildMembershipDataModel gm in cba.ResponseContainer.SingleItem.Guilds)
            {
                bool isCreator = gm.Roles.Contains("CREATOR");
                isModerator = gm.Roles.Contains("LEADER");
                // The leader flag requires both the LEADER and OWNER roles. A plain LEADER is
                // treated as a moderator only.
                isLeader = (isModerator && gm.Roles.Contains("OWNER"));
                bool isMember = gm.Roles.Contains("MEMBER");
                if (isCreator || isMember || isLeader || isModerator)
                {
                    guildId = gm.GuildId;
                    break;
                }
            }

            // A full guild fetch happens only when the co-op id changed, including joining from
            // none and leaving to none. Otherwise only the role flags are updated.
            if (oldAllianceId != guildId)
            {
                // If we are not logged in as this player switch our session to this player 
                Player.Start(null, delegate(CallbackArgs<SessionStartDataModel> cba2)
                {
                    // bail now if I have been deleted while waiting for the callback
                    if (this == null)
                    {
                        busy = false;
                        return;
                    }
                    
                    lastRefreshResult = cba2;
                    // try again later
                    if (cba2.Result == GuildsV2.Result.NetworkFail)
                    {
                        SVDebugLog.SplunkLogSampled("Alliance Manager: GuildsV2.Player.Start NetworkFail for player " + SVGameManager.PlayerID, string.Empty, string.Empty);
                        int retrySeconds = (int)SVZRuntime.GetOrDefault("RefreshCurrentAllianceRetrySeconds", 5);
                        nextPoll = SVDateTime.Now.AddSeconds(retrySeconds);
                        busy = false;
                        return;
                    }
                    else if (DapiClientV2.Singleton.CurrentSessionObject == null)
                    {
                        SVDebugLog.SplunkLogSampled("Alliance Manager: DapiClientV2.Singleton.CurrentSessionObject is null for player " + SVGameManager.PlayerID, string.Empty, string.Empty);
                        busy = false;
                        return;
                    }

                    if (cba2.Result == GuildsV2.Result.Success)
                    {
                        // A new AllianceInfo replaces the old one. References held by UI to the
                        // previous object no longer update.
                        CurrentAlliance = new AllianceInfo(cba2.ResponseContainer.SingleItem.FullGuild);
                        if (!everBeenInGuild)
                        {
                            everBeenInGuild = true;
                        }
                        CurrentAlliance.LocalPlayerIsLeader = isLeader;
                        CurrentAlliance.LocalPlayerIsModerator = isModerator;

                        // get join date for display purpose
                        foreach (AllianceMemberInfo m in CurrentAlliance.Members)
                        {
                            if (m != null && m.Id == WellezoConvert.ToStringInvariant(SVGameManager.PlayerID))
                            {
                                // The join date is taken from the member entry whose id matches
                                // the local player id string. It stays unset if the player is not
                                // found in the list.
                                CurrentAlliance.LocalPlayerJoinDate = Convert.ToInt64(m.JoinDateSeconds);
                                break;
                            }
                        }

                        // we need the player join pending requests to determine what date to show for perk cooldowns
                        CurrentAlliance.RefreshRequesters(null, false);

                        // at this point, CurrentAlliance is guaranteed to not be null
                        UpdatePlayerAchievements(null);
                        UpdatePlayerStars(null);
                        UpdatePlayerWcpPrevPts(null);
                        UpdatePlayerKnightsDonated(null);
                        UpdatePlayerGiftsSent(null);
                        CheckForLeaderlessGuild(delegate(CallbackArgs result) { });
                        SVGameManager.RequestSaveUserBlob();

                        if (CurrentAllianceChanged != null)
                            CurrentAllianceChanged();
                    }
                    else
                    {
                        // Any non-success other than NetworkFail is taken to mean not in a co-op.
                        CurrentAlliance = null;
                        if (CurrentAllianceChanged != null)
                            CurrentAllianceChanged();
                    }
                    InitializeAlliance();
                    busy = false;
                });
            }
            else
            {
                if (CurrentAlliance != null)
                {
                    CurrentAlliance.LocalPlayerIsLeader = isLeader;
                    CurrentAlliance.LocalPlayerIsModerator = isModerator;
                }
                InitializeAlliance();
                busy = false;
            }
            
            // This runs synchronously after Player.Start is issued, so on a co-op change it can
            // see the old CurrentAlliance. It runs once per manager lifetime, because the
            // CheckForLeaderlessGuild call made after a successful fetch also sets the flag.
            if (!hasCheckedLeaderless)
                CheckForLeaderlessGuild(delegate (CallbackArgs result) { });
        }
        );
	}
	
	bool hasCheckedLeaderless = false;

	void InitializeAlliance() // always called after refresh callback from server
	{
		// Runs once per manager lifetime. OnDestroy resets the static flag.
		if(_allianceInitialized)
			return;
		
		_allianceInitialized = true;
		
		if(AllianceInitialized != null)
			AllianceInitialized();

		string allianceId = CurrentAlliance != null ? CurrentAlliance.Id : "no co-op";
		// A session-start stat is sent once per distinct session start time that StatManager
		// reports, not once per call.
		if( !StatManager.Instance.SkipSessionStartStats && lastSessionStartStatDateTime != StatManager.Instance.LastSessionStartStatDateTime )
		{
			lastSessionStartStatDateTime = StatManager.Instance.LastSessionStartStatDateTime;
			StatManager.Instance.TrackCount("game_stats", "co-op", "session_start", allianceId, SVGameManager.PlayerID.ToString(), WellezoConvert.ToStringInvariant(StatManager.Instance.SessionCountToday));
		}
	}

	public static event System.Action AllianceInitialized;
	
	/// <summary>
	/// Only moderators who are not leader run this check. The leader never asks anyone, so leader
	/// and moderators do not keep triggering each other.
	/// </summary>
	void CheckForLeaderlessGuild(AllianceResultCallback callback)
	{
		hasCheckedLeaderless = true;
		// if already the leader, skip this check, to prevent cyclic dependency between leader and moderators
		if(CurrentAlliance == null || CurrentAlliance.LocalPlayerIsLeader || !CurrentAlliance.LocalPlayerIsModerator)
			return;
		
		CurrentAlliance.RefreshMembers(delegate(CallbackArgs result){
			// The list must be read inside the callback, after RefreshMembers, so the roles and
			// activity are current.
			int memberCount = CurrentAlliance.Members.Count;

			List<AllianceMemberInfo> orderedMembers = new List<AllianceMemberInfo>(memberCount);
			orderedMembers.AddRange(CurrentAlliance.Members);

            // A leader counts as lapsed after 1,209,600 seconds (14 days) without activity.
            const int activeTimeThreshold = 1209600;  // 14 days == 2 weeks

			// Ordering: regular members first, then moderators, then leaders. Within each rank,
			// later joiners come first. The last element is therefore the earliest-joined leader
			// if there is one, otherwise the earliest moderator, otherwise the earliest member.
			orderedMembers.Sort(delegate (AllianceMemberInfo x, AllianceMemberInfo y)
				{
                    if (x.IsLeader)
                    {
                        if (y.IsLeader)
                            return y.JoinDateSeconds.CompareTo(x.JoinDateSeconds);
                        else
                            return 1;
                    }
                    else if (x.IsModerator)
                    {
                        if (y.IsLeader)
                            return -1;
                        else if (y.IsModerator)
                            return y.JoinDateSeconds.CompareTo(x.JoinDateSeconds);
                        else
                        {
                            return 1;
                        }
                    }
                    else
                    {
                        if (y.IsLeader || y.IsModerator)
                            return -1;
                        else
                            return y.JoinDateSeconds.CompareTo(x.JoinDateSeconds);
                    }
                }); // descending
			
			// Assumes at least one member. An empty list would index out of range.
			AllianceMemberInfo lapsedLeader = orderedMembers[orderedMembers.Count - 1];
			
			// With no leader at all, the earliest-joined senior member is asked to lead directly.
			if (!lapsedLeader.IsLeader) 
            {
                CurrentAlliance.AskMemberToLeader(lapsedLeader, null, (cbaAskIfQuitting) =>
                {
                    if (cbaAskIfQuitting.Result == GuildsV2.Result.Success
                        && lapsedLeader.Id == CurrentAlliance.LocalPlayer.Id)
                    {
                        DisplayAskLeaderConfirmDialog(cbaAskIfQuitting.ExtraData);
                    }
                });
            }
            else if (((!lapsedLeader.IsActiveInThreshold(activeTimeThreshold) && orderedMembers.Count >= 2) && SVTime.CurrentUnix() >= _lastDeniedLeadershipTsCheck + ASK_LEADERSHIP_COOLDOWN)
                || CurrentAlliance.LocalPlayer.InvitedToLeader)
            {
                bool anyOtherInvitedToLeader = false;
                foreach (AllianceMemberInfo each in orderedMembers)
                {
                    if (each.Id == CurrentAlliance.LocalPlayer.Id)
                    {
                        // The local invitation flag is resynced from the freshly fetched member
                        // entry.
                        CurrentAlliance.LocalPlayer.InvitedToLeader = each.InvitedToLeader;
                    }
                    if (each.InvitedToLeader && each.Id != CurrentAlliance.LocalPlayer.Id)
                    {
                        anyOtherInvitedToLeader = true;
                    }
                }

                // Asking again is skipped while another member already has an open invitation, so
                // two members are never invited at once.
                if (!anyOtherInvitedToLeader)
                {
                    if (CurrentAlliance.LocalPlayer.InvitedToLeader)
                    {
                        DisplayAskLeaderConfirmDialog(lapsedLeader.Id);
                    }
                    else
                    {
                        // The member just before the lapsed leader in the ordering is the
                        // earliest-joined senior member who is not that leader.
                        AllianceMemberInfo nextMember = orderedMembers[orderedMembers.Count - 2];
                        CurrentAlliance.AskMemberToLeader(nextMember, lapsedLeader, (cbaAskIfQuitting) =>
                        {
                            if (cbaAskIfQuitting.Result == GuildsV2.Result.Success
                                && nextMember.Id == CurrentAlliance.LocalPlayer.Id)
                            {
                                DisplayAskLeaderConfirmDialog(cbaAskIfQuitting.ExtraData);
                            }
                        });
                    }
                }
            }

			// Member meta is written even when no hand-over happened. callback is invoked without
			// a null check, so callers pass an empty delegate.
			UpdateMyGuildMetaData(null);
			callback(result);
		});
	}
	
	public static IEnumerator DelayedGotoChat()
	{
		bool connectedToChat = false;
		// Waits up to 5 seconds, checking every 0.25 seconds (20 checks), until both the chat and
		// the notification conversations match the current co-op.
		float timeToWait = 5.0f;
		
		while(!connectedToChat && timeToWait > 0f)
		{
			timeToWait -= 0.25f;

			connectedToChat = true;
			SVConversationInfo conv = AllianceChatManager.ChatConversation;
			connectedToChat &= conv != null && CurrentAlliance != null && conv.Id == CurrentAlliance.ChatConversationId && AllianceChatManager.GetConversationType(conv) != AllianceChatConversationType.Invalid;

			conv = AllianceChatManager.NotifConversation;
			connectedToChat &= conv != null && CurrentAlliance != null && conv.Id == CurrentAlliance.NotifConversationId && AllianceChatManager.GetConversationType(conv) != AllianceChatConversationType.Invalid;

			yield return new WaitForSeconds(0.25f);
		}
		
		if (CurrentAlliance != null)
        {
            // The toaster shows even when chat did not connect. Only the jump to chat depends on
            // the connection.
            ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", lsToasterJoined, "allianceName", CurrentAlliance.Name), 3.0f);
        }

        yield return new WaitForEndOfFrame();

		if (connectedToChat)
        {
            GotoClubChat();
        }
    }
	
	public static void GotoClubChat()
	{
		// Players marked as cheaters never get the club chat opened.
		if (PlayerPurchaseTracker.IsMarkedAsCheater())
			return;

        SVUIManager.Instance.CloseAllDialogs();

		CommunityDialog cd = SVUIManager.Instance.OpenCustomDialog<CommunityDialog>() as CommunityDialog;
		
        if( cd != null )
        {
		    // The tab is selected when the dialog reports it has started. CoopChatTabSelect
		    // unsubscribes itself, so this fires once per open.
		    CommunityDialog.OnCommunityDialogStarted += CoopChatTabSelect;
        }
	}

	private static void CoopChatTabSelect()
	{
		if( CommunityDialog.Instance != null && CommunityDialog.Instance.FarmClubTab != null )
		{
			CommunityDialog.Instance.FarmClubTab.Select();
		}
			
		CommunityDialog.OnCommunityDialogStarted -= CoopChatTabSelect;
	}

    private const string lsJoinHeader = "AllianceJoin_Header";
    private const string lsJoiningBody = "AllianceJoin_JoiningBody";
    private const string lsReqSent = "AllianceJoin_RequestSent";
    private const string lsJoined = "AllianceJoin_Success";

    //Called from JoinFriend, AllianceInfoPanel, and AllianceV2BannerIcon to actually join a coop
    public static void JoinAlliance(AllianceInfo allianceInfo, Callback<GuildMembersDataModel> callback)
    {
        SVGenericMultifunctionDialog dialog = SVGenericMultifunctionDialog.OpenLocalized( lsJoinHeader, lsJoiningBody );
        dialog.DismissOnAnyButton = true;
        dialog.SwitchToWaiting();
        string allianceName = allianceInfo.Name;
        string guildId = allianceInfo.Id;
        // The join request goes out through Pending. The result code tells whether this was a
        // request to a closed co-op or an immediate join.
        Pending.PostRequestOrInvite(
            guildId,
            null,
            delegate(CallbackArgs<GuildMembersDataModel> result) {
                // On a network failure the waiting dialog is closed and the callback gets the
                // failed result.
                if (result.Result == GuildsV2.Result.NetworkFail) {
                    SVDebugLog.SplunkLog("GuildsV2.Result.NetworkFail - " + result.ResponseMessage, string.Empty, string.Empty, false);
                    if (dialog != null)
                        dialog.Close();
                    if (callback != null)
                        callback(result);
                    return;
                }

                Dictionary<string, object> replacements = new Dictionary<string, object>();
                replacements["allianceName"] = allianceName;

                switch (result.ResponseCodeAsEnum)
                {
                    // A closed co-op only gets a request. The callback waits until the player
                    // presses OK on the "request sent" dialog.
                    case ResultCode.REQUEST_JOIN_CLOSED_GUILD_SUCCEEDED:
                        if (dialog != null)
                        {
                            dialog.SetLocKeys(lsJoinHeader, lsReqSent, lsOK);
                            dialog.SetLocReplacements(replacements);
                            dialog.DismissOnFocusOutside = true;
                            dialog.SetButtonCallbacks(delegate()
                            {
                                if (callback != null)
                                    callback(result);
                            });
                            dialog.SwitchToReady();
                        }
                        else if (callback != null)
                            callback(result);
                        break;
                    
                    case ResultCode.REQUEST_JOIN_OPEN_GUILD_SUCCEEDED:
                    case ResultCode.REQUEST_JOIN_INVITE_ACCEPTED:
                    case ResultCode.SUCCESS:
                        // Joining here does not poll. CurrentAlliance still holds the old value
                        // until the next refresh, so SendJoinNotifs usually defers the
                        // notification.
                        SendCustomMessageToChat(guildId, new AllianceChatMessage("playerJoined"), null);
                        SendJoinNotifs(guildId);
                        DeletePendingRequests();
                        RaiseAllianceJoin(guildId, false);
                        if(CurrentAllianceChanged != null)
                            CurrentAllianceChanged();
                        if (callback != null)
                            callback(result);
                        break;

                    case ResultCode.PLAYER_ALREADY_IN_GUILD:
                    case ResultCode.PLAYER_IN_ANOTHER_GUILD:
                    case ResultCode.GUILD_IS_FULL:
                        if (dialog != null)
                        {
                            dialog.Close();
                        }
                        // These codes show an error but do not raise AllianceRejectedJoin. Only
                        // the default branch counts as a rejected join.
                        ShowErrorResultDialog( result.ResponseCodeAsEnum, null );
                        if (callback != null)
                            callback(result);
                        break;

                    default:
                        if (dialog != null)
                        {
                            dialog.Close();
                        }
                        RaiseAllianceRejectedJoin(guildId);
                        ShowErrorResultDialog( result.ResponseCodeAsEnum, null );
                        if (callback != null)
                            callback(result);
                        break;
                }
            });
    }

    public static void SendJoinNotifs(string newAllianceId)
    {
        // Sending waits until the next poll has loaded this co-op with its members. Until then the
        // id is kept for a retry from Update.
        if (CurrentAlliance != null && CurrentAlliance.Id == newAllianceId &&
            CurrentAlliance.Members != null && CurrentAlliance.Members.Count > 0)
        {
            PushNotificationManager pushNotificationManager = PushNotificationManager.Instance;
            SocialManager socialManager = SocialManager.Instance;

            if (pushNotificationManager != null && socialManager != null)
            {
                // Without a farm name the message could not name the player, so the send is
                // postponed.
                if (string.IsNullOrEmpty(socialManager.FarmName))
                {
                    _joinAlliancePushNotifId = newAllianceId;
                }
                else
                {
                    _joinAlliancePushNotifId = null;

                    // compose our pretty message
                    Dictionary<string, object> loc = new Dictionary<string, object>();
                    loc["friendName"] = (socialManager.FarmName);
                    loc["farmClubName"] = (CurrentAlliance.Name);

                    CurrentAlliance.SendPushNotifToAllianceMembers(1403900827, "App", "joined_club_notif", loc, "co-op", "joined");
                }
            }
        }
        else
        {
            _joinAlliancePushNotifId = newAllianceId;
        }
    }
	
    static void RaiseRefreshCallbacks()
    {
        if (lastRefreshResult == null)
            lastRefreshResult = new AllianceProgrammaticResultArgs(GuildsV2.Result.NetworkFail, ResultCode.OFFLINE);
        // The delegate is detached before it is invoked, so callbacks that call Refresh again are
        // queued for the next round instead of running twice.
        AllianceResultCallback localFinder = waitForReadyCallbacks; // copy shallow to go static null before calling
        waitForReadyCallbacks = null;
        if(localFinder != null)
            localFinder(lastRefreshResult);
    }

    #endregion
    #region Bugfix: 92523 - C# Exception: After pressing place button in Outpost craftmenu
    private static void HandlePrivateMessageEvents()
    {
        EventMessenger.Update();
        if (EventMessenger.Cursor != null)
        {
            SVConversationMessage lastMessage = null;
            // Only unread messages are fetched. Marking the last one as read after the loop keeps
            // messages from being handled again.
            foreach (SVConversationMessage message in EventMessenger.Cursor.NextMessages)
            {
                lastMessage = message;
                string type = WellezoUtil.GetOrDefault(message.Meta, kAllianceNotifTypeKey, (string)null);
                string id = WellezoUtil.GetOrDefault(message.Meta, kAllianceNotifIdKey, (string)null);
                // A type string that is not a defined enum name is skipped silently, so unknown
                // notification types from the server do not throw.
                if (type != null && id != null &&
                    Enum.IsDefined(typeof(AllianceNotificationType), type))
                {
                    switch ((AllianceNotificationType)Enum.Parse(typeof(AllianceNotificationType), type))
                    {
                        case AllianceNotificationType.JoinAccepted:
                            HandleJoinRequestAcceptedEvent(id, ((message == null) ? null : message.FromZid));
                            break;
                        case AllianceNotificationType.JoinDenied:
                            HandleJoinRequestDeniedEvent(id);
                            break;
                        case AllianceNotificationType.InviteAccepted:
                            HandleInviteAcceptedEvent(id, ((message == null) ? null : message.FromZid));
                            break;
                        case AllianceNotificationType.InviteDenied:
                            HandleInviteDeniedEvent(id, ((message == null) ? null : message.FromZid));
                            break;
                        case AllianceNotificationType.Promoted:
                            HandlePromotedEvent(id);
                            break;
                        case AllianceNotificationType.Demoted:
                            HandleDemotedEvent(id);
                            break;
                        case AllianceNotificationType.Kicked:
                            HandleKickedEvent(id);
                            break;
                    }
                }
            }
            if (lastMessage != null)
            {
                EventMessenger.Conversation.SetMarkedReadMessageID(lastMessage.MessageID, null);
            }
        }
    }
    #endregion Bugfix: 92523 - C# Exception: After pressing place button in Outpost craftmenu

    #region private message handlers for callbacks from other coop owners
    
    private static void HandleJoinRequestAcceptedEvent(string guildId, string playerId)
    {
        Guild.Attributes.GetSubset(
            guildId,
            new string[] { "name" },
            delegate(CallbackArgs<GenericDataModel> cba)
            {
                if (cba.Result == GuildsV2.Result.Success)
                {
                    // "??" is shown if the name attribute is missing from the response.
                    string currentAllianceName = WellezoUtil.GetOrDefault(cba.ResponseContainer.SingleItem.Data, "name", "??");
                    ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", lsToasterJoinAccepted, "allianceName", currentAllianceName), 5.0f);
                }
            });

        // The join announcement and notification go out at once. Neither waits for the name lookup
        // above.
        SendCustomMessageToChat(guildId, new AllianceChatMessage("playerJoined"), null);
        SendJoinNotifs(guildId);
        Refresh(null);
        if (RequestAccepted != null)
            RequestAccepted();
    }

    private static void HandleJoinRequestDeniedEvent(string guildId)
    {
        Guild.Attributes.GetSubset(
            guildId,
            new string[] { "name" },
            delegate(CallbackArgs<GenericDataModel> cba)
            {
                if (cba.Result == GuildsV2.Result.Success)
                {
                    string currentAllianceName = WellezoUtil.GetOrDefault(cba.ResponseContainer.SingleItem.Data, "name", "??");
                    ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", lsToasterJoinDenied, "allianceName", currentAllianceName), 5.0f);
                }
            });

        if (RequestRejected != null)
            RequestRejected();
    }

    private static void HandleInviteAcceptedEvent(string myGuildId, string playerId)
    {
        string playerName = null;
        // The inviter's farm name is looked up among social friends. Non-friends fall back to the
        // localized unknown-player text.
        if (SocialManager.Instance != null && !string.IsNullOrEmpty(playerId))
        {
            Friend f = SocialManager.Instance.SocialFriends.Values.FirstOrDefault(x => x.PlayerID == playerId);
            if (f != null)
                playerName = f.FarmName;
        }
        if (string.IsNullOrEmpty(playerName))
            playerName = ZLoc.T("Dialogs", "UnknownPlayer");

        ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", lsToasterInviteAccepted, "inviteeName", playerName), 5.0f);
    }

    private static void HandleInviteDeniedEvent(string myGuildId, string playerId)
    {
        string playerName = null;
        if (SocialManager.Instance != null && !string.IsNullOrEmpty(playerId))
        {
            Friend f = SocialManager.Instance.SocialFriends.Values.FirstOrDefault(x => x.PlayerID == playerId);
            if (f != null)
                playerName = f.FarmName;
        }
        if (string.IsNullOrEmpty(playerName))
            playerName = ZLoc.T("Dialogs", "UnknownPlayer");

        ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", lsToasterInviteDenied, "inviteeName", playerName), 5.0f);
    }

    private static void HandlePromotedEvent(string guildId)
    {
        if (SchedulerManager.Instance == null)
            return;
        Scheduler scheduler = SchedulerManager.Instance.Scheduler();
        if (scheduler == null)
            return;
        // Deferred by one scheduler unit before refreshing, so the role change can reach the
        // server's view first.
        scheduler.OneTimeCallbackRelative(1, delegate()
        {
            // can add a case where the current alliance was changed before we get called back
            if (CurrentAlliance == null)
                return;
            // the guild is going to tell us about this change shortly just ignore this! or yes issue a Refresh!
            Refresh(delegate(CallbackArgs result)
            {
                if (result.Result == GuildsV2.Result.Success)
                {
                    if (CurrentAlliance.LocalPlayerIsLeader)
                    {
                        ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", lsToasterPromoted), 5.0f);
                    }
                    else if (CurrentAlliance.LocalPlayerIsModerator)
                    {
                        ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", lsToasterPromotedModerator), 5.0f);
                    }
                }
                // PromotedToLeader is raised after every refresh result, including failures and
                // moderator promotions.
                if (PromotedToLeader != null)
                    PromotedToLeader(result);
            });
        });
    }
    private static void HandleDemotedEvent(string guildId)
    {
        if (SchedulerManager.Instance == null)
            return;
        Scheduler scheduler = SchedulerManager.Instance.Scheduler();
        if (scheduler == null)
            return;
        scheduler.OneTimeCallbackRelative(1, delegate()
        {
            // can add a case where the current alliance was changed before we get called back
            if (CurrentAlliance == null)
                return;
            Refresh(delegate(CallbackArgs result)
            {
                if (result.Result == GuildsV2.Result.Success
                    && !CurrentAlliance.LocalPlayerIsLeader)
                {
                    if (CurrentAlliance.LocalPlayerIsModerator)
                    {
                        ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", lsToasterDemoted), 5.0f);
                    }
                    else
                    {
                        ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", lsToasterDemotedModerator), 5.0f);
                    }
                }
                if (DemotedToMember != null)
                    DemotedToMember(result);
            });
        });
    }
    private static void HandleKickedEvent(string guildId)
    {
        // KickedFromAlliance is raised before the refresh clears CurrentAlliance, so subscribers
        // still see the old co-op.
        if (KickedFromAlliance != null)
            KickedFromAlliance();
        Refresh(null);
        
        SVUIManager.Instance.QueueCustomDialog<SVGenericMultifunctionDialog>(
            delegate(GameObject dialog, object data)
            {
                SVGenericMultifunctionDialog gmDialog = dialog.GetComponent<SVGenericMultifunctionDialog>();
                if (gmDialog != null)
                {
                    gmDialog.SetRawText(
                        ZLoc.T("Dialogs", "Attention"),
                        ZLoc.T("Dialogs", lsToasterKicked),
                        ZLoc.T("Dialogs", "Okay"));
                    // The notice has no close button and does not dismiss on an outside tap, so
                    // the player must acknowledge it.
                    gmDialog.ShowCloseButton = false;
                    gmDialog.DismissOnFocusOutside = false;
                    gmDialog.SwitchToReady();
                }
            }
        );
    }
    #endregion
    #region event messenger functions

    public static void SendCustomMessageToChat(string guildId, AllianceChatMessage acm, Action<string> callback = null)
    {
        // The conversation id is derived from the guild id, which allows posting to a co-op that
        // is not loaded yet.
        string notifyCvsId = AllianceInfo.FormatChatConversationId(guildId);
        SVConversationInfo cvInfo = SVConversationInfo.Get(notifyCvsId);
        SendCustomMessageToChat(cvInfo, acm, callback);
    }

    public static void SendCustomMessageToChat(SVConversationInfo conversationInfo, AllianceChatMessage acm, Action<string> callback = null)
    {
        if (conversationInfo == null)
        {
            if (callback != null)
                callback("Error, got null conversationInfo");
            return;
        }

        // A null conversation is reported to the callback as an error string instead of throwing.
        conversationInfo.SendMessage(acm.Text, acm.Meta, callback);
    }

    public static void EditNotifMessageMetaData(SVConversationInfo conversationInfo, AllianceChatMessage acm, Action<string> callback = null)
    {
        if (conversationInfo == null)
        {
            if (callback != null)
                callback("Error, got null conversationInfo");
            return;
        }
        conversationInfo.EditMessageMetaData(WellezoConvert.ToStringInvariant(acm.MessageID), acm.Meta, callback);
    }
    #endregion

    #region Job tracking

    private void OnBuildingConstructionComplete(string protoInstanceName)
    {
        // Finishing this building moves the flow state to RebuiltEmbassy, which makes
        // HasRebuiltEmbassy true.
        if( protoInstanceName == "Farmhouse_01" )
        {
            CurrentAllianceFlowState = AllianceFlowState.RebuiltEmbassy;
        }
    }
    #endregion Job tracking

    #region StateMachine Panel flow funcs
    //Managed in IDLE
    public static AllianceFlowState CurrentAllianceFlowState
    {
        // The flow state is stored as an inventory flag, so it is saved with the game state rather
        // than in this component's blob.
        get { return (AllianceFlowState)InventoryHelper.GetFlag("AllianceFlowState"); }
        set
        {
            AllianceFlowState allianceFlowState = (AllianceFlowState)InventoryHelper.GetFlag("AllianceFlowState");
            // The change event is raised before the flag is written. Handlers that read
            // CurrentAllianceFlowState still get the old value.
            if (allianceFlowState != value)
            {
                RaiseAllianceFlowStateChange(value);
                InventoryHelper.SetFlag("AllianceFlowState", (int)value);
            }
        }
    }
    #endregion StateMachine Panel flow funcs

    #region Blob data / save-load functions

    public BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary dict = new BlobSaveDictionary();

        dict.Add("ldlt", _lastDeniedLeadershipTsCheck);
        dict.Add("lrt", _lastRecommendedGuildsTime);
        dict.Add("lrg", new BlobSaveList(lastRecommendedGuilds.GetEnumerator(), true));
        dict.Add("kdh", new BlobSaveList(knightsDonatedHistory.GetEnumerator(), true));
        dict.Add("gsh", new BlobSaveList(giftsSentHistory.GetEnumerator(), true));
        // Assumes EdictAvailableTimes has been created. Start and RestoreFromBlobData both create
        // it.
        dict.Add("eat", new BlobSaveList(AllianceManager.EdictAvailableTimes.GetEnumerator(), true));
        dict.Add("lsm", LastSeenMotdMessageId);

        dict.Add("ebig", everBeenInGuild);

        // The featured co-op is saved only when it exists. On restore, a missing "gom" key leaves
        // the current value unchanged.
        if (AllianceManager.GuildOfTheMoment != null)
        {
            dict.Add("gom", AllianceManager.GuildOfTheMoment.GetBlobSaveDictionary());
        }

        return dict;
    }

    public void RestoreFromBlobData(Dictionary<string, object> dict)
    {
        Dictionary<string, object> guildDict = WellezoUtil.GetDictionary(dict, "gom");
        if (guildDict != null)
        {
            AllianceManager.GuildOfTheMoment = new GuildDataModel();
            AllianceManager.GuildOfTheMoment.LoadJson(guildDict);
        }

        // A missing key keeps the current in-memory value as the default.
        everBeenInGuild = WellezoUtil.GetOrDefault(dict, "ebig", everBeenInGuild);
        _lastDeniedLeadershipTsCheck = WellezoUtil.GetOrDefault(dict, "ldlt", _lastDeniedLeadershipTsCheck);
        _lastRecommendedGuildsTime = WellezoUtil.GetOrDefault(dict, "lrt", _lastRecommendedGuildsTime);
        // A zero time counts as never set and is replaced by now. A fresh save therefore waits a
        // full day before its recommendation exclusion list is reset.
        if (_lastRecommendedGuildsTime == 0)
        {
            _lastRecommendedGuildsTime = SVTime.CurrentUnix();
        }

        lastRecommendedGuilds.Clear();
        List<object> strings = WellezoUtil.GetList<object>(dict, "lrg");
        if (strings != null)
        {
            foreach (object each in strings)
            {
                // Blob lists come back as untyped objects and are converted element by element.
                lastRecommendedGuilds.Add(Convert.ToString(each));
            }
        }

        knightsDonatedHistory.Clear();
        List<object> longs = WellezoUtil.GetList<object>(dict, "kdh");
        if (longs != null)
        {
            foreach (object each in longs)
            {
                knightsDonatedHistory.Add(Convert.ToInt64(each));
            }
        }

        giftsSentHistory.Clear();
        List<object> GiftLongs = WellezoUtil.GetList<object>(dict, "gsh");
        if (GiftLongs != null)
        {
            foreach (object each in GiftLongs)
            {
                giftsSentHistory.Add(Convert.ToInt64(each));
            }
        }

        List<object> edictTimes = WellezoUtil.GetList<object>(dict, "eat");
        if (edictTimes != null)
        {
            // The array length is fixed by AllianceMaxEdicts. Extra saved entries are dropped and
            // missing ones stay zero.
            if (AllianceManager.EdictAvailableTimes == null)
                AllianceManager.EdictAvailableTimes = new long[AllianceManager.AllianceMaxEdicts];
            for (int i = 0; i < edictTimes.Count && i < AllianceManager.EdictAvailableTimes.Length; i++)
            {
                AllianceManager.EdictAvailableTimes[i] = Convert.ToInt64(edictTimes[i]);

                // Clamp: no edict can be further away than every slot's cooldown added together.
                // With 3 slots and the 7200-second default, any time more than 21,600 seconds
                // ahead is pulled back to now plus 21,600.
                if (SVTime.SecondsUntil(AllianceManager.EdictAvailableTimes[i]) >
                    AllianceManager.EdictAvailableTimes.Length * AllianceManager.AllianceEdictCooldownSeconds)
                {
                    // Fix for reinit_clean new account. If the time is not setup correctly and set for the next 400 hours
                    // which is can happen for fresh accounts. We fix the time to compensate
                    AllianceManager.EdictAvailableTimes[i] = SVTime.CurrentUnix() +
                        AllianceManager.EdictAvailableTimes.Length * AllianceManager.AllianceEdictCooldownSeconds;
                }

                // Only slots still in the future get a local notification. Ids carry the slot
                // index, so the slots do not overwrite each other.
                if (SVTime.SecondsUntil(AllianceManager.EdictAvailableTimes[i]) > 0) // only the first notification, this won't loop
                {
                    LocalNotificationManager.Instance.AddBatchedNotification(
                        LocalNotifBatch.NotifBatchId.edict_ready, // batch id used for new technique
                        8, // content access dependency, in hours, how late is too late to show this notification
                        "notif_edict_ready_" + i, // old non-unique id, sessions older than this won't show notifications
                        "HelpingHand_" + i, // unique id, multiple notifications can exist in parallel
                        AllianceManager.EdictAvailableTimes[i]); // timestamp of notification
                }
            }
        }

        LastSeenMotdMessageId = WellezoUtil.GetOrDefault(dict, "lsm", LastSeenMotdMessageId);
    }
    #endregion Blob data / save-load functions

    #region local level call back functions

    private void LevelUpHandler(SVLevelManager levelManager, ProtoLevel protoLevel)
    {
        UpdatePlayerStars(null);
        UpdateMyGuildMetaData(null);
        // Levels up to the eligibility level set the flag that hides the co-op MOTD.
        if (protoLevel.level <= AllianceEligibilityLevel)
            InventoryHelper.SetFlag(HideAlliancesMOTDKey, 1);
    }
    

    static void UpdatePlayerStars(AllianceResultCallback callback)
    {
        if (CurrentAlliance == null || SVLevelManager.Instance == null)
        {
            if (callback != null)
                callback(
                    new AllianceProgrammaticResultArgs(
                        GuildsV2.Result.MethodFail,
                        ResultCode.PLAYER_NOT_IN_GUILD));
            return;
        }

        Dictionary<string, object> currencyList = new Dictionary<string, object>();

        // Stars are the player level capped at the maximum level.
        currencyList[kCurrenciesStars] = Math.Min(SVLevelManager.Instance.Level, SVLevelManager.GetMaxLevel());

        // The first two arguments are null, so this Put is not tied to the current co-op id,
        // unlike the knights and gifts updates.
        Player.Currencies.Put(
            null,
            null,
            currencyList,
            delegate(CallbackArgs<GenericDataModel> cba)
            {
                if (callback != null)
                    callback(cba);
            });
    }
    #endregion

    #region other public API of the AllianceManager

    public static void UpdatePlayerWcpPrevPts(AllianceResultCallback callback)
    {
        WeeklyChallengeEventV2Manager.EventContext epc = WeeklyChallengeEventV2Manager.GetCurrentContext();

        if (CurrentAlliance == null ||
            epc == null)
        {
            if (callback != null)
                callback(
                    new AllianceProgrammaticResultArgs(
                        GuildsV2.Result.MethodFail,
                        epc == null ? ResultCode.PLAYER_DATA_IS_BAD : ResultCode.PLAYER_NOT_IN_GUILD));
            return;
        }

        Dictionary<string, object> currencyList = new Dictionary<string, object>();

        // The context is fetched a second time. The null check above already guarantees a context,
        // so the fallback to 0 applies only if it became null in between.
        WeeklyChallengeEventV2Manager.EventContext currentEpc = WeeklyChallengeEventV2Manager.GetCurrentContext();
        currencyList[kCurrenciesWcpPrevPts] = currentEpc != null ? currentEpc.PrevChallengePoints : 0;

        Player.Currencies.Put(
            null,
            null,
            currencyList,
            delegate(CallbackArgs<GenericDataModel> cba)
            {
                if (callback != null)
                    callback(cba);
            });
    }

    public static void TrackDonatedKnight(AllianceResultCallback callback = null)
    {
        // A new donation is appended with its timestamp. Entries must stay in time order for the
        // trim to work.
        knightsDonatedHistory.Add(SVTime.CurrentUnix());
        UpdatePlayerKnightsDonated(callback);
        UpdateMyGuildMetaData(null);
    }

    public static void ResetKnightsDonated()
    {
        knightsDonatedHistory.Clear();
        SVGameManager.RequestSaveUserBlob();
    }

    static void UpdatePlayerKnightsDonated(AllianceResultCallback callback)
    {
        if (CurrentAlliance == null)
        {
            if (callback != null)
                callback(
                    new AllianceProgrammaticResultArgs(
                        GuildsV2.Result.MethodFail,
                        ResultCode.PLAYER_NOT_IN_GUILD));
            return;
        }

        // Rolling 7-day window. Entries older than seven days are removed from the front. Trimming
        // stops at the first entry still inside the window, which depends on the ascending order.
        while (knightsDonatedHistory.Count > 0)
        {
            if (SVDateTime.Now < SVTime.ToLocalDateTime(knightsDonatedHistory[0]).AddDays(7))
            {
                break;
            }
            knightsDonatedHistory.RemoveAt(0);
            SVGameManager.RequestSaveUserBlob();
        }

        // The reported count is the number of donations in the last seven days, not a lifetime
        // total.
        KnightsDonated = knightsDonatedHistory.Count;
        SVGameManager.RequestSaveUserBlob();

        Dictionary<string, object> currencyList = new Dictionary<string, object>();

        currencyList[kCurrenciesKnightsDonated] = knightsDonatedHistory.Count;

        Player.Currencies.Put(
            null,
            CurrentAlliance.Id,
            currencyList,
            delegate(CallbackArgs<GenericDataModel> cba)
            {
                if (callback != null)
                    callback(cba);
            });
    }

    public static void TrackGiftSent(AllianceResultCallback callback)
    {
        giftsSentHistory.Add(SVTime.CurrentUnix());
        UpdatePlayerGiftsSent(callback);
        UpdateMyGuildMetaData(null);
    }

    public static void ResetGiftsSent()
    {
        giftsSentHistory.Clear();
        SVGameManager.RequestSaveUserBlob();
    }

    static void UpdatePlayerGiftsSent(AllianceResultCallback callback)
    {
        if (CurrentAlliance == null)
        {
            if (callback != null)
                callback(
                    new AllianceProgrammaticResultArgs(
                        GuildsV2.Result.MethodFail,
                        ResultCode.PLAYER_NOT_IN_GUILD));
            return;
        }

        // Same 7-day rolling trim as for knights, on the gifts history.
        while (giftsSentHistory.Count > 0)
        {
            if (SVDateTime.Now < SVTime.ToLocalDateTime(giftsSentHistory[0]).AddDays(7))
            {
                break;
            }
            giftsSentHistory.RemoveAt(0);
            SVGameManager.RequestSaveUserBlob();
        }

        GiftsSent = giftsSentHistory.Count;
        SVGameManager.RequestSaveUserBlob();

        Dictionary<string, object> currencyList = new Dictionary<string, object>();

        currencyList[kCurrenciesGiftsSent] = giftsSentHistory.Count;

        Player.Currencies.Put(
            null,
            CurrentAlliance.Id,
            currencyList,
            delegate(CallbackArgs<GenericDataModel> cba)
            {
                if (callback != null)
                    callback(cba);
            });
    }

    public static void UpdatePlayerCruiseShipOrdersCompleted(int amount, AllianceResultCallback callback)
    {
        if (CurrentAlliance == null)
        {
            if (callback != null)
                callback(
                    new AllianceProgrammaticResultArgs(
                        GuildsV2.Result.MethodFail,
                        ResultCode.PLAYER_NOT_IN_GUILD));
            return;
        }

        Dictionary<string, object> currencyList = new Dictionary<string, object>();

        // The local value is stored before the server call, so it changes even if the Put fails.
        CruiseOrdersCompleted = amount;
        currencyList[kCurrenciesCruiseShipOrders] = amount;

        Player.Currencies.Put(
            null,
            CurrentAlliance.Id,
            currencyList,
            delegate(CallbackArgs<GenericDataModel> cba)
            {
                if (callback != null)
                    callback(cba);
                // Member meta is rewritten after the currency put, whatever its result, so it
                // picks up the new order count.
                UpdateMyGuildMetaData(null);
            });
    }

    private void OnAchievementsSynched()
    {
        // Achievement pushes are skipped without any retry while offline. The next sync or
        // completion sends the current total.
        bool canCallServer =
            NetStatus.IsOnline()
            && DapiClientV2.Singleton != null
            && DapiClientV2.Singleton.CurrentSessionObject != null;

        if (!canCallServer)
        {
            return;
        }

        UpdatePlayerAchievements(null);
    }

    private void OnAchievementCompleted(string id)
    {
        bool canCallServer =
            NetStatus.IsOnline()
            && DapiClientV2.Singleton != null
            && DapiClientV2.Singleton.CurrentSessionObject != null;

        if (!canCallServer)
        {
            return;
        }

        UpdatePlayerAchievements(null);
    }

    static void UpdatePlayerAchievements(AllianceResultCallback callback)
    {
        if (CurrentAlliance == null)
        {
            if (callback != null)
                callback(
                    new AllianceProgrammaticResultArgs(
                        GuildsV2.Result.MethodFail,
                        ResultCode.PLAYER_NOT_IN_GUILD));
            return;
        }

        Dictionary<string, object> currencyList = new Dictionary<string, object>();

        currencyList[kCurrenciesAchievements] = SVAchievementManager.GetTotalEarned();

        Player.Currencies.Put(
            null,
            null,
            currencyList,
            delegate(CallbackArgs<GenericDataModel> cba)
            {
                if (callback != null)
                    callback(cba);
            });
    }

    public static void PerformPlayerCurrencyTransaction(IList<CurrencyActionParameters> currencyList, AllianceResultCallback callback)
    {
        if (CurrentAlliance == null)
        {
            if (callback != null)
                callback(
                    new AllianceProgrammaticResultArgs(
                        GuildsV2.Result.MethodFail,
                        ResultCode.PLAYER_NOT_IN_GUILD));
            return;
        }

        Player.Currencies.PostTransaction(
            null,
            CurrentAlliance.Id,
            currencyList,
            delegate(CallbackArgs<PlayerDataModel> cba)
            {
                if (callback != null)
                    callback(cba);
            });

    }

    public static void PerformGuildCurrencyTransaction(CurrencyActionParameters currency, AllianceResultCallback callback)
    {
        if (CurrentAlliance == null)
        {
            if (callback != null)
                callback(
                    new AllianceProgrammaticResultArgs(
                        GuildsV2.Result.MethodFail,
                        ResultCode.PLAYER_NOT_IN_GUILD));
            return;
        }

        Guild.Currencies.PostTransaction(
            CurrentAlliance.Id,
            currency,
            delegate(CallbackArgs<MultipleGuildCurrencyTransactionDataModel> cba)
            {
                if (callback != null)
                    callback(cba);
            });

    }

    public static void PerformGuildCurrencyTransactions(List<CurrencyActionParameters> currencyList, AllianceResultCallback callback)
    {
        if (CurrentAlliance == null)
        {
            if (callback != null)
                callback(
                    new AllianceProgrammaticResultArgs(
                        GuildsV2.Result.MethodFail,
                        ResultCode.PLAYER_NOT_IN_GUILD));
            return;
        }

        Guild.Currencies.PostTransactions(
            CurrentAlliance.Id,
            currencyList,
            delegate(CallbackArgs< MultipleGuildCurrencyTransactionDataModel > cba)
            {
                if (callback != null)
                    callback(cba);
            });

    }

    public static void GetCoopEventPoints(string currencyKey, System.Action<int> callback)
    {
        int points = 0;
        if (CurrentAlliance == null)
        {
            // With no co-op, callback is never invoked. Callers that wait on it will not continue.
            return;
        }

        Guild.Currencies.GetAmount(
            CurrentAlliance.Id,
            currencyKey,
            delegate(CallbackArgs<GenericDataModel> cba)
            {
                // Points stay 0 on failure or a missing key, so 0 cannot be told apart from an
                // error.
                if (cba.Result == GuildsV2.Result.Success && cba.ResponseContainer.SingleItem.Data != null)
                {
                    Dictionary<string, object> data = cba.ResponseContainer.SingleItem.Data;

                    if (data.ContainsKey(currencyKey))
                    {
                        points = Convert.ToInt32(data[currencyKey]);
                    }
                }

                if (callback != null)
                    callback(points);
            });
    }
    
    public static void UpdateEventMetaData(Dictionary<string, object> challengeData, AllianceResultCallback callback)
    {
        if (CurrentAlliance == null)
        {
            if (callback != null)
                callback(
                    new AllianceProgrammaticResultArgs(
                        GuildsV2.Result.MethodFail,
                        ResultCode.PLAYER_NOT_IN_GUILD));
            return;
        }

        Guild.MetaGroup.Put(
            CurrentAlliance.Id,
            kMetaChallenge,
            challengeData,
            delegate(CallbackArgs<GuildDataModel> cba)
            {
                if (callback != null)
                    callback(cba);
            });
    }

    public static void GetEventMetaData(System.Action<Dictionary<string, object>> callback)
    {
        Dictionary<string, object> challengeData = new Dictionary<string, object>();

        if (AllianceManager.CurrentAlliance == null)
        {
            if (callback != null)
                callback(null);

            return;
        }

        Guild.Meta.GetSubset(
            CurrentAlliance.Id,
            kMetaChallenge,
            delegate(CallbackArgs<GenericDataModel> cba)
            {
                if (cba.Result == GuildsV2.Result.Success && cba.ResponseContainer.SingleItem.Data != null)
                {
                    challengeData = cba.ResponseContainer.SingleItem.Data;
                }
                else
                {
                    challengeData.Clear();
                    // On failure the callback gets null rather than an empty dictionary.
                    challengeData = null;
                }

                if (callback != null)
                    callback(challengeData);
            });
    }

    public static void DisplayAskLeaderConfirmDialog(string currentLeaderId)
    {
        Dictionary<string, object> replacements = new Dictionary<string, object>();
        // Assumes the player is in a co-op. This is only reached from the leaderless check, where
        // CurrentAlliance is set.
        replacements["allianceName"] = AllianceManager.CurrentAlliance.Name;
        SVGenericMultifunctionDialog confirmationDialog = SVGenericMultifunctionDialog.OpenLocalizedWithRedButton( "Alliance_NewLeader", "Account_NewLeader_Confirm", true, "Cancel", "OK" );
        confirmationDialog.SetLocReplacements(replacements);
        confirmationDialog.DismissOnFocusOutside = true;
        confirmationDialog.HardwareBackButtonIndex = 0;
        confirmationDialog.SetButtonCallbacks(
            //Cancel
            delegate() 
            {
                // Declining records the time, which starts the about 30-day cooldown before
                // another offer, and clears the pending invitation.
                _lastDeniedLeadershipTsCheck = SVTime.CurrentUnix();
                AllianceManager.CurrentAlliance.AskMemberToLeader(null, null, null);
                confirmationDialog.Close();
                SVGameManager.RequestSaveUserBlob();
            },
            // Become the leader
            delegate ()
            {
                // Accepting clears the invitation, then demotes the old leader before promoting
                // self. Each step waits for the previous callback, and the results are not
                // checked.
                AllianceManager.CurrentAlliance.AskMemberToLeader(null, null, null);
                confirmationDialog.Close();
                AllianceManager.CurrentAlliance.DemoteMemberToModerator(currentLeaderId, delegate(CallbackArgs cba)
                {
                    AllianceManager.CurrentAlliance.PromoteMemberToLeader(AllianceManager.CurrentAlliance.LocalPlayer.Id, delegate(CallbackArgs cba2)
                    {
                        AllianceManager.CurrentAlliance.RefreshMembers(null);
                    });
                });
            });
    }
    public static Dictionary<string, object> GetPlayerMemberData(AllianceMemberInfo player)
    {

        return new Dictionary<string, object>()
        {
            { kInvitedToLeader, player.InvitedToLeader },
            { kCurrenciesAchievements, player.Achievements },
            { kCurrenciesStars, player.Stars },
            { kCurrenciesKnightsDonated, player.KnightsDonated },
            { kCurrenciesGiftsSent, player.GiftsSent },
            { kCurrenciesWcpPrevPts, player.WcpPrevPts },
            { kCurrenciesLikes, player.PlayersThatLikeMe },
            { MatchmakingHelper.Buckets.getMADBucketKey, player.MADBucket },
            { MatchmakingHelper.Buckets.getLoginsBucketKey, player.LoginBucket },
            { MatchmakingHelper.Buckets.getLevelBucketKey, player.LevelBucket },
            { MatchmakingHelper.Buckets.getTimestampKey, player.lastActiveTimestamp }
        };
    }

    public static void UpdateMyGuildMetaData(AllianceResultCallback callback)
    {
        if (CurrentAlliance == null)
        {
            if (callback != null)
                callback(
                    new AllianceProgrammaticResultArgs(
                        GuildsV2.Result.MethodFail,
                        ResultCode.PLAYER_NOT_IN_GUILD));
            return;
        }

        Dictionary<string, object> membersData = new Dictionary<string, object>();
        Dictionary<string, object> selfPerms = new Dictionary<string, object>();

        // Only this player's entry is written under the membersData group, keyed by player id
        // string.
        membersData[WellezoConvert.ToStringInvariant(SVGameManager.PlayerID)] = selfPerms;

        selfPerms[kCurrenciesAchievements] = SVAchievementManager.GetTotalEarned();
        selfPerms[kCurrenciesStars] = Math.Min(SVLevelManager.Instance.Level, SVLevelManager.GetMaxLevel());
        selfPerms[kCurrenciesKnightsDonated] = KnightsDonated;
        selfPerms[kCurrenciesGiftsSent] = GiftsSent;
        selfPerms[kCurrenciesCruiseShipOrders] = CruiseOrdersCompleted;

        bool invitedToLeader = false;
        // Always true here: the method already returned when there is no co-op.
        if(CurrentAlliance != null)
            invitedToLeader = CurrentAlliance.LocalPlayer.InvitedToLeader;

        selfPerms[kInvitedToLeader] = invitedToLeader;

        WeeklyChallengeEventV2Manager.EventContext epc = WeeklyChallengeEventV2Manager.GetCurrentContext();
        selfPerms[kCurrenciesWcpPrevPts] = epc != null ? epc.PrevChallengePoints : 0;
                
        SocialManager social = SocialManager.Instance;
        if (social != null)
            selfPerms[kCurrenciesLikes] = social.NumFriendsWhoLikeMe;

        // Bucket fields and the server timestamp are included only while matchmaking data
        // collection is on.
        if (MatchmakingManager.IsMatchmakingDataCollectionOn())
        {
            selfPerms[MatchmakingHelper.Buckets.getMADBucketKey] = MatchmakingHelper.Buckets.GetCurrentMADBucket();
            selfPerms[MatchmakingHelper.Buckets.getLoginsBucketKey] = MatchmakingHelper.Buckets.GetCurrentLoginsBucket();
            selfPerms[MatchmakingHelper.Buckets.getLevelBucketKey] = MatchmakingHelper.Buckets.GetCurrentLevelBucket();
            selfPerms[MatchmakingHelper.Buckets.getTimestampKey] = NetStatus.ServerTime;
        }

        Guild.MetaGroup.Put(
            CurrentAlliance.Id,
            kMetaGroupMembersData,
            membersData,
            delegate(CallbackArgs<GuildDataModel> cba)
            {
                if (callback != null)
                    callback(cba);
            });
    }

    public static void UpdateAllianceMotd( string motd, Callback<GuildDataModel> callback )
    {
        if ( CurrentAlliance == null )
        {
            return;
        }

        // A server time of -1 means it is not known yet, so nothing is sent.
        if (NetStatus.ServerTime == -1) 
        {
            return;
        }

        Dictionary<string, object> metaData = new Dictionary<string, object>();
        metaData.Add("motd", motd);

        string url = ((string)SVProtoDatabase.GetSetting("GuildsUpdateMotdUrl"));
        
       	// The URL setting is a format string filled with app id, co-op id and language in that
       	// order.
       	url = string.Format(url, WellezoConstants.AppId, CurrentAlliance.Id, ZLocManager.Instance.Language);

        Guild.Meta.Put(
        metaData,
            url,
            delegate(CallbackArgs<GuildDataModel> args)
            {
                // Any missing part of the response skips the local update but still invokes
                // callback. callback is not null-checked, so it is required.
                if (args == null || args.ResponseContainer == null 
                    || args.ResponseContainer.SingleItem == null || args.ResponseContainer.SingleItem.Meta == null)
                {
                    callback(args);
                    return;
                }

                // local update
                CurrentAlliance.UpdateMotd(args.ResponseContainer.SingleItem.Meta["motd"] as string);

                callback(args);
            });
    }

	public static void JoinCoopForEventFlow()
	{
		if ( !SocialManager.FastConnectivityCheck() )
        {
			ToasterHelper.ShowMDSToaster( 5.0f, null );
			return;
        }

        // Without any social channel the connect dialog is shown first. Co-op selection runs only
        // if that login succeeds.
        if(!WellezoMiSocial.AnyChannels())
	    {
		    OpenFriendsConnectDialog(ActionsAfterLogin);
        }
		else
		{
			ActionsAfterLogin();
		}
	}

    public static void OpenFriendsConnectDialog(Action callback)
    {
        FriendsConnectCoopDialog dialog = SVUIManager.Instance.OpenCustomDialog<FriendsConnectCoopDialog>();
        if (dialog != null)
        {
            dialog.onlyFacebook = WellezoMiSocial.AnyFriendChannels();

            dialog.Setup(
            delegate(bool success)
            {
                if (success && callback != null)
                    callback();
            });
        }
    }

    public static void ActionsAfterLogin()
    {
        AllianceInfo current = CurrentAlliance;

        if (current == null)
        {
            // Only players not in a co-op are routed to pick the first recommended one.
            SelectCoop(1);
        }
    }

    public static void CreateNewCoop()
	{
		// Initialize alliance to use for metrics purpose, since we don't have any input from the UI.
		string name = "My Farm Co-Op";
		string description = "Description";
		string banner = "alliancesFlag_default";
		long banner_custom = 0;
		bool autoAccept = false;

		//Temporary solution until we unify SVLanguageHandler's language settings and
		//the game's.  For now, save the game's language for the coop, unless it's
		//a sub language we handle in SVLanguageHandler
        ZLocManager locManager = ZLocManager.Instance;
		string language = null;
        string locale = null;
        if (locManager != null)
            locale = locManager.Locale;
        // Language stays null, which means all languages, unless the locale has an entry in the
        // translation table.
        if (locale != null && ZLocManager._languageLocaleTranslation.ContainsKey(locale))
        {
            language = ZLocManager._languageLocaleTranslation[locale];
        }

		AllianceInfo.Create(name, description, banner, banner_custom, language, autoAccept,
		delegate(CallbackArgs<GuildCreateResponseDataModel> createResult)
		{
		});
	}

	/// <summary>
	/// Helper function to handle the standard case of no co-op yet and we want to select a default
	/// </summary>
	/// <param name="indexSelected"></param>
    public static void SelectCoop(int indexSelected)
    {
        // A locale search runs first. If it finds nothing, a general browse runs. If that also
        // finds nothing, a co-op is created for the player.
        List<AllianceInfo> allianceList = null; // will be null if it was not possible to fetch user city

        // order of queries could parallelize here if this proves slower
        SearchByLocale("*", 0, indexSelected,
        delegate(CallbackArgs result, List<AllianceInfo> alliances)
        {
            allianceList = alliances; // can be null or zero length

            if (allianceList != null && allianceList.Count() != 0)
            {
                if (indexSelected <= allianceList.Count || indexSelected > 0)
                {
                    ConfirmJoinSelectedAllianceFromList(allianceList, indexSelected);
                }
            }
            else
            {
                // no results found in this locale, get the general list instead
                BrowseByKnights("*", 0, indexSelected,
                    delegate(CallbackArgs generalResult, List<AllianceInfo> generalAlliances)
                    {
                        if (generalAlliances == null || generalAlliances.Count() == 0)
                        {
                            // no results found even in the general catalog, probably no results really, so force create Coop
                            CreateNewCoop();
                        }
                        else
                        {
                            if (indexSelected <= generalAlliances.Count || indexSelected > 0)
                            {
                                allianceList = generalAlliances;
                                ConfirmJoinSelectedAllianceFromList(allianceList, indexSelected);
                            }
                        }
                    });
            }
        });
    }
    #endregion // helper functions for new tutorial path

    // helper function to make the code flow more easily following the if-statement above
    private static void ConfirmJoinSelectedAllianceFromList(List<AllianceInfo> allianceList, int indexSelected)
    {
        // indexSelected is 1-based: index 1 picks the first co-op in the list.
        AllianceInfo selectedAlliance = allianceList[indexSelected - 1];
        ConfirmJoinSelectedAlliance(selectedAlliance);
    }

    private static void ConfirmJoinSelectedAlliance(AllianceInfo selectedAlliance)
    {
        JoinSelectedCoopViewModel teamView = SVUIManager.Instance.OpenCustomDialog<JoinSelectedCoopViewModel>();
        string ID = selectedAlliance.Id;
        if( teamView != null )
        {
            teamView.Setup(selectedAlliance,
                // join the the selected alliance
               delegate ()
               {
                   // Set Current Alliance
                   CurrentAlliance = selectedAlliance;
                   AllianceManager.RaiseAllianceJoin(ID, false);
               
                    Pending.PostRequestOrInvite(
                        ID,
                        null,
                        delegate(CallbackArgs<GuildMembersDataModel> cba)
                        {
                            Refresh(null);
                        });
                   
				   if (CurrentAllianceChanged != null)
					   CurrentAllianceChanged();
				    
                   StartEventV2Member();
               },
               // go to the alliance edict & muscle management screen since you're sorted
               delegate ()
               {
                   SVUIManager.Instance.OpenCustomDialog<AllianceV2ManagerDialog>();
               });
        }
    }

    #region AllianceManager UI Flow Control

    public static void OpenManagerOrLockedDialog( bool fromBuildingTap, string guildId = null, BeachClubDialog.ViewState InitialViewState = BeachClubDialog.ViewState.Join )
    {
        if ( !IsUnlocked )
        {
            GenericLockedPanel.SpawnGenericLockedDialog( AllianceEligibilityLevel, "AllianceInfoPanel_Title", "AllianceLockedPanel_LevelRequired", "AllianceLockedPanel_RebuildEmbassy", GenericLockedPanel.IconType.FarmHands, false, false, string.Empty, -1, false );
        }
        else if( !SocialManager.FastConnectivityCheck() )
        {
            ToasterHelper.ShowMDSToaster(5.0f, null);
        }
        else
        {
            // CALCULATE WHICH DIALOGS TO SHOW //
            int seenAllianceIntro = InventoryHelper.GetFlag("SeenAllianceIntro");

            // On first use the intro dialog is shown instead, and the flag is set so later taps go
            // to the manager.
            if( seenAllianceIntro == 1 )
            {
                if ( guildId == null )
                {
                    OpenAllianceV2ManagerDialog( null, InitialViewState );
                }
                else
                {
                    // Marks the dialog as pending while co-op info loads. The flag is cleared in
                    // the callback whatever the result.
                    AllianceV2ManagerDialog.WaitingForInfoToOpen = true;
                    AllianceInfo.GetInfoFromServer( guildId, delegate( AllianceInfoFetchResult args )
                    {
                        if ( args.Result.Result == GuildsV2.Result.Success )
                        {
                            OpenAllianceV2ManagerDialog( args.AllianceInfo, BeachClubDialog.ViewState.Join );
                        }
                        else
                        {
                            // If the fetch fails, the manager opens without a target co-op, using
                            // the caller's view state.
                            OpenAllianceV2ManagerDialog( null, InitialViewState );
                        }
                        AllianceV2ManagerDialog.WaitingForInfoToOpen = false;
                    } );
                }
            }
            else
            {
                SVUIManager.Instance.OpenCustomDialog<AlliancesIntroDialog>();
                InventoryHelper.SetFlag("SeenAllianceIntro", 1);
            }
        }
    }

    private static bool HasSeenFBConnect = false;

    public static void OpenAllianceV2ManagerDialog( AllianceInfo info = null, BeachClubDialog.ViewState InitialViewState = BeachClubDialog.ViewState.Join )
    {
        Action closure = delegate()
        {
            // The connect prompt is shown at most once per foregrounding. OnApplicationPause
            // resets the flag on resume.
            if( !SocialManager.IsFacebookAuthenticated && !HasSeenFBConnect)
            {
                FriendsConnectDialog dialog = SVUIManager.Instance.OpenCustomDialog<FriendsConnectDialog>();
                if (dialog != null)
                {		
                    dialog.onlyFacebook = WellezoMiSocial.AnyFriendChannels();
                    HasSeenFBConnect = true;
                }
            }
        };

        BeachClubDialog dialog2 = SVUIManager.Instance.GetOpenDialogByType<BeachClubDialog>();
        // An already open club dialog is reused, and any profile dialog on top of it is closed.
        if (dialog2 != null)
        {
            dialog2.ViewClubInfo(info);
            SVUIManager.Instance.CloseDialogsByType<RichProfileDialog>();
        }
        else
        {
            dialog2 = (BeachClubDialog)SVUIManager.Instance.OpenCustomDialog<BeachClubDialog>();
            if(dialog2 != null)
            {
                dialog2.CallbackAfterInitialRefresh = closure;
                dialog2.InitializeWithView( null, InitialViewState, info );
            }
        }
    }

    public void OnApplicationPause( bool paused )
    {
        if ( !paused )
        {
            HasSeenFBConnect = false;
        }
    }

    #endregion AllianceManager UI Flow Control

    public static void DeletePendingRequests()
    {
        Player.GetRequests(
            WellezoConvert.ToStringInvariant(SVGameManager.PlayerID),
            delegate( GuildsV2.CallbackArgs<StringDataModel> cba )
            {
                if ( cba.Result != GuildsV2.Result.Success )
                {
                    return;
                }
                // The flag is set only after a successful fetch, so failures are retried on the
                // next game load.
                if ( cba.ResponseContainer.ListOfItems == null )
                {
                    return;
                }

                foreach ( StringDataModel model in cba.ResponseContainer.ListOfItems )
                {
                    string guildId = model.Data;
                    if ( string.IsNullOrEmpty(guildId) )
                    {
                        continue;
                    }

                    // Delete results are ignored. The flag is set once the deletes have been sent,
                    // not once they complete.
                    Pending.DeleteRequestOrInvite(
                        guildId,
                        WellezoConvert.ToStringInvariant(SVGameManager.PlayerID),
                        delegate(GuildsV2.CallbackArgs<GenericDataModel> deleteCallBack)
                        {
                            // Noop
                        } );
                }
                InventoryHelper.SetFlag(AllianceManager.kDeletePendingRequestsFlag, 1);
            } );
    }

    #region AllianceManager join with chooser

    public static void TryJoinAlliance(AllianceInfo allianceInfo, GameObject dialogTargetGameObject, GameObject DialogPrefab, AllianceResultCallback callback = null)
    {
        // While already in a co-op, the player picks between the current co-op and the new one.
        // Switching leaves first, then joins.
        if (CurrentAlliance != null)
        {
            GameObject chooserDialog = SVUIManager.Instance.OpenDialogByName("AllianceV2ChooseCoop");
            AllianceV2ChooseCoop chooser = chooserDialog.GetComponent<AllianceV2ChooseCoop>();
            if (chooser == null)
            {
                return;
            }

            AllianceInfo[] choices = new AllianceInfo[] { CurrentAlliance, allianceInfo };
            chooser.Setup(choices, delegate(AllianceV2AllianceCard chosenAlliance)
            {
                SVUIManager.Instance.CloseDialog(chooserDialog, false);
                if (chosenAlliance == null || chosenAlliance.AllianceInfo == null)
                {
                    return;
                }

                // staying in the current co-op
                if (chosenAlliance.AllianceInfo == CurrentAlliance)
                {
                    return;
                }

                // A closed target would only accept a request, so the player is told to leave
                // first instead of losing the current co-op for nothing.
                if (chosenAlliance.AllianceInfo.InviteStatus == GuildInviteStatus.CLOSED)
                {
                    SVGenericDialog.OpenLocalized(lsJoinHeader, "AllianceJoin_MustLeaveFirst", "OK", null);
                    return;
                }

                // The join starts only after the leave succeeds. A failed leave shows an error and
                // keeps the current co-op.
                CurrentAlliance.Leave(delegate(CallbackArgs result)
                {
                    if (result.Result == GuildsV2.Result.Success)
                    {
                        JoinAlliance(chosenAlliance.AllianceInfo, callback);
                    }
                    else
                    {
                        ShowErrorResultDialog(result.ResponseCodeAsEnum, null);
                    }
                });
            });
        }
        else
        {
            JoinAlliance(allianceInfo, callback);
        }
    }

    private static void JoinAlliance(AllianceInfo allianceInfo, AllianceResultCallback callback)
    {
        SVGenericMultifunctionDialog dialog = SVGenericMultifunctionDialog.OpenLocalized( lsJoinHeader, lsJoiningBody );
        dialog.DismissOnAnyButton = true;
        dialog.SwitchToWaiting();
        string allianceName = allianceInfo.Name;
        string guildId = allianceInfo.Id;
        Pending.PostRequestOrInvite(
            guildId,
            null,
            delegate(CallbackArgs<GuildMembersDataModel> result)
            {
                Dictionary<string, object> replacements = new Dictionary<string, object>();
                replacements["allianceName"] = allianceName;

                switch (result.ResponseCodeAsEnum)
                {
                    case ResultCode.REQUEST_JOIN_CLOSED_GUILD_SUCCEEDED:
                        // Unlike the Callback overload, this one raises AllianceRequestJoin for
                        // closed co-ops and refreshes at once after a join.
                        RaiseAllianceRequestJoin(guildId);
                        if (dialog != null)
                        {
                            dialog.SetLocKeys(lsJoinHeader, lsReqSent, lsOK);
                            dialog.SetLocReplacements(replacements);
                            dialog.DismissOnFocusOutside = true;
                            dialog.SetButtonCallbacks(delegate()
                            {
                                if (callback != null)
                                    callback(result);
                            });
                            dialog.SwitchToReady();
                        }
                        else if (callback != null)
                            callback(result);
                        break;

                    case ResultCode.REQUEST_JOIN_OPEN_GUILD_SUCCEEDED:
                    case ResultCode.REQUEST_JOIN_INVITE_ACCEPTED:
                    case ResultCode.SUCCESS:
                        SendCustomMessageToChat(guildId, new AllianceChatMessage("playerJoined"), null);
                        SendJoinNotifs(guildId);
                        DeletePendingRequests();
                        if (dialog != null)
                        {
                            dialog.Close();
                        }
                        // A forced poll and a reset nextPoll together make the next Update fetch
                        // membership, whichever poll mode is on.
                        forcePollRequest = true;
                        Refresh(null);
                        // With matchmaking on, no success dialog is shown and callback is never
                        // invoked for a successful join.
                        if (!MatchmakingManager.IsMatchmakingOn())
                        {
                            AllianceJoinSuccessDialog successDialog = SVUIManager.Instance.OpenCustomDialog<AllianceJoinSuccessDialog>();
                            successDialog.Setup(allianceInfo.BannerIcon, delegate()
                            {
                                if (callback != null)
                                    callback(result);
                            }, replacements);
                        }
                        break;

                    default:
                        if (dialog != null)
                        {
                            dialog.Close();
                        }
                        ShowErrorResultDialog( result.ResponseCodeAsEnum, null );
                        if (callback != null)
                            callback(result);
                        break;
                }
            });
    }
    #endregion

    #region AllianceManager alliance search functions

    /// <summary>
    /// General call back upon a response from the Finder/Guilds service
    /// This forwards the callback for the search result from the guilds package
    /// </summary>
    /// <param name="cba">Refers to the callback from the Guild's server</param>
    /// <param name="callback">The callback method to invoke to handle the search results successfully</param>
    private static void CommonSearchHandler(CallbackArgs< SearchResultSet<GuildDataModel>> cba, GetAllianceListCallback callback)
    {
        List<AllianceInfo> allianceList = null;
        // A null list means failure. An empty list means success with no results.
        if ( cba.Result == GuildsV2.Result.Success && cba.ResponseContainer.SingleItem != null )
        {
            // wrap each guild data model
            allianceList = new List<AllianceInfo>(0);
            foreach ( GuildDataModel each in cba.ResponseContainer.SingleItem.ResultSet )
            {
                allianceList.Add ( new AllianceInfo( each ) );
            }
        }
        if(callback != null)
            callback(cba, allianceList);
    }

    /// <summary>
    /// Browses guilds by invite status OPEN first then sorted by knights donated. This guarentees 
    /// that the first results will be sorted by clickable guilds/co-ops.
    /// The results returned are only below the maximum recommended player/member count per guild/Co-op and at or below the player level.
    /// </summary>
    /// <param name="name">The guild name</param>
    /// <param name="offset">A computed offset into the query results to paginate</param>
    /// <param name="limit">The maximum join eligible guild/co-op results to return</param>
    /// <param name="callback">Callback upon a response from the Guild/Finder services</param>
    public static void BrowseByKnights(string name, int? offset, int? limit, GetAllianceListCallback callback)
    {
        // Fire the call back to update the player UI, while the co-op/guilds are being searched for...
        RaiseAllianceSearch(name);

        List<SortCriteria> sortCriteria = new List<SortCriteria>(0);

        // clickables first
        sortCriteria.Add(new SortCriteria("inviteStatus", true));
        sortCriteria.Add(new SortCriteria(kCurrenciesKnightsDonated, true));
        // this is not actually as important as the below reason...
        sortCriteria.Add(new SortCriteria("memberCount", false));

        Dictionary<string, CustomRange> customRanges = new Dictionary<string, CustomRange>();

        // go on the big side by not using plain max
        customRanges["memberCount"] = new CustomRange(1, (int)(MaximumMembersPerAlliance*0.80f));

        // levelRequirement max of 1000 too big for int32 as a string format, use the level key
        customRanges["levelRequirement"] = new CustomRange(0, SVLevelManager.Instance.Level);

        // A name of "*" is passed with the wildcard flag set, to browse everything.
        Search.SearchByGuildName( name,name == "*",null, offset, limit, null, customRanges, sortCriteria, null,
        delegate(CallbackArgs<SearchResultSet<GuildDataModel>> cba)
        {
            CommonSearchHandler(cba, callback);
        });
    }

    /// <summary>
    /// Browses guilds by players local language first, followed by invite status OPEN first then sorted by knights donated.
    /// This guarentees that the first results will be locally relevant then go for the most clickable (open/members/level) guilds/co-ops.
    /// The results returned are only below the maximum recommended player/member count per guild/Co-op and at or below the player level.
    /// </summary>
    /// <param name="name">The guild name</param>
    /// <param name="offset">A computed offset into the query results to paginate</param>
    /// <param name="limit">The maximum join eligible guild/co-op results to return</param>
    /// <param name="callback">Callback upon a response from the Guild/Finder services</param>
    public static void SearchByLocale(string name, int? offset, int? limit, GetAllianceListCallback callback)
    {
        // Fire the call back to update the player UI, while the co-op/guilds are being searched for...
        RaiseAllianceSearch(name);

        List<SortCriteria> sortCriteria = new List<SortCriteria>(0);

        // clickables first
        sortCriteria.Add(new SortCriteria("inviteStatus", true));
        sortCriteria.Add(new SortCriteria(kCurrenciesKnightsDonated, true));
        // this is not actually as important as the below reason...
        sortCriteria.Add(new SortCriteria("memberCount", false));

        Dictionary<string, CustomRange> customRanges = new Dictionary<string, CustomRange>();

        // go on the big side by not using plain max
        customRanges["memberCount"] = new CustomRange(1, (int)(MaximumMembersPerAlliance*0.80f));

        // levelRequirement max of 1000 too big for int32 as a string format, use the level key
        customRanges["levelRequirement"] = new CustomRange(0, SVLevelManager.Instance.Level);

        Dictionary<string, string> searchParameters = new Dictionary<string, string>();
        string locale = ZLocManager.Instance.Locale;
        // Without a locale the language filter is left out and the search behaves like
        // BrowseByKnights.
        if (!string.IsNullOrEmpty(locale))
            searchParameters["language"] = locale;

        Search.SearchByGuildName( name, name == "*", null, offset, limit, searchParameters, customRanges, sortCriteria, null,
        delegate(CallbackArgs<SearchResultSet<GuildDataModel>> cba)
        {
            CommonSearchHandler(cba, callback);
        });
    }

    /// <summary>
    /// Search for guilds/co-ops by extended search parameters supplies from modifications to the search criteria such as an alliance name not just a
    /// leader's FB or Wellezo network name or Motto specified in the coop, and any language, motto as well as an explicit user specified sort by knights
    /// donated. The results returned are only below the maximum recommended player/member count per guild/Co-op and at or below the player level.
    /// </summary>
    /// <param name="name">The guild name</param>
    /// <param name="motto">A motto to return alliances that match this phrase</param>
    /// <param name="language">A the native language of the guild/co-op</param>
    /// <param name="minLevel">The minimum player level required for players to join the guild/co-op</param>
    /// <param name="maxLevel">The maximum player level required for players to join the guild/co-op</param>
    /// <param name="offset">A computed offset into the query results to paginate</param>
    /// <param name="limit">The maximum join eligible guild/co-op results to return</param>
    /// <param name="callback">Callback upon a response from the Guild/Finder services</param>
    public static void SearchExtended(string name, string motto, string language, int? minLevel, int? maxLevel, int? offset, int? limit, GetAllianceListCallback callback)
    {
        // Fire the call back to update the player UI, while the co-op/guilds are being searched for...
        RaiseAllianceSearch(name);

        SortCriteria cSortCriteria = new SortCriteria("knightsDonated", true);
        List<SortCriteria> sortCriteria = new List<SortCriteria>(0);
        sortCriteria.Add(cSortCriteria);

        // go on the big side by only using max-1
        Dictionary<string, CustomRange> customRanges = new Dictionary<string, CustomRange>();
        // Here the cap is the maximum minus one, so only co-ops with at least one free slot are
        // returned.
        customRanges["memberCount"] = new CustomRange(1, MaximumMembersPerAlliance-1);

        if ( minLevel != null || maxLevel != null )
        {
            int minLevelToUse = minLevel != null ? minLevel.Value : 0;
            // If only one bound is given, the other defaults to 0 or 10000.
            int maxLevelToUse = maxLevel != null ? maxLevel.Value : 10000;
            customRanges["levelRequirement"] = new CustomRange( minLevelToUse, maxLevelToUse );
        }

        Dictionary<string, string> searchParameters = new Dictionary<string, string>();
        if(!string.IsNullOrEmpty(motto))
            searchParameters["description"] = motto;
        if(!string.IsNullOrEmpty(language))
            searchParameters["language"] = language;

        Search.SearchByGuildName( name, false, null, offset, limit, searchParameters, customRanges, sortCriteria, null,
        delegate(CallbackArgs<SearchResultSet<GuildDataModel>> cba)
        {
            CommonSearchHandler(cba, callback);
        });
    }

    /// <summary>
    /// Search for guilds/co-ops by extended search parameters supplies from modifications to the search criteria such as an alliance name not just a
    /// leader's FB or Wellezo network name or Motto specified in the coop, and any language, as well as an explicit user specified sort by knights
    /// donated. The results returned are only below the maximum recommended player/member count per guild/Co-op and at or below the player level.
    /// </summary>
    /// <param name="name">The guild name</param>
    /// <param name="language">A the native language of the guild/co-op</param>
    /// <param name="minMembers">A minimum number of player/members as a threshold cutoff for queried co-op results</param>
    /// <param name="maxMembers">A maximum number of player/members as a threshold cutoff for queried co-op results</param>
    /// <param name="publicOnly">true if only guilds/co-ops that are joinable and open to the public are included in the results</param>
    /// <param name="offset">A computed offset into the query results to paginate</param>
    /// <param name="limit">The maximum join eligible guild/co-op results to return</param>
    /// <param name="callback">Callback upon a response from the Guild/Finder services</param>
    public static void SearchExtendedNew(string name, string language, int? minMembers, int? maxMembers, bool publicOnly, int? offset, int? limit, GetAllianceListCallback callback)
    {
        // Fire the call back to update the player UI, while the co-op/guilds are being searched for...
        RaiseAllianceSearch(name);

        SortCriteria cSortCriteria = new SortCriteria("knightsDonated", true);
        List<SortCriteria> sortCriteria = new List<SortCriteria>(0);
        sortCriteria.Add(cSortCriteria);
        
        Dictionary<string, CustomRange> customRanges = new Dictionary<string, CustomRange>();

        // dependding on the threshold, set the custom range for the query for number of members    
        int minNumOfMembers = minMembers != null ? minMembers.Value : 1;
        int maxNumOfMembers = maxMembers != null ? maxMembers.Value : (MaximumMembersPerAlliance-1);
        customRanges["memberCount"] = new CustomRange(minNumOfMembers, maxNumOfMembers);

        Dictionary<string, string> searchParameters = new Dictionary<string, string>();
        if(!string.IsNullOrEmpty(language))
            searchParameters["language"] = language;
        // publicOnly restricts results to co-ops with an open invite status.
        if (publicOnly)
            searchParameters["inviteStatus"] = "open";

        Search.SearchByGuildName( name, false, null, offset, limit, searchParameters, customRanges, sortCriteria, null,
        delegate(CallbackArgs<SearchResultSet<GuildDataModel>> cba)
        {
            CommonSearchHandler(cba, callback);
        });
    }
    
    public static void GetTopAlliances( AllianceV2AllianceCard.SortType sortType, int limit, GetAllianceListCallback callback )
    {
        SortCriteria cSortAchievements = new SortCriteria( kCurrenciesAchievements, true );
        SortCriteria cSortStars = new SortCriteria( kCurrenciesStars, true );
        SortCriteria cSortKnightsDonated = new SortCriteria( kCurrenciesKnightsDonated, true );
        SortCriteria cSortGiftsSent = new SortCriteria( kCurrenciesGiftsSent, true );
        SortCriteria cSortWcpPrevPts = new SortCriteria( kCurrenciesWcpPrevPts, true );
        
        List<SortCriteria> cSortList = new List<SortCriteria>( 0 );
        
        // The second criterion breaks ties. A sort type not listed here sends no sort order.
        switch ( sortType )
        {
            case AllianceV2AllianceCard.SortType.ACHIEVEMENTS:
                cSortList.Add( cSortAchievements );
                cSortList.Add( cSortKnightsDonated );
                break;
            case AllianceV2AllianceCard.SortType.HELPING_HANDS:
                cSortList.Add( cSortKnightsDonated );
                cSortList.Add( cSortAchievements );
                break;
            case AllianceV2AllianceCard.SortType.STARS:
                cSortList.Add( cSortStars );
                cSortList.Add( cSortKnightsDonated );
                break;
            case AllianceV2AllianceCard.SortType.WCP_POINTS:
                cSortList.Add( cSortWcpPrevPts );
                cSortList.Add( cSortStars );
                break;
            case AllianceV2AllianceCard.SortType.GIFTS:
                cSortList.Add( cSortGiftsSent );
                cSortList.Add( cSortAchievements );
                break;
        }
        
        Dictionary<string, CustomRange> customRanges = new Dictionary<string, CustomRange>();

        // need to filter by max memberCount because FARMVILLE-104251
        int minMembers = 1;
        int maxMembers = MaximumMembersPerAlliance - 1;
        customRanges["memberCount"] = new CustomRange( minMembers, maxMembers );
        
        // Search for guilds by popularity asuming offset 0 and limit of per call
        // the wildcard prefix of null and go with by popularity
        Search.SearchByGuildName( "*", true, null, 0, limit, null, customRanges, cSortList, null,
        delegate( CallbackArgs<SearchResultSet<GuildDataModel>> cba )
        {
            CommonSearchHandler( cba, callback );
        } );
    }

	public static string LocalizeResultCode(ResultCode resultCode, params object[] replacements)
	{
		// The localization key is the prefix plus the enum name, so each ResultCode needs a
		// matching "AllianceError_<name>" entry.
		return ZLoc.T2("Dialogs", lsErrorPrefix + resultCode.ToString(), replacements);
	}

	public static void ShowErrorResultDialog(ResultCode resultCode, System.Action callback = null)
	{
		// many error messages need a little more work than a simple text return
		SVGenericDialog.OpenLocalized( lsErrorHeader, lsErrorPrefix + resultCode.ToString(), lsOK, callback);
	}
	
	public static void ShowErrorDialog(string customErrorSuffix, System.Action callback = null)
	{
		// many error messages need a little more work than a simple text return
		SVGenericDialog.OpenLocalized( lsErrorHeader, lsErrorPrefix + customErrorSuffix, lsOK, callback);
	}
	
	public static void ShowErrorDialogByKey(string key, System.Action callback)
	{
		// many error messages need a little more work than a simple text return
		SVGenericDialog.OpenLocalized(lsErrorHeader, key, lsOK, callback);
	}
    #endregion

    #region AllianceManager helper functions

	// JIRA FARMVILLE-87569: UI/UX P2P co-op join updates
	public static void RecommendedAlliances( int limit, GetAllianceListFinderCallback callback, bool memberCountResort = false )
    {
        if( SVLevelManager.Instance == null ||
            ZLocManager.Instance == null )
	    {
		    callback(false, null);
            return;
	    }

        // Exclusion list for recommendations. Ids are collected for at most one day, then replaced
        // by the next batch.
        int cooldown = 86400; // one day

        bool cooldownExpired = SVTime.CurrentUnix() >= _lastRecommendedGuildsTime + cooldown;

        string lastRecommendedGuildsList = string.Empty;
        foreach ( string id in lastRecommendedGuilds )
        {
            // Builds a comma-separated list of ids, then strips the trailing comma. For ids a and
            // b this gives "a,b".
            lastRecommendedGuildsList += id + ",";
        }
        if ( lastRecommendedGuildsList.Length > 0 )
        {
            lastRecommendedGuildsList = lastRecommendedGuildsList.Substring( 0, lastRecommendedGuildsList.Length - 1 );
        }

       	Legacy.Wellezo.Zdk.FinderV2.Guild.RecommendedCoOps(
		    MatchmakingHelper.Buckets.GetCurrentLevelBucket(),
		    MatchmakingHelper.Buckets.GetCurrentLoginsBucket(),
		    MatchmakingHelper.Buckets.GetCurrentMADBucket(),
		    MatchmakingHelper.Weights.MADBucketWeight,
            MatchmakingHelper.Weights.LoginsBucketWeight,       
			MatchmakingHelper.Weights.MADBucketWeight,
		    SVLevelManager.Instance.Level,
		    MatchmakingHelper.Recommended.guildInviteStatus,
		    ZLocManager.Instance.Locale,
		    MatchmakingHelper.Recommended.minimumNumberOfMembers,
		    MatchmakingHelper.Recommended.maximumNumberOfMembers,
		    limit,
		    lastRecommendedGuildsList,
		    delegate( bool success, List< FullGuildDataModel > fullGuildDataModels )
		    {
			    if( !success )
			    {
				    callback(success, null);
				    return ;
			    }

                // The list is cleared and refilled only when the day has passed. Inside the
                // cooldown the same exclusion list is sent again.
                if (cooldownExpired)
                {
                    lastRecommendedGuilds.Clear();
                    _lastRecommendedGuildsTime = SVTime.CurrentUnix();
                }
							    
			    List<AllianceInfo> alliances = new List<AllianceInfo>();

			    foreach ( FullGuildDataModel model in fullGuildDataModels )
			    {
				    AllianceInfo info = new AllianceInfo( model );
				    alliances.Add( info );
                    // Never miss any re-recommendations no matter when the callback occurs
                    if ( cooldownExpired )
                    {
                        lastRecommendedGuilds.Add( info.Id );
                    }
			    }

                if ( memberCountResort )
                {
                    // Optional re-sort puts the largest co-ops first. The sort uses only member
                    // count.
                    alliances.Sort(
                        delegate ( AllianceInfo x, AllianceInfo y )
                        {
                            return y.MemberCount.CompareTo( x.MemberCount );
                        } );
                }

			    callback(success, alliances);

                SVGameManager.RequestSaveUserBlob();
		    }
		    
	);
    }

    public static void FeaturedAlliances( int limit, GetAllianceListFinderCallback callback )
    {
        if( SVLevelManager.Instance == null ||
            ZLocManager.Instance == null )
	    {
		    callback(false, null);
              return;
	    }

        // Parallel lists of alliances belonging to this instance of the user
        // Alliance Data Models as Data Transfer Objects from the Guilds
        List<AllianceInfo> alliancesToReturn = new List<AllianceInfo>();
        // Alliance Info Wrapper Objects from the Finder
        if ( FeaturedGuilds != null && GuildOfTheMoment != null && !GuildOfTheMoment.featuringExpired )
        {
            foreach ( GuildDataModel gdm in FeaturedGuilds )
            {
                if ( GuildOfTheMoment.GuildId != gdm.GuildId )
                {
                    alliancesToReturn.Add( new AllianceInfo( gdm ) );
                }
            }

            callback( true, alliancesToReturn );
        }
        else
        {
            FeaturedGuilds = new List<GuildDataModel>();

            Array values = Enum.GetValues( typeof( AllianceV2AllianceCard.SortType ) );
            // A random sort type picks which leaderboard is used to find featured candidates.
            AllianceV2AllianceCard.SortType random = (AllianceV2AllianceCard.SortType)values.GetValue( UnityEngine.Random.Range( 0, values.Length ) );

            GetTopAlliances( random, TOP_FEATURED_SIZE, delegate( CallbackArgs result, List< AllianceInfo > alliances )
            {
                if ( alliances == null )
                {
                    FeaturedGuilds = null;
                    callback( false, alliancesToReturn );
                    return;
                }

                Shuffle.InPlaceShuffle<AllianceInfo>( alliances );

                // We only need this list to be top featured size so remove all extra indices
                if ( alliances.Count > limit )
                {
                    // The shuffle happens before trimming, so the kept co-ops are a random sample
                    // of the top 200.
                    alliances.RemoveRange( limit, alliances.Count - limit );
                }

                // guildIdToCheck records how the featured co-op was chosen. "none" or "keep" mean
                // no swap happened. A guild id means it was swapped during this pass.
                String guildIdToCheck = GuildOfTheMoment != null ? GuildOfTheMoment.GuildId : FEATURED_CHECK_NONE;
                GuildDataModel tempData;

                foreach ( AllianceInfo ai in alliances )
                {
                    tempData = ai.GetGuildDataModel();

                    if ( GuildOfTheMoment == null )
                    {
                        GuildOfTheMoment = tempData;
                        // LastFeatured is stored in milliseconds, so unix seconds are multiplied
                        // by 1000.
                        GuildOfTheMoment.LastFeatured = 1000 * (long)SVTime.CurrentUnix(); // LAST_FEATURED IS IN Ms*
                        guildIdToCheck = FEATURED_CHECK_KEEP;
                    }
                    else if ( GuildOfTheMoment.featuringExpired )
                    {
                        // An expired featured co-op is replaced only by one of the opposite kind:
                        // a new one by a lapsed one, or a lapsed one by a new one.
                        if ( GuildOfTheMoment.isNew && tempData.isLapsed && GuildOfTheMoment.GuildId != tempData.GuildId )
                        {
                            GuildOfTheMoment = ai.GetGuildDataModel(); 
                            guildIdToCheck = GuildOfTheMoment.GuildId;   
                        }
                        else if ( GuildOfTheMoment.isLapsed && tempData.isNew && GuildOfTheMoment.GuildId != tempData.GuildId )
                        {
                            GuildOfTheMoment = ai.GetGuildDataModel();
                            guildIdToCheck = GuildOfTheMoment.GuildId;
                        }

                        GuildOfTheMoment.LastFeatured = 1000 * (long)SVTime.CurrentUnix(); // LAST_FEATURED IS IN Ms* 
                    }

                    // This builds the rest of the list of alliances, leaving out the featured one
                    if ( GuildOfTheMoment.GuildId != tempData.GuildId )
                    {
                        alliancesToReturn.Add( ai );
                    }
                }

                // the case where the top featured guild was in the list as well
                if ( guildIdToCheck == GuildOfTheMoment.GuildId )
                {
                    foreach ( AllianceInfo ai in alliances )
                    {
                        tempData = ai.GetGuildDataModel();
                        if ( tempData.GuildId != guildIdToCheck )
                        {
                            alliancesToReturn.Remove( ai );
                            GuildOfTheMoment = ai.GetGuildDataModel();
                            GuildOfTheMoment.LastFeatured = 1000 * (long)SVTime.CurrentUnix(); // LAST_FEATURED IS IN Ms*
                            break;
                        }
                    }
                }

                foreach ( AllianceInfo ai in alliancesToReturn )
                {
                    // The cache is stored as data models so a later call can return it without a
                    // server query.
                    FeaturedGuilds.Add( ai.GetGuildDataModel() );
                }

                SVGameManager.RequestSaveUserBlob();
                callback( ( result.Result == GuildsV2.Result.Success ) ? true : false, alliancesToReturn );
            } );
        }
    }

    public static bool ShouldReplaceViewWithInvite(Friend friend)
    {
        // An invite replaces the view only with matchmaking on, room left in the co-op, and a
        // friend who has no guild.
        return MatchmakingManager.IsMatchmakingOn() && AllianceManager.CurrentAlliance != null
            && AllianceManager.CurrentAlliance.Members.Count < AllianceManager.MaximumMembersPerAlliance
            && (friend.GuildId.IsNullOrEmpty());
    }

    //(Recommendations) Need to update AllianceInfo with the median player bucket values
    public static void UpdateAllianceMedianPlayerValueBuckets(int medianMADBucket, int medianLoginsPerWeekBucket, int medianLevelBucket, Callback<GuildDataModel> callback)
    {
        if (CurrentAlliance == null)
        {
            return;
        }

        if (NetStatus.ServerTime == -1)
        {
            return;
        }

        Dictionary<string, object> metaData = new Dictionary<string, object>();
        metaData.Add(MatchmakingHelper.Buckets.getMedianMADBucketKey, medianMADBucket);
        metaData.Add(MatchmakingHelper.Buckets.getMedianLoginsBucketKey, medianLoginsPerWeekBucket);
        metaData.Add(MatchmakingHelper.Buckets.getMedianLevelBucketKey, medianLevelBucket);
        // The server time is stored with the medians so the values can be dated later.
        metaData.Add(MatchmakingHelper.Buckets.getTimestampKey, NetStatus.ServerTime);

        Guild.Meta.Put(CurrentAlliance.Id, metaData,
            delegate (CallbackArgs<GuildDataModel> args)
            {
                if (args == null || args.ResponseContainer == null
                    || args.ResponseContainer.SingleItem == null || args.ResponseContainer.SingleItem.Meta == null)
                {
                    callback(args);
                    return;
                }
                
                // Local copies are updated only after the server response includes meta.
                CurrentAlliance.medianMADBucket = medianMADBucket;
                CurrentAlliance.medianLoginsBucket = medianLoginsPerWeekBucket;
                CurrentAlliance.medianLevelBucket = medianLevelBucket;
                CurrentAlliance.lastPlayerValueUpdate = NetStatus.ServerTime;

                callback(args);
            });
    }
    #endregion GimmeHelpers
}
