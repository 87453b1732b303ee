/*
 * Collects gameplay, economy, session, social, notification and performance statistics and
 * forwards them to a tracking service, most of them as counts keyed by a five-level taxonomy
 * (kingdom, phylum, class, family, genus). Awake attaches the load and authentication hooks. The
 * startup initializer adds system-message and timer hooks and a periodic frame-rate probe once the
 * tracking service exists, and the first game load subscribes the large set of gameplay handlers
 * that OnDestroy later removes. Every count goes through the full TrackCount, which lowercases the
 * taxonomy, picks a sample rate from a JSON setting and scales the value by the rate's inverse.
 * Economy stats split spends into paid and free parts using a purchased-currency ledger; the
 * ledger, the session start times and the daily session count are saved in and restored from the
 * user blob. Session start and end stats are driven by entity loading and by application pause and
 * resume.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using Wellezo.Core.Util;
using Wellezo.Payments.IAP;
using Wellezo.Zdk.Services.Common;
using Wellezo.Zdk.Services.Track;
using Legacy.Wellezo.Zdk;

/// <summary>
/// A scene component that is also a user-blob participant: once Awake registers it with the game
/// manager, GetBlobDataToSave and RestoreFromBlobData are the callbacks through which its session
/// and ledger state persist between runs.
/// </summary>
public sealed class StatManager : MonoBehaviour, IUserBlobCallbacks2
{
	/// <summary>
	/// Placeholder written into taxonomy slots that have no meaningful value, so the slot carries a
	/// fixed marker instead of null.
	/// </summary>
	public const string kUnspecifiedFieldValue = "_";

	/// <summary>
	/// Category names passed as the counter argument of most counts: snapshot statistics, player
	/// actions and HUD interactions.
	/// </summary>
	public const string kGameStats = "game_stats";
	public const string kGameActions = "game_actions";
	public const string kHudClicks = "hud_clicks";

	/// <summary>
	/// Keys under which the last session start time, the last time session-start stats passed the
	/// cooldown, and today's session count are stored in the user blob. Changing any key means
	/// earlier saves are no longer found on restore, so the defaults stay in place.
	/// </summary>
	private const string kSessionStartField = "ssdt";
	private const string kLastSesstionStartStatTimeField = "statdt";
	private const string kSessionCountField = "sc";
	/// <summary>
	/// Session count used for the first session of a calendar day and before any blob has been
	/// restored; also the value of the "session started" count.
	/// </summary>
	private const int kDefaultSessionCount = 1;
	private const string kLogGroup = "StatManager";
	/// <summary>
	/// Preference flag set to 1 once an install has been logged, so TrackInstall reports at most
	/// once for as long as the stored preferences survive.
	/// </summary>
	private const string kInstallTrackedPreference = "WellezoInstallTracker.InstallTracked";	
	// this stat preference has to be used because GoogleLogin sdk endlessly loop to obtain the language string in GetOrInsertUserInfoValue
	private const string kLanguagePreference = "StatManager.LangaugePreference";

	/// <summary>
	/// Special cost currency names read once in Awake and used by the quest and treasure reward
	/// handlers to recognize those currencies; TrackSession and OnLevelUp query the database again
	/// instead of using this array.
	/// </summary>
	private string[] kPearlNames;

	/// <summary>
	/// Assigned by the constructor and cleared in OnDestroy; several handlers call back through it
	/// instead of using this.
	/// </summary>
	public static StatManager Instance = null;

	/// <summary>
	/// Item names whose positive gains produce special inventory stats. It is filled from the
	/// runtime configuration when the runtime loads or changes, and while it is null those stats
	/// are not sent.
	/// </summary>
	private List<string> InventoryGainStatItems;
	/// <summary>
	/// Set once entity loading completes outside visit mode; it gates pause and resume session
	/// stats and decides whether a crash stat can be sent at once.
	/// </summary>
	private bool _gameLoaded;
	private ITrackService _tracker;
	/// <summary>
	/// Pending crash flag; cleared when the crash stat is sent, so the stat goes out once.
	/// </summary>
	private bool _lastSessionCrashed;

	/// <summary>
	/// Experiment names already reported as using a default value, so each name is reported once
	/// for the lifetime of this component.
	/// </summary>
	private HashSet<string> _experimentsUsedDefault;

	/// <summary>
	/// Parsed sample-rate rules ordered longest pattern first; null means they must be rebuilt from
	/// the settings on the next lookup.
	/// </summary>
	private List<SampleRateEntry> sampleRates;

	/// <summary>
	/// Cached device identifier shared by visit, association and session records; a pending Android
	/// id fetch may overwrite it later.
	/// </summary>
	private string deviceId;

	private bool _initialized;

	private bool _handlersRegistered;

	/// <summary>
	/// Static, so the load-time stat is sent once per process even if a new StatManager is created.
	/// </summary>
	private static bool sbHasTrackedLoadTime;

	/// <summary>
	/// Frame-rate probe state: whether a measurement window is open, the time left in it, the
	/// summed per-frame rates and the number of frames summed.
	/// </summary>
	private bool fpsEnabled;
	private float fpsTimeleft;
	private float fpsAccum;
	private int fpsFrames;

	/// <summary>
	/// A sample-rate rule: a case-insensitive prefix of the dotted track name and the rate applied
	/// when it matches, clamped to 0..1 when it is used.
	/// </summary>
	private struct SampleRateEntry
	{
		public string Pattern;
		public float SampleRate;
	}

	/// <summary>
	/// The engine constructs the component, and the instance is published here, before Awake runs,
	/// when the runtime type is exactly StatManager.
	/// </summary>
	public StatManager()
	{
		if (GetType() == typeof(StatManager))
		{
			Instance = this;
		}
	}

	/// <summary>
	/// Looked up lazily from the package manager on each access until it is non-null. Every Track
	/// method returns early while it is null, so stats raised before the service exists are dropped
	/// rather than queued.
	/// </summary>
	public ITrackService Tracker
	{
		get
		{
			if (_tracker == null)
				_tracker = ZDKPackageManager.TrackService;

			return _tracker;
		}
	}

	// Last timestamp recorded in the user blob.
	private DateTime _lastSessionStartDateTime = DateTime.MinValue;

	/// <summary>
	/// Time session-start stats were last let through the cooldown. It is saved in the blob, so the
	/// cooldown also spans app restarts.
	/// </summary>
	public DateTime LastSessionStartStatDateTime { get; private set; }

	/// <summary>
	/// Per-currency count of purchased units not yet spent. TrackEconomy adds to it on paid credits
	/// and draws spends from it first to label them paid, mixed or free.
	/// </summary>
	private Dictionary<string, int> currencyPurchased = new Dictionary<string, int>();
	/// <summary>
	/// Number of sessions started on the calendar date of the last recorded session start.
	/// </summary>
	private int _sessionCountToday = kDefaultSessionCount;
	/// <summary>
	/// Start time for each performance key, written by InitTrackPerf and consumed by
	/// CompleteTrackPerf.
	/// </summary>
	private Dictionary<string, DateTime> _trackPerf = new Dictionary<string, DateTime>();

	public int SessionCountToday
	{
		get { return _sessionCountToday; }
	}

	/// <summary>
	/// True unless the current session start passed the cooldown; handlers that run later in the
	/// session check it before sending session-start snapshots such as friend counts and
	/// leaderboard rank.
	/// </summary>
	public bool SkipSessionStartStats { get; private set; }

	/// <summary>
	/// Raised at the end of every TrackSession call; pause is true for a session end and false for
	/// a start.
	/// </summary>
	public static event StatSessionEventHandler OnStatSessionEvent;

	public delegate void StatSessionEventHandler(bool pause, int sessionsToday);

	/// <summary>
	/// The event is invoked only when it has subscribers, so raising it with none attached does
	/// nothing.
	/// </summary>
	public static void RaiseStatSessionEvent(bool pause, int sessionsToday)
	{
		if (OnStatSessionEvent != null)
		{
			OnStatSessionEvent(pause, sessionsToday);
		}
	}

	#region Unity
	/// <summary>
	/// The startup initializer is queued with the startup manager, keyed to the ZDK initializer
	/// type; the component then joins the user blob and attaches the load and authentication hooks,
	/// while the gameplay hooks wait until HandleGameDidLoad.
	/// </summary>
	public void Awake()
	{
		SVStartupManager.AddInitializer(StartupInitializer, typeof(SVZDKInitializer));

		_experimentsUsedDefault = new HashSet<string>();

		// Registering here is what makes the blob save and restore callbacks run for this
		// component.
		SVGameManager.Instance.RegisterComponentForUserBlob(this);

		SVEntityChunkManager.LoadAddedEntitiesComplete += HandleLoadAddedEntitiesComplete;
		SVEngineNotifications.GameDidLoad += HandleGameDidLoad;
		SVEngineNotifications.Authenticate += HandleAuthenticate;

		WellezoMiSocialFacebook.FacebookLoginAttempted += OnFBLoginAttempted;

		// get the special cost currency names
		kPearlNames = GameProtoDatabase.GetSpecialCostCurrencyNames();
	}

	/// <summary>
	/// Runs as a startup step and finishes in a single step. If no tracking service exists yet,
	/// nothing is hooked, the frame-rate probe never starts and _initialized stays false.
	/// </summary>
	IEnumerator StartupInitializer()
	{
		if (Tracker != null)
		{
			RegisterHandlersPreGameLoad();

			StartCoroutine(ScheduleFPS());

			_initialized = true;

			// Milestones recorded before this point are sent first, then the component subscribes
			// for later ones, so both earlier and later milestones reach the tracker.
			LogTimerStats();

			ZDKPackageManager.Analytics.AnalyticsService.OnAppStarted();
		}

		yield break;
	}

	private void LogTimerStats()
	{
		SVTimers.ForAllMilestones(OnAllMilestones);
		SVTimers.OnTimerMilestone += OnTimerMilestone;
	}

	/// <summary>
	/// Forwards a live timer milestone with its three taxonomy levels and numeric value.
	/// </summary>
	private void OnTimerMilestone(string arg1, string arg2, string arg3, int arg4)
	{
		TrackCount(arg1, arg2, arg3, arg4);
	}

	/// <summary>
	/// Startup milestones are sent with kingdom startup and the elapsed value as the count.
	/// </summary>
	private void OnAllMilestones(string what, int dt)
	{
		TrackCount(what, "startup", dt);
	}

	/// <summary>
	/// Drives the frame-rate probe every frame; it does nothing while no measurement window is
	/// open.
	/// </summary>
	private void Update()
	{
		UpdateFPS();
	}

	/// <summary>
	/// Only system-message stats are hooked before the game loads, so upgrade prompts shown during
	/// loading are still counted.
	/// </summary>
	private void RegisterHandlersPreGameLoad()
	{
		SVSystemMessageManager.OnSystemMessageEvent += SystemMessageEvent;
	}

	/// <summary>
	/// Subscribes the gameplay handlers; HandleGameDidLoad calls this once, and OnDestroy removes
	/// these subscriptions.
	/// </summary>
	private void RegisterHandlers()
	{
		SVExperimentManagerBase.OnNewExperimentOverrides += OnExperimentsChanged;

		// Both experiment notifications only discard the cached sample rates, so the next stat
		// re-reads the StatSampleRates setting with any new overrides.
		EosManager.Instance.ExperimentsInitialized += OnExperimentsChanged;
		SVLevelManager.LevelUp += LevelUpHandler;
		SVEngineNotifications.QuestEvent += HandleSVEngineNotificationsQuestEvent;
		SVEngineNotifications.QuestCompleteEvent += QuestCompleteHandler;
		SVEngineNotifications.QuestTaskCompleteEvent += QuestTaskCompleteHandler;
		SVGameNotifications.AdventureEvent += AdventureEventHandler;
		RuinBehavior.AdventureAwardCollected += AdventureAwardCollectedHandler;
		SVGameNotifications.UnlockHero += UnlockHeroHandler;
		FarmSceneItemCell.OnAdventureItemBuyout += AdventureItemBuyoutHandler;
		MillStage.OnObjectWaitFastFinish += ObjectWaitFastFinishHandler;
		ObjectWaitStage.OnObjectWaitFastFinish += ObjectWaitFastFinishHandler;
		TimeConstructionStage.OnFastFinish += TimeConstructionFastFinishHandler;
		FarmSceneFastFinish.OnAdventureFastFinish += AdventureFastFinishHandler;
		LandExpansionToaster.OnLandCrownBuyout += LandCrownBuyoutHandler;
		SVGameNotifications.OnStorageUpgradeItemBuyout += StorageBuildingRequirementBuyoutHandler;
		OrderboardManager.OrderBuythrough += OrderBuythroughHandler;
		OrderboardManager.OrderSetBuythrough += WholesaleOrderBuythroughHandler;
		OrderboardManager.SkipBuythrough += OrderboardSkipHandler;
		OrderboardManager.TimeExtend += OrderboardTimeExtendHandler;
		AbstractOrderboard.OrderFilled += OrderFilledHandler;
		MarketController.OnMarketItemCrownBuyout += MarketItemCrownBuyoutHandler;
		Market.OnMarketInit += MarketInitHandler;
		MarketController.OnMarketItemStartPlace += MarketItemStartPlaceHandler;
		MarketController.OnMarketItemPlaceEvent += MarketItemPlaceEventHandler;
		MarketController.OnMarketItemCrownBuyoutCancel += MarketItemCrownBuyoutCancelHandler;
		CraftingEventV2PurchaseManager.OnTimeGateBuyThrough += EventPhaseTimeGateBuyThroughHandler;
		QuestLog.OnQuestLogOpen += QuestLogOpenHandler;
		QuestLog.OnQuestOpen += QuestOpenHandler;
		QuestStatusDialogCell.OnTaskBuyout += TaskBuyoutHandler;
		TreasureChestController.OnRewardsApplied += TreasureRewardsAppliedHandler;
		SVGameNotifications.MarketBuyComplete += MarketBuyCompleteHandler;
		CraftingManager.OnCraftingFastFinish += CraftingFastFinishHandler;
		CraftingManager.OnCraftRequirementsBuyout += CraftRequirementsBuyoutHandler;
		WorkshopCollect.CraftingFinished += CraftingFinishedHandler;
		LandExpansionToaster.OnView += LandExpansionToasterViewHandler;
		LandExpansionManager.OnViewAdjacentWarn += ViewAdjacentWarnHandler;
		IAPv2Dialog.OnViewPage += ViewIAPPageHandler;
		IAPPage.OnPackagePurchaseRequest += PackagePurchaseRequestHandler;
		SVGameManager.CheatDetected += CheatHandler;
		PushNotificationManager.OnPushNotificationSent += PushNotificationSentHandler;
		WellezoUnityCallbacks.OnLocalNotificationReceived += LocalNotificationReceivedHandler;
		WellezoUnityCallbacks.OnPushNotificationReceived += PushNotificationReceivedHandler;
		SVEngineNotifications.PlacementDone += EntityMoveHandler;
		SVEngineNotifications.EntityStored += EntityStoredHandler;
		SVEngineNotifications.EntityUnstored += EntityUnstoredHandler;
		SVEngineNotifications.EntitySell += EntitySellHandler;
		CraftingDialog.CraftingViewDialog += CraftingViewDialogHandler;
		WorkshopCollect.CraftingViewFastFinish += CraftingViewSpeedupHandler;
		CraftingManager.CraftingJobAdded += CraftingJobAddedHandler;
		CraftingManager.CraftingJobCollected += CraftingJobCollectedHandler;
		MillStage.ObjectWaitStarted += ObjectWaitStartedHandler;
		MillStage.ObjectWaitViewFastFinish += ObjectWaitViewFastFinishHandler;
		MillStage.Collect += ObjectTapStageCollectHandler;
		GenericCropStage.OnObjectWaitFastFinish += ObjectWaitFastFinishHandler;
		GenericCropStage.ObjectWaitStarted += ObjectWaitStartedHandler;
		GenericCropStage.ObjectWaitViewFastFinish += ObjectWaitViewFastFinishHandler;
		GenericCropStage.Collect += ObjectTapStageCollectHandler;
		ObjectWaitStage.ObjectWaitStarted += ObjectWaitStartedHandler;
		ObjectWaitStage.ObjectWaitViewFastFinish += ObjectWaitViewFastFinishHandler;
		SVQuestManager.RewardGrant += OnQuestRewardGrantHandler;
		RuinBehavior.AdventureUnlock += AdventureUnlockHandler;
		RuinBehavior.AdventureViewDialog += AdventureViewDialogHandler;
		FarmSceneFastFinish.AdventureViewSpeedup += AdventureViewSpeedupHandler;
		OpenAllianceDialogOnTap.OpenAllianceDialog += AllianceViewEmbassyHandler;
		OpenAllianceDialogOnTap.CloseAllianceDialog += AllianceCloseEmbassyHandler;
		AllianceManager.AllianceRebuild += AllianceRebuildHandler;
		AllianceManager.AllianceSearch += AllianceSearchHandler;
		AllianceManager.AllianceRequestJoin += AllianceRequestJoinHandler;
		AllianceManager.AllianceRejectedJoin += AllianceRejectedJoinHandler;
		AllianceManager.AllianceJoin += AllianceJoinHandler;
		AllianceManager.AllianceCreate += AllianceCreateHandler;
		AllianceManager.AllianceQuit += AllianceQuitHandler;
		AllianceManager.AllianceAcceptMember += AllianceAcceptMemberHandler;
		AllianceManager.AlliancePromoteMember += AlliancePromoteMemberHandler;
		AllianceManager.AllianceEjectMember += AllianceEjectMemberHandler;
		AllianceManager.AllianceLendHero += AllianceLendHeroHandler;
		AllianceManager.AllianceSendChat += AllianceSendChatHandler;
		AllianceManager.AllianceRequestHero += AllianceRequestHeroHandler;
		AllianceManager.AllianceClearHero += AllianceClearHeroHandler;
		SVGameNotifications.OpenStorageUI += StorageOpenDialogHandler;
		StorageUpgradeDialog.OpenDialog += StorageOpenUpgradeDialogHandler;
		SVGameNotifications.StorageUpgrade += StorageUpgradeHandler;
		SVGameNotifications.TradingBuyItemWithAmount += TradingBuyItemWithAmountHandler;
		SVGameNotifications.TradingSellItem += TradingSellItemHandler;
		SVGameNotifications.TradingCollectSale += TradingCollectSaleHandler;
		SVGameNotifications.TradingExtraSlotsSpend += TradingExtraSlotsSpendHandler;
		SVGameNotifications.TradingExtraSlotsMoreInfo += TradingExtraSlotsMoreInfoHandler;
		ExperimentManager.OnDefaultExperimentValueUsed += DefaultExperimentValueUsedHandler;
		WellezoMiSocialFacebook.FacebookLoginError += OnFacebookLoginError;
		SocialManager.OnLoginWaitDialogClose += OnLoginWaitDialogClose;
		SVGameNotifications.StartClearDebris += HandleSVGameNotificationsStartClearDebris;
		SVGameNotifications.ClearDebris += HandleSVGameNotificationsClearDebris;
		SVGameNotifications.ClearingPartUsed += HandleSVGameNotificationsClearingPartUsed;
		SVGameNotifications.OnStorageDeleteResource += HandleStorageDeleteResource;
		SVEngineNotifications.ResourceChanged += OnResourceChanged;
		// Both the loaded and changed notifications refresh the inventory-gain item list.
		SVZRuntime.ZRuntimeLoaded += OnZRuntimeChanged;
		SVZRuntime.ZRuntimeChanged += OnZRuntimeChanged;
		SVEngineNotifications.InventoryCurrencyChangedEvent += InventoryCurrencyChangedHandler;
		SVEngineNotifications.InventoryCurrencyClampedEvent += InventoryCurrencyClampedHandler;
		LandExpansionManager.OnDoobersSpawned += LandExpansionDoobersSpawnedHandler;
		LandExpansionManager.OnExpansionPurchased += LandExpansionCoinPurchasedHandler;
		SVGameNotifications.BuildingConstructionComplete += BuildingConstructionCompletedHandler;
		SVEngineNotifications.StoryPostedEvent += StoryPostedHandler;
		NetStatus.ConnectionEvent += OnConnectionChange;
		SVEngineNotifications.FriendsDataUpdated += OnFriendsDataUpdated;
		SVGameManager.DidHitBlobLoadLimit += OnDidHitBlobLoadLimit;
		SVEngineNotifications.AchievementCompleted += OnAchievementCompleted;

		//Register for Social Event Callbacks
		LighthouseMerchantDialog.OnLighthouseMerchantAllOrdersComplete += OnLighthouseMerchantAllOrdersCompleteHandler;
		WellezoUsersession.PlayerIDChanged += OnPlayerIDChanged;
		SocialHelpManager.HelpRequested += SocialHelpRequestedHandler;
		SocialHelpManager.HelpFulfilled += SocialHelpFulfilledHandler;
		SocialHelpManager.ThanksSent += SocialHelpThanksSent;
		SVGameManager.VisitModeChanged += SocialHelpVisitChanged;
		SVEngineNotifications.FirstTimeIntroViewed += FirstTimeIntroViewed;
		// A second level-up subscription: LevelUpHandler sends the milestone and unlock stats,
		// while OnLevelUp sends the wallet snapshots; both run on every level-up.
		SVLevelManager.LevelUp += OnLevelUp;
		PrizeBoxV2Manager.PrizeGranted += OnPrizeBoxPrizeGranted;
		GameOfChanceModel.RewardGrantedForModel += OnGameOfChanceRewardGranted;
		WeeklyChallengeEventV2Manager.OnRewardCollected += OnWeeklyChallengeEventRewardCollected;


		LeaderboardManager.OnLeaderboardsInitialized += LeaderboardManager_OnLeaderboardsInitialized;
	}
	
	/// <summary>
	/// Removes the subscriptions made in Awake, StartupInitializer and RegisterHandlers; removing a
	/// handler that was never added has no effect, so this also works when the game never loaded.
	/// The frame-rate coroutine stops with the component.
	/// </summary>
	private void OnDestroy()
	{
		SVExperimentManagerBase.OnNewExperimentOverrides -= OnExperimentsChanged;
		EosManager.Instance.ExperimentsInitialized -= OnExperimentsChanged;
			
		SVTimers.OnTimerMilestone -= OnTimerMilestone;
		SVSystemMessageManager.OnSystemMessageEvent -= SystemMessageEvent;
		WellezoMiSocialFacebook.FacebookLoginAttempted -= OnFBLoginAttempted;
		SVEntityChunkManager.LoadAddedEntitiesComplete -= HandleLoadAddedEntitiesComplete;
		SVEngineNotifications.GameDidLoad -= HandleGameDidLoad;
		SVEngineNotifications.Authenticate -= HandleAuthenticate;
		SVLevelManager.LevelUp -= LevelUpHandler;
		SVEngineNotifications.QuestEvent -= HandleSVEngineNotificationsQuestEvent;
		SVEngineNotifications.QuestCompleteEvent -= QuestCompleteHandler;
		SVEngineNotifications.QuestTaskCompleteEvent -= QuestTaskCompleteHandler;
		SVGameNotifications.AdventureEvent -= AdventureEventHandler;
		RuinBehavior.AdventureAwardCollected -= AdventureAwardCollectedHandler;
		SVGameNotifications.UnlockHero -= UnlockHeroHandler;
		FarmSceneItemCell.OnAdventureItemBuyout -= AdventureItemBuyoutHandler;
		MillStage.OnObjectWaitFastFinish -= ObjectWaitFastFinishHandler;
		ObjectWaitStage.OnObjectWaitFastFinish -= ObjectWaitFastFinishHandler;
		TimeConstructionStage.OnFastFinish -= TimeConstructionFastFinishHandler;
		FarmSceneFastFinish.OnAdventureFastFinish -= AdventureFastFinishHandler;
		LandExpansionToaster.OnLandCrownBuyout -= LandCrownBuyoutHandler;
		SVGameNotifications.OnStorageUpgradeItemBuyout -= StorageBuildingRequirementBuyoutHandler;
		OrderboardManager.OrderBuythrough -= OrderBuythroughHandler;
		OrderboardManager.OrderSetBuythrough -= WholesaleOrderBuythroughHandler;
		OrderboardManager.SkipBuythrough -= OrderboardSkipHandler;
		OrderboardManager.TimeExtend -= OrderboardTimeExtendHandler;
		AbstractOrderboard.OrderFilled -= OrderFilledHandler;
		MarketController.OnMarketItemCrownBuyout -= MarketItemCrownBuyoutHandler;
		Market.OnMarketInit -= MarketInitHandler;
		MarketController.OnMarketItemStartPlace -= MarketItemStartPlaceHandler;
		MarketController.OnMarketItemPlaceEvent -= MarketItemPlaceEventHandler;
		MarketController.OnMarketItemCrownBuyoutCancel -= MarketItemCrownBuyoutCancelHandler;
		CraftingEventV2PurchaseManager.OnTimeGateBuyThrough -= EventPhaseTimeGateBuyThroughHandler;
		QuestLog.OnQuestLogOpen -= QuestLogOpenHandler;
		QuestLog.OnQuestOpen -= QuestOpenHandler;
		QuestStatusDialogCell.OnTaskBuyout -= TaskBuyoutHandler;
		TreasureChestController.OnRewardsApplied -= TreasureRewardsAppliedHandler;
		SVGameNotifications.MarketBuyComplete -= MarketBuyCompleteHandler;
		CraftingManager.OnCraftingFastFinish -= CraftingFastFinishHandler;
		CraftingManager.OnCraftRequirementsBuyout -= CraftRequirementsBuyoutHandler;
		WorkshopCollect.CraftingFinished -= CraftingFinishedHandler;
		LandExpansionToaster.OnView -= LandExpansionToasterViewHandler;
		LandExpansionManager.OnViewAdjacentWarn -= ViewAdjacentWarnHandler;
		IAPv2Dialog.OnViewPage -= ViewIAPPageHandler;
		IAPPage.OnPackagePurchaseRequest -= PackagePurchaseRequestHandler;
		PushNotificationManager.OnPushNotificationSent -= PushNotificationSentHandler;
		WellezoUnityCallbacks.OnLocalNotificationReceived -= LocalNotificationReceivedHandler;
		WellezoUnityCallbacks.OnPushNotificationReceived -= PushNotificationReceivedHandler;
		SVEngineNotifications.PlacementDone -= EntityMoveHandler;
		SVEngineNotifications.EntityStored -= EntityStoredHandler;
		SVEngineNotifications.EntityUnstored -= EntityUnstoredHandler;
		SVEngineNotifications.EntitySell -= EntitySellHandler;
		CraftingDialog.CraftingViewDialog -= CraftingViewDialogHandler;
		WorkshopCollect.CraftingViewFastFinish -= CraftingViewSpeedupHandler;
		CraftingManager.CraftingJobAdded -= CraftingJobAddedHandler;
		CraftingManager.CraftingJobCollected -= CraftingJobCollectedHandler;
		MillStage.ObjectWaitStarted -= ObjectWaitStartedHandler;
		MillStage.ObjectWaitViewFastFinish -= ObjectWaitViewFastFinishHandler;
		MillStage.Collect -= ObjectTapStageCollectHandler;
		GenericCropStage.OnObjectWaitFastFinish -= ObjectWaitFastFinishHandler;
		GenericCropStage.ObjectWaitStarted -= ObjectWaitStartedHandler;
		GenericCropStage.ObjectWaitViewFastFinish -= ObjectWaitViewFastFinishHandler;
		GenericCropStage.Collect -= ObjectTapStageCollectHandler;
		ObjectWaitStage.ObjectWaitStarted -= ObjectWaitStartedHandler;
		ObjectWaitStage.ObjectWaitViewFastFinish -= ObjectWaitViewFastFinishHandler;
		SVQuestManager.RewardGrant -= OnQuestRewardGrantHandler;
		RuinBehavior.AdventureUnlock -= AdventureUnlockHandler;
		RuinBehavior.AdventureViewDialog -= AdventureViewDialogHandler;
		FarmSceneFastFinish.AdventureViewSpeedup -= AdventureViewSpeedupHandler;
		OpenAllianceDialogOnTap.OpenAllianceDialog -= AllianceViewEmbassyHandler;
		OpenAllianceDialogOnTap.CloseAllianceDialog -= AllianceCloseEmbassyHandler;
		AllianceManager.AllianceRebuild -= AllianceRebuildHandler;
		AllianceManager.AllianceSearch -= AllianceSearchHandler;
		AllianceManager.AllianceRequestJoin -= AllianceRequestJoinHandler;
		AllianceManager.AllianceRejectedJoin -= AllianceRejectedJoinHandler;
		AllianceManager.AllianceJoin -= AllianceJoinHandler;
		AllianceManager.AllianceCreate -= AllianceCreateHandler;
		AllianceManager.AllianceQuit -= AllianceQuitHandler;
		AllianceManager.AllianceAcceptMember -= AllianceAcceptMemberHandler;
		AllianceManager.AlliancePromoteMember -= AlliancePromoteMemberHandler;
		AllianceManager.AllianceEjectMember -= AllianceEjectMemberHandler;
		AllianceManager.AllianceLendHero -= AllianceLendHeroHandler;
		AllianceManager.AllianceSendChat -= AllianceSendChatHandler;
		AllianceManager.AllianceRequestHero -= AllianceRequestHeroHandler;
		AllianceManager.AllianceClearHero -= AllianceClearHeroHandler;
		SVGameNotifications.OpenStorageUI -= StorageOpenDialogHandler;
		StorageUpgradeDialog.OpenDialog -= StorageOpenUpgradeDialogHandler;
		SVGameNotifications.StorageUpgrade -= StorageUpgradeHandler;
		SVGameNotifications.TradingBuyItemWithAmount -= TradingBuyItemWithAmountHandler;
		SVGameNotifications.TradingSellItem -= TradingSellItemHandler;
		SVGameNotifications.TradingCollectSale -= TradingCollectSaleHandler;
		SVGameNotifications.TradingExtraSlotsSpend -= TradingExtraSlotsSpendHandler;
		SVGameNotifications.TradingExtraSlotsMoreInfo -= TradingExtraSlotsMoreInfoHandler;
		ExperimentManager.OnDefaultExperimentValueUsed -= DefaultExperimentValueUsedHandler;
		WellezoMiSocialFacebook.FacebookLoginError -= OnFacebookLoginError;
		SocialManager.OnLoginWaitDialogClose -= OnLoginWaitDialogClose;
		SVGameNotifications.StartClearDebris -= HandleSVGameNotificationsStartClearDebris;
		SVGameNotifications.ClearDebris -= HandleSVGameNotificationsClearDebris;
		SVGameNotifications.ClearingPartUsed -= HandleSVGameNotificationsClearingPartUsed;
		SVGameNotifications.OnStorageDeleteResource -= HandleStorageDeleteResource;
		SVEngineNotifications.ResourceChanged -= OnResourceChanged;
		SVZRuntime.ZRuntimeLoaded -= OnZRuntimeChanged;
		SVZRuntime.ZRuntimeChanged -= OnZRuntimeChanged;
		SVEngineNotifications.InventoryCurrencyChangedEvent -= InventoryCurrencyChangedHandler;
		SVEngineNotifications.InventoryCurrencyClampedEvent -= InventoryCurrencyClampedHandler;
		LandExpansionManager.OnDoobersSpawned -= LandExpansionDoobersSpawnedHandler;
		LandExpansionManager.OnExpansionPurchased -= LandExpansionCoinPurchasedHandler;
		SVGameNotifications.BuildingConstructionComplete -= BuildingConstructionCompletedHandler;
		SVEngineNotifications.StoryPostedEvent -= StoryPostedHandler;
		NetStatus.ConnectionEvent -= OnConnectionChange;
		SVEngineNotifications.FriendsDataUpdated -= OnFriendsDataUpdated;
		SVGameManager.DidHitBlobLoadLimit -= OnDidHitBlobLoadLimit;
		SVEngineNotifications.AchievementCompleted -= OnAchievementCompleted;
		SVGameManager.CheatDetected -= CheatHandler;

		//Deregister for Social Event Callbacks
		LighthouseMerchantDialog.OnLighthouseMerchantAllOrdersComplete -= OnLighthouseMerchantAllOrdersCompleteHandler;
		WellezoUsersession.PlayerIDChanged -= OnPlayerIDChanged;
		SocialHelpManager.HelpRequested -= SocialHelpRequestedHandler;
		SocialHelpManager.HelpFulfilled -= SocialHelpFulfilledHandler;
		SocialHelpManager.ThanksSent -= SocialHelpThanksSent;
		SVGameManager.VisitModeChanged -= SocialHelpVisitChanged;
		SVEngineNotifications.FirstTimeIntroViewed -= FirstTimeIntroViewed;
		SVLevelManager.LevelUp -= OnLevelUp;
		PrizeBoxV2Manager.PrizeGranted -= OnPrizeBoxPrizeGranted;
		GameOfChanceModel.RewardGrantedForModel -= OnGameOfChanceRewardGranted;
		WeeklyChallengeEventV2Manager.OnRewardCollected -= OnWeeklyChallengeEventRewardCollected;
		LeaderboardManager.OnLeaderboardsInitialized -= LeaderboardManager_OnLeaderboardsInitialized;

		Instance = null;

	}
	#endregion
	
	
	/// <summary>
	/// Dropping the cache makes RefreshSampleRatesIfNecessary rebuild it on the next stat.
	/// </summary>
	private void OnExperimentsChanged()
	{
		sampleRates = null;
	}
	
	/// <summary>
	/// Records that the previous run crashed. If the game is already loaded the stat is sent now;
	/// otherwise HandleLoadAddedEntitiesComplete sends it through OnLastSessionCrash.
	/// </summary>
	void MarkPreviousSessionCrashed(string msg)
	{
		_lastSessionCrashed = true;
		if(_gameLoaded)
			OnLastSessionCrash();
	}
	
	/// <summary>
	/// Runs on every game load: sends the load time once per process, registers the gameplay
	/// handlers once, and logs a device launch association every time.
	/// </summary>
	void HandleGameDidLoad()
	{
		const string emptyValue = "_";
		if(!sbHasTrackedLoadTime)
		{
			// Load time is Time.time, in seconds since startup, minus the intro sequence length,
			// truncated to int; for example 42.8 s total with a 10.5 s intro gives 32.
			TrackCount(
				"performance",
				"load_time",
				"load_screen",
				"total_time",
				emptyValue,
				WellezoConstants.GameSkuVersion,
				(int)(Time.time - FirstTimeIntroSequence.introDuration));

			sbHasTrackedLoadTime = true;
		}

		// Most handlers are attached only after the game has loaded, so gameplay events fired
		// during loading are not tracked. They are attached on the first load only, so repeated
		// loads do not add duplicate subscriptions.
		if (!_handlersRegistered)
		{
			_handlersRegistered = true;
			RegisterHandlers();
		}

		// Logged against the device id; TrackAssociateInternal drops it if no session exists yet.
		TrackAssociateWithDeviceId("device_launch");
	}

	/// <summary>
	/// Entity loading finishing outside visit mode marks the session as started. It sends any
	/// pending crash stat, then the session start, then a device start association, in that order.
	/// </summary>
	void HandleLoadAddedEntitiesComplete()
	{
		//we don't want to try to search for an entity gameObject when in visit mode
		//because the gameobject will not have been loaded yet
		if(SVGameManager.VisitMode){
			return;
		}
		
		// Set before TrackSession, so later pause and resume events are tracked.
		_gameLoaded = true;
		OnLastSessionCrash();
		TrackSession(SessionTrackState.session_start);
		TrackAssociateWithDeviceId("device_start");
	}

	/// <summary>
	/// Unity calls this on pause and resume; nothing is tracked until the first full load has
	/// completed.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if(_gameLoaded)
		{
			if(pause)
			{
				TrackSession(SessionTrackState.session_end);

				// An immediate attempt to save the queued stats may fail if the network connection has been lost. Rather
				// than wait until the familiar retry timeout for the save to be attempted again, do so every time the
				// app leaves the foreground (e.g. either because of resignActive or didEnterBackground). Do not fully
				// retry the save, though, if the device is offline since the device cannot go online while in the
				// background.
				DapiClientV2.Singleton.SaveQueuedStatsToNonvolatileStorage(!NetStatus.IsOnline());
			}
			else
			{
				TrackSession(SessionTrackState.session_start);
			}
		}
	}

	/// <summary>
	/// Member names are converted to strings and sent as stat values, so renaming a member changes
	/// the reported taxonomy.
	/// </summary>
	public enum SessionTrackState
	{
		session_start,
		session_end,
	}
	
	/// <summary>
	/// Lowercases each non-null level so stats that differ only in case aggregate together; null
	/// levels stay null.
	/// </summary>
	private Taxonomy GetFormattedTaxonomy(string kingdom = null, string phylum = null, string classValue = null, string family = null, string genus = null)
	{	
		if(kingdom != null) kingdom = kingdom.ToLower();
		if(phylum != null) phylum = phylum.ToLower();
		if(classValue != null) classValue = classValue.ToLower();
		if(family != null) family = family.ToLower();
		if(genus != null) genus = genus.ToLower();
		
		return new Taxonomy(kingdom, phylum, classValue, family, genus);
	}
	
	public static Zid[] LongListToZidArray(List<long> longZidList)
	{		
		return LongListToZidList(longZidList).ToArray();
	}
	
	/// <summary>
	/// Converts each numeric id to a Zid through its invariant string form, so 12345 becomes a Zid
	/// built from "12345"; a null list throws when it is enumerated.
	/// </summary>
	public static List<Zid> LongListToZidList(List<long> longZidList)
	{			
		List<Zid> formattedZids = new List<Zid>();
		foreach (long zid in longZidList)
		{
			formattedZids.Add(new Zid( WellezoConvert.ToStringInvariant(zid) ));
		}
		return formattedZids;
	}
	
	/// <summary>
	/// Convenience overloads: each forwards to the full TrackCount with the missing levels null and
	/// no client-side rate, so the configured setting decides the sample rate.
	/// </summary>
	public void TrackCount(string counter, string kingdom, int val)
	{
		TrackCount(counter, kingdom, null, null, null, null, val, null);
	}

	public void TrackCount(string counter, string kingdom, string phylum, int val)
	{
		TrackCount(counter, kingdom, phylum, null, null, null, val, null);
	}

	public void TrackCount(string counter, string kingdom, string phylum, string classValue, int val)
	{
		TrackCount(counter, kingdom, phylum, classValue, null, null, val, null);
	}
	
	public void TrackCount(string category, string kingdom, string phylum, string klass, string family, int eventCount)
	{
		TrackCount(category, kingdom, phylum, klass, family, null, eventCount, null);
	}

	public void TrackCount(string counter, string kingdom, string phylum, string classValue, string family, string genus, int val)
	{
		TrackCount(counter, kingdom, phylum, classValue, family, genus, val, null);
	}

	/// <summary>
	/// Without a value argument, one occurrence is counted.
	/// </summary>
	public void TrackCount(string counter, string kingdom, string phylum, string classValue, string family = null, string genus = null)
	{
		TrackCount(counter, kingdom, phylum, classValue, family, genus, 1, null);
	}
	
	/// <summary>
	/// Starts or restarts the timer for a key, in UTC; calling it again for the same key replaces
	/// the earlier start.
	/// </summary>
	public void InitTrackPerf(string kingdom)
	{
		if(kingdom == null)
			return;

		if(_trackPerf.ContainsKey(kingdom))
			_trackPerf[kingdom] = SVDateTime.Now.ToUniversalTime();
		else
			_trackPerf.Add(kingdom, SVDateTime.Now.ToUniversalTime());
	}
	
	/// <summary>
	/// Sends the milliseconds elapsed since InitTrackPerf as a performance count under the key,
	/// then forgets the key; without a matching start nothing is sent. For example, started at
	/// 12:00:00.000 and completed at 12:00:02.350 gives 2350.
	/// </summary>
	public void CompleteTrackPerf(string kingdom)
	{
		if(kingdom == null)
			return;

		if(_trackPerf.ContainsKey(kingdom))
		{
			// we need to force a time update for events that are going to be used here
			SVDateTime.UpdateNow();
			DateTime now = SVDateTime.Now.ToUniversalTime();
			TimeSpan elapsedTime = now.Subtract(_trackPerf[kingdom]);
			TrackCount("performance", kingdom, (int)elapsedTime.TotalMilliseconds);
			_trackPerf.Remove(kingdom);
		}
	}
	
	/// <summary>
	/// All counts end here: the taxonomy is lowercased, a sample rate is chosen, and the value is
	/// scaled by the rate's inverse so that sampled totals estimate the unsampled ones.
	/// </summary>
	public void TrackCount(string counter, string kingdom, string phylum, string classValue, string family, string genus, int val, float? clientSideSampleRate)
	{
		if(Tracker == null)
			return;
		
        Taxonomy formattedTax = GetFormattedTaxonomy(kingdom, phylum, classValue, family, genus);

        // The lookup key is logCount followed by the counter and the lowercased levels, joined
        // with dots.
        float rate = GetSampleRate(clientSideSampleRate, "logCount", counter, formattedTax.Kingdom, formattedTax.Phylum, formattedTax.Class, formattedTax.Family, formattedTax.Genus);
        // Scaling compensates for sampling: rate 0.25 with val 3 gives RoundToInt(12) = 12. Rates
        // at or below 0.0001 leave val unscaled, which also avoids dividing by a rate of 0.
        if(rate > 0.0001f)
        {
            val = Mathf.RoundToInt(val / rate);
        }

		Tracker.LogCount(counter, val, formattedTax, null, true, rate);
	}
	
	public void TrackMessage(List<long> zidList, string channel, string status, string category, string subcategory, string creative, string genus)
	{
		TrackMessage(zidList, channel, status, category, subcategory, creative, genus, null);
	}

	/// <summary>
	/// Category, subcategory, creative and genus map to kingdom, phylum, class and genus, and
	/// family is left empty. Status is lowercased separately because it is not part of the
	/// taxonomy.
	/// </summary>
	public void TrackMessage(List<long> zidList, string channel, string status, string category, string subcategory, string creative, string genus, long? triggerTimeSeconds)
	{
		if(Tracker == null)
			return;
		
		if(status != null) status = status.ToLower();
		
		Taxonomy formattedTax = GetFormattedTaxonomy(category, subcategory, creative, null, genus);
		
        Tracker.LogMessage(LongListToZidArray(zidList), channel, status: status, taxonomy: formattedTax);
	}

	/// <summary>
	/// Both milestone name and value are lowercased, so ftue_step_start_Q1 is reported as
	/// ftue_step_start_q1.
	/// </summary>
	public void TrackMilestone(string milestone, string value)
	{
		if(Tracker == null)
			return;
		
		if(milestone != null) milestone = milestone.ToLower();
		if(value != null) value = value.ToLower();

		Tracker.LogMilestone(milestone, value);
	}

	/// <summary>
	/// Logs a currency or item movement. The sign of amount comes from kingdom alone: outflow makes
	/// it negative and anything else positive, so callers passing either amount or -amount get the
	/// same record. Zero amounts are dropped.
	/// </summary>
	public void TrackEconomy(int amount, string currency, string kingdom, string phylum, string classValue = null, string family = null, string genus = null)
	{		
		if(Tracker == null)
			return;
		if(amount == 0)
			return;
		amount = (kingdom == "outflow" ? -Math.Abs(amount) : Math.Abs(amount));
		string spendType = null;
	
		int purchased = 0;
		int free = 0;
		int balance = 0;

		// Only real currencies get a paid or free label and a balance; other items keep a balance
		// of 0 and no spend type.
		if(GameProtoDatabase.IsCurrency(currency))
		{
			if(kingdom == "outflow")
			{
				int spend = -amount;

				// Spends draw purchased units first. With 5 purchased units left, a spend of 8
				// gives mixed_spend with purchased 5, free 3 and a ledger of 0; a spend of 4 gives
				// paid_spend with purchased 4 and a ledger of 1. With an empty ledger the whole
				// spend is free.
				if(currencyPurchased.GetOrDefault(currency, 0) != 0)
				{
					int number = currencyPurchased[currency];

					if(number >= spend)
					{
						spendType = "paid_spend";
						free = 0;
						purchased = spend;
						number -= spend;
					}
					else
					{
						spendType = "mixed_spend";
						free = spend - number;
						purchased = number;
						number = 0;
					}
					
					currencyPurchased[currency] = number;
				}
				else
				{
					spendType = "free_spend";
					free = spend;
					purchased = 0;
				}
			}
			else if(kingdom == "inflow")
			{
				// Credits whose phylum contains purchase_iap_product add to the purchased ledger,
				// which the user blob saves; every other credit is labeled free.
				if(phylum.Contains("purchase_iap_product"))
				{
					spendType = "paid_credit";
					
					currencyPurchased.AddWith(currency, amount);
				}
				else
				{
					spendType = "free_credit";
				}
			}
			
			// Balance is the player's currency count at the moment of logging.
			balance = SVPlayer.Instance.GetInventory("currency").GetCount(currency);
		}
		
		Taxonomy formattedTax = GetFormattedTaxonomy(kingdom, phylum, classValue, family, genus);
		// Real currencies are reported by lowercased name; other items are grouped under
		// special_items with their lowercased id in the special-currency slot.
		string stattracker_currency = currency.ToLower();
		string special_currency = null;
		if(!GameProtoDatabase.IsCurrency(currency))
		{
			stattracker_currency = "special_items";
			special_currency = currency.ToLower();
		}

		Tracker.LogEconomy(amount, stattracker_currency, formattedTax, special_currency, null, null, spendType, purchased, free, null, balance);
	}
	
	/// <summary>
	/// Logs one social action toward a single target id; the setting decides the sample rate unless
	/// a client-side rate is given.
	/// </summary>
	public void TrackSocial(string action, string targetZID, string kingdom, string phylum, string classValue, string family = null, string genus = null, float? clientSideSampleRate = null)
	{		
		if(Tracker == null)
			return;
		
		Taxonomy formattedTax = GetFormattedTaxonomy(kingdom, phylum, classValue, family, genus);
		
		float rate = GetSampleRate(clientSideSampleRate, "logSocial", action, formattedTax.Kingdom, formattedTax.Phylum, formattedTax.Class, formattedTax.Family, formattedTax.Genus);
		
		Tracker.LogSocial(action, new Zid[1]{new Zid(targetZID)}, formattedTax, sampleRate: rate);
	}

	/// <summary>
	/// Fills the cache on first use with the system identifier, or with the Android id when it is
	/// already known. Otherwise a fetch is started whose callback overwrites the cache later, so
	/// the first call can return the system identifier while later calls return the decoded Android
	/// id.
	/// </summary>
	string GetDeviceId()
	{
		if (deviceId == null)
		{
			// Try to get the android id from the awesome installtracker.jar, only available with google play build.
			deviceId = SVSystemInfo.deviceUniqueIdentifier;
			string androidId = WellezoInstalltracker.AndroidId;
			if (androidId != null)
			{
				deviceId = androidId;
			}
			else
			{
				WellezoInstalltracker.FetchAndroidId((data, errorMessage) => { deviceId = WellezoInstalltracker.DecodeAndroidId(data, errorMessage); } );
			}
		}
		return deviceId;
	}
	
	/// <summary>
	/// The device id goes in the genus slot of an otherwise empty taxonomy.
	/// </summary>
	public void TrackVisit(string channel)
	{
		if(Tracker == null)
			return;
		
		string defaultDeviceId = GetDeviceId();
		Taxonomy formattedTax = GetFormattedTaxonomy(null, null, null, null, defaultDeviceId);
		Tracker.LogVisit(true, formattedTax, channel);
	}

	/// <summary>
	/// The preference flag stops repeats, and both connectivity and a current session are required
	/// before anything is logged. An install skipped on an offline launch is therefore tried again
	/// on the next authentication.
	/// </summary>
	public void TrackInstall()
	{
		if(Tracker == null)
			return;

		if (Preferences.GetInt(kInstallTrackedPreference, 0) != 0)
			return;

		// Do not try to track install without an active session.
		if (!SocialManager.FastConnectivityCheck() ||
		    DapiClientV2.Singleton.CurrentSessionObject == null)
		{
			return;
		}

		// Track with advertising ID, if present.
		Taxonomy formattedTax = new Taxonomy(null, null, null, null, DeviceAdvertisingID.Singleton.ID);
		Tracker.LogInstall("", null, formattedTax);

		// The flag is saved straight after logging, so a later launch does not send the install
		// again.
		Preferences.SetInt(kInstallTrackedPreference, 1);
		Preferences.Save();
	}
	
	/// <summary>
	/// Resolves the device id the same way as GetDeviceId. When the Android id is not yet known,
	/// the association is logged at once with the fallback identifier and again from the fetch
	/// callback with the decoded id.
	/// </summary>
	public void TrackAssociateWithDeviceId(string key, string kingdom = null, string phylum = null, string classValue = null, string family = null, string genus = null, long? value2 = null, long? value3 = null, string value4 = null)
	{
		if (deviceId == null)
		{
			// Try to get the android id from the awesome installtracker.jar, only available with google play build.
			deviceId = SVSystemInfo.deviceUniqueIdentifier;
			string androidId = WellezoInstalltracker.AndroidId;
			if (androidId != null)
			{
				deviceId = androidId;
			}
			else
			{
				WellezoInstalltracker.FetchAndroidId((data, errorMessage) => 
				{ 
					deviceId = WellezoInstalltracker.DecodeAndroidId(data, errorMessage);
					TrackAssociateInternal(key, deviceId, kingdom, phylum, classValue, family, genus, value2, value3, value4);
				});
			}
		}

		TrackAssociateInternal(key, deviceId, kingdom, phylum, classValue, family, genus, value2, value3, value4);
	}
		
	public void TrackAssociate(string key, string value1 = null, string kingdom = null, string phylum = null, string classValue = null, string family = null, string genus = null, long? value2 = null, long? value3 = null, string value4 = null)
	{
		TrackAssociateInternal(key, value1, kingdom, phylum, classValue, family, genus, value2, value3, value4);
	}

	/// <summary>
	/// Needs both a tracking service and a current session. Missing levels default to the SKU
	/// version, operating system, device model and session player id, and the values are sent
	/// without lowercasing.
	/// </summary>
	private void TrackAssociateInternal(string key, string value1, string kingdom = null, string phylum = null, string classValue = null, string family = null, string genus = null, long? value2 = null, long? value3 = null, string value4 = null)
	{
		var sessionObject = DapiClientV2.Singleton.CurrentSessionObject;
		if (Tracker == null || sessionObject == null)
		{
			return;
		}

		kingdom = kingdom ?? WellezoConstants.GameSkuVersion;
		phylum = phylum ?? SystemInfo.operatingSystem;
		classValue = classValue ?? SystemInfo.deviceModel;
		family = family ?? sessionObject.PlayerId;

		var formattedTax = new Taxonomy(kingdom, phylum, classValue, family, genus);
		Tracker.LogAssociate(key, value1, formattedTax, value2, value3, value4);
	}
	
	public static void AppendArgs(Dictionary<string, object> args, string key, object val)
	{
		// Never include given argument in the request if its key is blank.
		if(!string.IsNullOrEmpty(key))
		{
			// Add key-value pair.
			args[key] = val;
		}
	}
			
	/// <summary>
	/// Handles both session starts and ends; visit mode is excluded so visiting another player's
	/// farm never counts as a session.
	/// </summary>
	private void TrackSession(SessionTrackState sessionState)
	{		
		if(SVGameManager.VisitMode)
		{
			return;
		}

		// Defaults to skipping, and only a start that passes the cooldown clears it, so after a
		// session end it is always true.
		SkipSessionStartStats = true;

		DateTime now = SVDateTime.Now;
		if (sessionState == SessionTrackState.session_start)
		{
			// Only track starting stats if the cooldown has completed
			if((now - LastSessionStartStatDateTime).TotalSeconds > (float)SVProtoDatabase.GetSetting("SessionStartStatCooldownSeconds"))
			{
				// For example, with a 600 s cooldown a start 5 minutes after the last recorded one
				// keeps the flag true. The per-session snapshots below are still sent; only
				// handlers that check the flag hold back.
				SkipSessionStartStats = false;
				LastSessionStartStatDateTime = now;
			}
			
			// Determine whether this is the first session today.
			if (now.Date == _lastSessionStartDateTime.Date)
			{
				// Not the first session today: increment the number of sessions today.
				_sessionCountToday++;
			}
			else
			{
				// This is the first session today: reset the number of sessions today.
				_sessionCountToday = kDefaultSessionCount;

				// Daily settings are sent only for the first session of a calendar date: a start
				// at 00:10 after one at 23:50 the day before resets the count to 1 and sends them.
				TrackDaily();
			}

			// Now update user blob with the session start time and number of sessions today.
			_lastSessionStartDateTime = now;
			// Requests a save straight away so the new start time and count survive if the app is
			// killed before the next save.
			SVGameManager.RequestSaveUserBlob();

			// Track the start of the session.
			TrackCount("session", "started", kDefaultSessionCount);
		}
			
		// Send session start or end stats depending upon the specified session state.
		string sessionCountToday = WellezoConvert.ToStringInvariant(_sessionCountToday);
		// The state name, session_start or session_end, becomes the phylum of the game_stats
		// counts below, and today's session count becomes their genus.
		string sessionStateString = WellezoConvert.ToStringInvariant(sessionState);

		// The currency inventory also holds level, xp and other countable items read below.
		SVInventory inventory = SVPlayer.Instance.GetInventory("currency");

		// The setting values convert to the soft and hard currency item names through explicit
		// string casts.
		ProtoSetting coinCurrencyproto = SVProtoDatabase.GetSetting("SoftCostCurrency");
		ProtoSetting pearlCurrencyproto = SVProtoDatabase.GetSetting("HardCostCurrency");

		if (sessionState == SessionTrackState.session_start)
		{
			// stats that are session based should go here.
			// Track the current SKU in use for segmentation purposes.
			TrackCount("sku", WellezoConstants.GameSkuVersion, SystemInfo.operatingSystem, SystemInfo.deviceModel, 1);
			
			// Track language.
			TrackLanguage();

			// Track user demographics.
			TrackDemographic();

			// current level
			TrackCount(kGameStats, "level", sessionStateString, kUnspecifiedFieldValue, kUnspecifiedFieldValue, sessionCountToday, inventory.GetCount("level"));
			// current xp
			TrackCount(kGameStats, "xp", sessionStateString, kUnspecifiedFieldValue, kUnspecifiedFieldValue, sessionCountToday, inventory.GetCount("xp"));
			// current sunshine wallet
			TrackCount(kGameStats, "num_sunshine_wallet", sessionStateString, kUnspecifiedFieldValue, kUnspecifiedFieldValue, sessionCountToday, inventory.GetCount("speedseed"));
			// current quicksand wallet
			TrackCount(kGameStats, "num_quicksand_wallet", sessionStateString, kUnspecifiedFieldValue, kUnspecifiedFieldValue, sessionCountToday, inventory.GetCount("elbowgrease"));
			// num treasure keys
			TrackCount(kGameStats, "num_treasure_key", sessionStateString, "treasure_key", null, sessionCountToday, inventory.GetCount("treasure_key")); // Not using kUnspecifiedFieldValue which will replace null with "_", which is used for tracker purposes
			// num SDs
			TrackCount(kGameStats, "sand_dollar_wallet", sessionStateString, kUnspecifiedFieldValue, kUnspecifiedFieldValue, sessionCountToday, inventory.GetCount("Sand_Dollar_Common")+inventory.GetCount("Sand_Dollar_Uncommon")+inventory.GetCount("Sand_Dollar_Rare"));
			TrackCount(kGameStats, "sand_dollar_common_wallet", sessionStateString, kUnspecifiedFieldValue, kUnspecifiedFieldValue, sessionCountToday, inventory.GetCount("Sand_Dollar_Common"));
			TrackCount(kGameStats, "sand_dollar_uncommon_wallet", sessionStateString, kUnspecifiedFieldValue, kUnspecifiedFieldValue, sessionCountToday, inventory.GetCount("Sand_Dollar_Uncommon"));
			TrackCount(kGameStats, "sand_dollar_rare_wallet", sessionStateString, kUnspecifiedFieldValue, kUnspecifiedFieldValue, sessionCountToday, inventory.GetCount("Sand_Dollar_Rare"));
			
			// num mermen avatars owned.
			TrackCount(kGameStats, "num_avatars", sessionStateString, kUnspecifiedFieldValue, kUnspecifiedFieldValue, sessionCountToday, AvatarManager.Instance.GetNumAvatarsOwned());
			
			// num powerpins placed.
			List<ProtoBoost> powerPins = BoostManager.GetAvailableOrActiveBoostsByType("powerpin");
			if (powerPins != null)
			{
				TrackCount(kGameStats, "num_power_pin", sessionStateString, kUnspecifiedFieldValue, kUnspecifiedFieldValue, sessionCountToday, powerPins.Count);
			}
			
			// num land expansions purchased.
			if (LandExpansionManager.Instance != null)
			{
				TrackCount(kGameStats, "num_expansions", sessionStateString, kUnspecifiedFieldValue, kUnspecifiedFieldValue, sessionCountToday, LandExpansionManager.Instance.PurchasedExpansionCount());
			}
			
			// stock across all silo/barn.
			foreach(var kvp in SVProtoDatabase.GetDataByType<ProtoInventoryItem>(true))
			{
				// Soft and hard currencies are skipped because they have their own wallet stats.
				if(kvp.Key.Equals((string)coinCurrencyproto) || kvp.Key.Equals((string)pearlCurrencyproto))
				{
					continue;
				}
				
				int stockSilo = FarmStorageManager.Instance.GetItemCount(FarmStorageType.Silo, kvp.Key);
				int stockBarn = FarmStorageManager.Instance.GetItemCount(FarmStorageType.Barn, kvp.Key);
				
				if(stockSilo > 0 || stockBarn > 0)
				{
					// Genus defaults to the placeholder. Event items use their event context's
					// stats genus, or the raw event id when the event has no context.
					string genus = kUnspecifiedFieldValue;
					if(kvp.Value != null && !String.IsNullOrEmpty(kvp.Value.forEventId))
					{
						IEventTypeV2Context eventContext = EventV2Manager.GetEventContextStatic(kvp.Value.forEventId);
						
						if(eventContext != null)
						{
							genus = eventContext.GetStatsGenus();
						}
						else
						{
							genus = kvp.Value.forEventId;
						}
					}
					
					if (stockBarn > 0) {
						TrackCount(kGameStats, "num_resource_barn", sessionStateString, kvp.Key, genus, sessionCountToday, stockBarn);
					}

					if (stockSilo > 0) {
						TrackCount(kGameStats, "num_resource_silo", sessionStateString, kvp.Key, genus, sessionCountToday, stockSilo);
					}
				}
			}
			
			// num craft buildings owned/placed.
            HashSet<string> totalGroupsCounted = new HashSet<string>();
            // Each proto kind gets a fresh group set, so a group name is counted once per kind.
            foreach (KeyValuePair<string, ProtoWorkshop> kvp in SVProtoDatabase.GetDataByType<ProtoWorkshop>(true))
			{
                TrackProtoMarketItemCount(kvp.Key, kvp.Value, totalGroupsCounted, "num_craftingbuildings", sessionStateString, sessionCountToday);
			}
			
			// num mills owned/placed.
            totalGroupsCounted = new HashSet<string>();
            foreach (KeyValuePair<string, ProtoMill> kvp in SVProtoDatabase.GetDataByType<ProtoMill>(true))
			{
                TrackProtoMarketItemCount(kvp.Key, kvp.Value, totalGroupsCounted, "num_mills", sessionStateString, sessionCountToday);
			}
			
			// num decorations owned/placed.
            totalGroupsCounted = new HashSet<string>();
            foreach (KeyValuePair<string, ProtoDecoration> kvp in SVProtoDatabase.GetDataByType<ProtoDecoration>(true))
			{
                TrackProtoMarketItemCount(kvp.Key, kvp.Value, totalGroupsCounted, "num_decorations", sessionStateString, sessionCountToday);
			}
			
			// num clearables owned/placed.
			foreach (KeyValuePair<string, ProtoObstacles> kvp in SVProtoDatabase.GetDataByType<ProtoObstacles>(true))
			{
				// Counts only world objects that still exist; a destroyed GameObject compares
				// equal to null in Unity and is skipped.
				HashSet<GameObject> gos = SVEntitiesManager.GetWorldEntitiesByProtoId(kvp.Key);
				int gosCnt = 0;
				foreach(GameObject go in gos)
				{
					bool isHarvestable = go != null;
					if(isHarvestable)
					{
						gosCnt+=1;
					}
				}
				
				if(gosCnt > 0)
				{
					TrackCount(kGameStats, "num_clearable_objects", sessionStateString, kvp.Key, kUnspecifiedFieldValue, sessionCountToday, gosCnt);
				}
			}
			
			// num heroes unlocked.
			int numUnlocked = 0;
			// Sends one count per owned hero with its location in genus, then a total with empty
			// class and family; the total is sent even when it is 0.
			foreach (string heroId in SVProtoDatabase.GetDataByType<ProtoHero>(true).Keys)
			{
				HeroBehavior hero = HeroManager.Instance.GetHero(heroId);
				if(hero != null && hero.IsPlayers) {
					TrackCount(kGameStats, "num_farm_hands", sessionStateString, hero.ProtoData.id, hero.LocationId, sessionCountToday, 1);
					numUnlocked++;
				}
			}
			TrackCount(kGameStats, "total_farm_hands", sessionStateString, string.Empty, string.Empty, sessionCountToday, numUnlocked);
			
			// num areas unlocked.
			foreach(var id in HeroManager.Instance.GetUnlockedAdventureIds())
			{
				TrackCount(kGameStats, "num_farm_scene", sessionStateString, id, kUnspecifiedFieldValue, sessionCountToday, 1);
			}
			
			// current barn/silo/all limits.
			TrackCount(kGameStats, "num_building_upgrades", sessionStateString, "barn", WellezoConvert.ToStringInvariant(VaultManager.Instance.Level), sessionCountToday, 1);
			TrackCount(kGameStats, "num_building_upgrades", sessionStateString, "silo", WellezoConvert.ToStringInvariant(SiloManager.Instance.Level), sessionCountToday, 1);

			// num empty slots
			TrackCount(kGameStats, "num_building_capacity", sessionStateString, "barn", string.Empty, sessionCountToday, FarmStorageManager.Instance.CurrentItemLimit(FarmStorageType.Barn) - FarmStorageManager.Instance.GetTotalItemsCount(FarmStorageType.Barn));
			// Free capacity is the limit minus the stored items; a limit of 150 with 132 items
			// gives 18.
			TrackCount(kGameStats, "num_building_capacity", sessionStateString, "silo", string.Empty, sessionCountToday, FarmStorageManager.Instance.CurrentItemLimit(FarmStorageType.Silo) - FarmStorageManager.Instance.GetTotalItemsCount(FarmStorageType.Silo));

			// num workshops may be opened
			TrackCount(kGameStats, "num_craftingbuildings_open", sessionStateString, kUnspecifiedFieldValue, kUnspecifiedFieldValue, sessionCountToday, WorkshopCollect.GetOpenWorkshops());
			
			// cash and gold
			TrackCount(kGameStats, (string)coinCurrencyproto + "_wallet", sessionStateString, kUnspecifiedFieldValue, kUnspecifiedFieldValue, sessionCountToday, inventory.GetCount((string)coinCurrencyproto));
			TrackCount(kGameStats, (string)pearlCurrencyproto + "_wallet", sessionStateString, kUnspecifiedFieldValue, kUnspecifiedFieldValue, sessionCountToday, inventory.GetCount((string)pearlCurrencyproto));
			
			// wallets for the three pearl colors			
			string[] pearlNames = GameProtoDatabase.GetSpecialCostCurrencyNames();
			// The same names as kPearlNames, fetched again here.
			foreach (string pearlName in pearlNames)
			{
				TrackCount(kGameStats, pearlName + "_wallet", sessionStateString, kUnspecifiedFieldValue, kUnspecifiedFieldValue, sessionCountToday, inventory.GetCount(pearlName));
			}
			
			// num farm scenes may be opened
			TrackCount(kGameStats, "num_farm_scene_open", sessionStateString, kUnspecifiedFieldValue, kUnspecifiedFieldValue, sessionCountToday, HeroManager.Instance.GetUnlockedAdventuresNotInProgress());
			
			// num avaliable quests in the dispatch
			TrackCount(kGameStats, "num_quests_open", sessionStateString, kUnspecifiedFieldValue, kUnspecifiedFieldValue, sessionCountToday, SVQuestManager.Instance.GetVisibleQuests().Count);
			
			// num upgrades per workshops
			foreach (KeyValuePair<string, int> kvp in WorkshopManager.Instance.GetWorkshopUpgradeLevels())
			{
				// Workshop upgrade counts use the upgrade level as the value and the placeholder
				// in family and genus, so no session count is attached.
				Instance.TrackCount(kGameStats, "num_workshop_upgrade", sessionStateString, kvp.Key, kUnspecifiedFieldValue, kUnspecifiedFieldValue, kvp.Value);
			}
			
			// num animals per Points of Interest
			foreach (KeyValuePair<string, ProtoRuin> kvp in SVProtoDatabase.GetDataByType<ProtoRuin>(true))
			{
				// Only points of interest that have collectible heroes are reported, with the
				// number already collected.
				List<string> animalList = HeroManager.Instance.GetCollectibleHeroesForPOI(kvp.Key);
				if (animalList != null && animalList.Count>0)
				{
					int collectedNum = HeroManager.Instance.GetCollectedHeroesForPOI(kvp.Key).Count;
					TrackCount(kGameStats, "num_poi_animals", sessionStateString, kvp.Key, kUnspecifiedFieldValue, sessionCountToday, collectedNum);
				}
			}
			
			// daily quest streak
			TrackCount(kGameStats, "daily_quest_streak", sessionStateString, "best_streak", kUnspecifiedFieldValue, InventoryHelper.GetFlag("DQDailyLongestWinStreak").ToString(), 1);
			// Streak lengths go into genus as text with a count of 1, so each streak length
			// becomes its own bucket.
			TrackCount(kGameStats, "daily_quest_streak", sessionStateString, "current_streak", kUnspecifiedFieldValue, InventoryHelper.GetFlag("DQDailyWinStreak").ToString(), 1);

			//notifications
			if (NotificationSettingsDialog.IsEnabled)
			{
				// Notification state stats are sent by the dialog, and only while notifications
				// are enabled.
				NotificationSettingsDialog.StatNotifEnabledState();
			}

			// AdPopcorn availability
			int adsAvailable = AdsPlatformManager.Instance.GetViewsAvailable();

			// Uses the three-level overload, so kingdom is session_start and the number of
			// available views is the value.
			TrackCount(kGameStats, "w2e", "session_start", adsAvailable);

			// Boost stats also take the session state; here they are sent only for starts.
			SocialBoostManager.Instance.TrackSessionStats(sessionState);

			// Track farm name to splunk
			SVDebugLog.SplunkLog("PlayerInfo: FarmName", "SessionStart", SocialManager.Instance.FarmName);
		}
		else if (sessionState == SessionTrackState.session_end)
		{
			// Session length is whole seconds since the last recorded start; 2 min 30.9 s gives
			// 150.
			TrackCount("session", "ended", (int)(SVDateTime.Now - _lastSessionStartDateTime).TotalSeconds);

			// The session record is skipped when start and end coincide; the client taxonomy
			// carries the device id in genus.
			if(_lastSessionStartDateTime != SVDateTime.Now && Tracker != null)
			{
	            Taxonomy tsTaxonomy = new Taxonomy(null, null, null, null, deviceId);
				Tracker.LogSession(_lastSessionStartDateTime, SVDateTime.Now, clientId: tsTaxonomy);
			}
		}
		
		// Raise event for this stat session event
		RaiseStatSessionEvent(sessionState == SessionTrackState.session_end, _sessionCountToday);
	}
	
	/// <summary>
	/// Compares the game's locale with the current culture name; a mismatch such as en-US against
	/// fr-FR is sent as needing notification.
	/// </summary>
	public void TrackLanguage()
	{		
		if(Tracker == null)
			return;
		
		string reportLocale = ZLocManager.Instance.Locale;
        string cultureLocale = CultureInfo.CurrentCulture.Name;
		bool needsNotification = reportLocale != cultureLocale;
		
		Tracker.LogLanguage(reportLocale, null, null, null, needsNotification);
	}
	
	/// <summary>
	/// Maps by first letter, ignoring case: Male or m give Male, Female or F give Female, and
	/// anything else, null or empty gives Unknown.
	/// </summary>
	private Gender StringToTrackingGender(string genderString)
	{
		Gender gender = Gender.Unknown;
		if (!String.IsNullOrEmpty(genderString))
		{
			switch (genderString.ToLower()[0])
			{
			case 'm':
				gender = Gender.Male;
				break;
			case 'f':
				gender = Gender.Female;
				break;
			}
		}
		return gender;
	}
	
	/// <summary>
	/// Birth year is sent as 0; name, gender, email and device locale come from the social layer.
	/// </summary>
	private void TrackDemographic()
	{
		if(Tracker == null)
			return;

		string nickname = WellezoMiSocial.PlayerName;
		Gender gender = StringToTrackingGender(WellezoMiSocial.Gender);
		string email = WellezoMiSocial.Email;
		string deviceLocale = ZLocManager.DeviceLocale;

		Tracker.LogDemographic(birthYear:0, nickname:nickname, gender:gender, email:email, locale:deviceLocale);
	}
	
    /// <summary>
    /// Track an item that is in a protoItems data structure.
    /// This will take into account if the item is in a group or not.  Will report the group name if the item
    /// is in a group
    /// </summary>
    /// <param name="id"></param>
    /// <param name="marketItem"></param>
    /// <param name="groupsCounted"></param>
    /// <param name="kingdom"></param>
    /// <param name="sessionStateString"></param>
    /// <param name="sessionCountToday"></param>
    private void TrackProtoMarketItemCount(string id, IProtoMarketItem marketItem, HashSet<string> groupsCounted, string kingdom, string sessionStateString, string sessionCountToday)
	{
        // Any exception is swallowed, so a failure on one proto skips only that item and the
        // remaining session-start stats still run.
        try
        {
            int gosCnt = 0;
            string trackID = null;

            if (marketItem == null)
            {
                return;
            }

            // Ungrouped items are counted under their own id. A grouped item counts the whole
            // group on the first member seen; later members of the same group keep a zero count
            // and are skipped. For example, two fence decorations in group fences produce one
            // count for fences.
            if (string.IsNullOrEmpty(marketItem.groupName))
            {
                // num items owned/placed.
                HashSet<GameObject> gos = SVEntitiesManager.GetWorldEntitiesByProtoId(id);

                gosCnt = gos.Count;
                trackID = id;
            }
            else if (!groupsCounted.Contains(marketItem.groupName))
            {
                // even if we don't send the track, we create it since we don't want to track it again
                groupsCounted.Add(marketItem.groupName);

                HashSet<GameObject> gosByGroup = SVEntitiesManager.GetWorldEntitiesByGroupName(marketItem.groupName);
                gosCnt = gosByGroup.Count;
                trackID = marketItem.groupName;

                // Groups whose mastery is complete are reported with a mastery_ prefix, so fences
                // becomes mastery_fences.
                if (MasteryManager.Instance.CompletedMasteryGroups.Contains(marketItem.groupName))
                    trackID = "mastery_" + trackID;
            }

            // Nothing is sent when no world objects exist for the item or group.
            if (gosCnt > 0 && trackID != null)
            {
                TrackCount(kGameStats, kingdom, sessionStateString, trackID, kUnspecifiedFieldValue, sessionCountToday, gosCnt);
            }
        }
        catch (Exception)
        {
            // ignore
        }
	}
	
	#region Daily Stats
	/// <summary>
	/// Sent once per calendar day on its first session: the preferred language and the login state
	/// of each social service, each as a count of 1.
	/// </summary>
	private void TrackDaily()
	{
		// Farm settings.
		TrackCount("settings", "language", WellezoConvert.ToStringInvariant(ZLocManager.PreferredLanguage), 1);
		TrackCount("settings", "facebook", SocialManager.IsFacebookAuthenticated ? "logged_in" : "logged_out", 1);
		TrackCount("settings", "googleplay", SocialManager.IsGooglePlayAuthenticated ? "logged_in" : "logged_out", 1);
		TrackCount("settings", "googleplus", SocialManager.IsGooglePlusAuthenticated ? "logged_in" : "logged_out", 1);
		TrackCount("settings", "googlegames", SocialManager.IsGoogleGamesAuthenticated ? "logged_in" : "logged_out", 1);
	}
	#endregion

	/// <summary>
	/// Wallet snapshots at each level-up, with the level in class and the balance as text in
	/// family; reaching level 12 with 3400 coins gives class 12 and family 3400. The special
	/// currencies are summed into one sand dollar figure.
	/// </summary>
	private void OnLevelUp(SVLevelManager levelManager, ProtoLevel protoLevel)
	{
		SVInventory inventory = SVPlayer.Instance.GetInventory("currency");
		
		string coinCurrency = (string)SVProtoDatabase.GetSetting("SoftCostCurrency");
		TrackCount(kGameStats, "coin_wallet_level", "level_up", protoLevel.level.ToString(), inventory.GetCount(coinCurrency).ToString(), 1);

		string pearlCurrency = (string)SVProtoDatabase.GetSetting("HardCostCurrency");
		TrackCount(kGameStats, "gem_wallet_level", "level_up", protoLevel.level.ToString(), inventory.GetCount(pearlCurrency).ToString(), 1);

		string[] pearlNames = GameProtoDatabase.GetSpecialCostCurrencyNames();
		int totalSandDollars = 0;
		foreach (string pearlName in pearlNames)
		{
			totalSandDollars += inventory.GetCount(pearlName);
		}
		TrackCount(kGameStats, "sand_dollar_wallet_level", "level_up", protoLevel.level.ToString(), totalSandDollars.ToString(), 1);
	}

	/// <summary>
	/// Sends at most one hero unlock stat, for the first hero whose unlock ruin id equals the given
	/// id; it is also called with workshop, mill and decoration ids.
	/// </summary>
	private void CheckHeroUnlock(string ruinId)
	{
		foreach (ProtoHero proto in SVProtoDatabase.GetDataByType<ProtoHero>(true).Values)
		{
			if (ruinId == proto.unlockWithRuin)
			{
				TrackCount(kGameActions, "farm_hands", proto.id, "unlock", 1);
				break;
			}
		}
	}
	
	/// <summary>
	/// Friend counts are sent only after a successful refresh while session-start stats are
	/// allowed; a null friend list counts as 0.
	/// </summary>
	private void OnFriendsDataUpdated(bool error)
	{
		if (!error && !SkipSessionStartStats)
		{
			TrackCount(kGameStats, "num_friends", "session_start", "facebook", string.Empty, WellezoConvert.ToStringInvariant(SessionCountToday), WellezoMiSocial.Friends != null ? WellezoMiSocial.Friends.Count : 0);
		}
	}
	
	/// <summary>
	/// Sends the level milestone, then unlock stats for each ruin, workshop, mill and decoration
	/// whose unlock level equals the new level exactly; unlocks at a level the player jumps past
	/// are not reported.
	/// </summary>
	private void LevelUpHandler(SVLevelManager levelManager, ProtoLevel protoLevel)
	{
		TrackMilestone("level_up", WellezoConvert.ToStringInvariant(protoLevel.level));

		foreach (string ruinId in SVProtoDatabase.GetDataByType<ProtoRuin>(true).Keys)
		{
			RuinBehavior ruin = HeroManager.Instance.GetRuin(ruinId);
			// Only ruins that the hero manager currently holds are reported.
			if (ruin != null && protoLevel.level == ruin.ProtoData.levelUnlock)
			{
				TrackCount(kGameActions, SVProtoDatabase.GetDataByTypeAndId<ProtoRuin>(ruinId).TrackType, ruinId, "unlock", 1);
				CheckHeroUnlock(ruinId);
			}
		}

		foreach (ProtoWorkshop workshopProto in SVProtoDatabase.GetDataByType<ProtoWorkshop>(true).Values)
		{
			if (protoLevel.level == workshopProto.levelUnlock)
			{
				TrackCount(kGameActions, "crafting", workshopProto.id, "unlock", WellezoConvert.ToStringInvariant(workshopProto.maxInstances), 1);
				CheckHeroUnlock(workshopProto.id);
			}
		}

		foreach (ProtoMill millProto in SVProtoDatabase.GetDataByType<ProtoMill>(true).Values)
		{
			if (protoLevel.level == millProto.levelUnlock)
			{
				TrackCount(kGameActions, "mills", millProto.id, "unlock", WellezoConvert.ToStringInvariant(millProto.maxInstances), 1);
				CheckHeroUnlock(millProto.id);
			}
		}

		foreach (ProtoDecoration decoProto in SVProtoDatabase.GetDataByType<ProtoDecoration>(true).Values)
		{
			if (protoLevel.level == decoProto.levelUnlock)
			{
				TrackCount(kGameActions, "decorations", decoProto.id, "unlock", 1);
				CheckHeroUnlock(decoProto.id);
			}
		}

		foreach (ProtoAchievement achievementProto in SVProtoDatabase.GetDataByType<ProtoAchievement>(true).Values)
		{
			// Achievements need both the matching unlock level and an unlocked state.
			if (protoLevel.level == achievementProto.levelUnlock
				&& SVAchievementManager.Instance.IsUnlocked(achievementProto.id))
			{
				TrackCount(kHudClicks, "farm_house", "achievements", "unlocked", achievementProto.id, 1);
			}
		}
	}

	#region Quests
	/// <summary>
	/// Only ACTIVE events are tracked. FTUE quests send a milestone; other quests send a
	/// quest_manager start count tagged with the RUX variant when one applies, with the visible
	/// quest count as genus.
	/// </summary>
	private void HandleSVEngineNotificationsQuestEvent(string questId, SVQuestEventType eventType)
	{
		SVQuestManager questManager = SVQuestManager.Instance;
		// GetQuest must return a quest for questId, since its fields are read without a null
		// check.
		ProtoQuest quest = questManager.GetQuest(questId);

		if (eventType == SVQuestEventType.ACTIVE)
		{
			if (quest.isFTUE)
			{
				TrackMilestone("ftue_step_start_" + questId, "1");
			}
			else
			{
				if (RUXManager.Instance != null && RUXManager.IsRUXQuest(questId))
				{
					TrackCount(kHudClicks, "quest_manager", RUXManager.Instance.RUXStatVariant, "start", questId, WellezoConvert.ToStringInvariant(questManager.GetVisibleQuests().Count), 1);
				}
				else
				{
					TrackCount(kHudClicks, "quest_manager", kUnspecifiedFieldValue, "start", questId, WellezoConvert.ToStringInvariant(questManager.GetVisibleQuests().Count), 1);
				}

				// first quest of a questline
				ProtoQuest parentQuest = questManager.GetQuest(quest.spawnsFrom);
				// A quest starts a questline when it has no parent or its parent belongs to
				// another questline; both a milestone and a count are sent.
				if (parentQuest == null || parentQuest.questLine != quest.questLine)
				{
					TrackMilestone("questline_start_" + questId, "1");
					TrackCount(kGameStats, "questline_start_" + questId, 1);
				}
			}
		}
	}

	/// <summary>
	/// Completion mirrors the start logic, and a questline is complete when GetNextInQuestline
	/// returns null.
	/// </summary>
	private void QuestCompleteHandler(string questId)
	{
		SVQuestManager questManager = SVQuestManager.Instance;
		if (questManager != null)
		{
			ProtoQuest quest = questManager.GetQuest(questId);
			if (quest.isFTUE)
			{
				TrackMilestone("ftue_step_complete_" + questId, "1");
			}
			else
			{
				if (RUXManager.Instance != null && RUXManager.IsRUXQuest(questId))
				{
					TrackCount(kHudClicks, "quest_manager", RUXManager.Instance.RUXStatVariant, "complete", questId, 1);
				}
				else
				{
					TrackCount(kHudClicks, "quest_manager", kUnspecifiedFieldValue, "complete", questId, 1);
				}

				// last quest of a questline
				if (questManager.GetNextInQuestline(quest) == null)
				{
					TrackMilestone("questline_complete_" + questId, "1");
					TrackCount(kGameStats, "questline_complete_" + questId, 1);
				}
			}
		}
	}

	/// <summary>
	/// Each connectivity change is counted as go_online or go_offline.
	/// </summary>
	private void OnConnectionChange(bool isOnline)
	{
		TrackCount("connection", isOnline ? "go_online" : "go_offline", 1);
	}

	/// <summary>
	/// Task progress carries the quest id in family and the task id in genus.
	/// </summary>
	private void QuestTaskCompleteHandler(ProtoQuest quest, ProtoQuestTask task)
	{
		if (RUXManager.Instance != null && RUXManager.IsRUXQuest(quest.id))
		{
			TrackCount(kHudClicks, "quest_manager", RUXManager.Instance.RUXStatVariant, "progress", quest.id, task.id, 1);
		}
		else
		{
			TrackCount(kHudClicks, "quest_manager", kUnspecifiedFieldValue, "progress", quest.id, task.id, 1);
		}
	}
	#endregion

	#region Adventures
	/// <summary>
	/// Only started events are tracked. Hero ids are cut to six characters and joined with commas,
	/// so marina and cornelius give marina,cornel, and the value is the number of heroes.
	/// </summary>
	private void AdventureEventHandler(string id, string eventId, List<string> heroes, Dictionary<string, int> rewards, string soundID)
	{
		string trackType = SVProtoDatabase.GetDataByTypeAndId<ProtoRuin>(id).TrackType;
		switch (eventId)
		{
		case "started":
			StringBuilder heroNames = new StringBuilder();
			for (int i = 0; i < heroes.Count; i++)
			{
				if (i > 0)
				{
					heroNames.Append(",");
				}
				int length = heroes[i].Length <= 6 ? heroes[i].Length : 6;
				heroNames.Append(heroes[i].Substring(0, length));
			}
			TrackCount(kGameActions, trackType, id, "start_" + trackType, WellezoConvert.ToStringInvariant(heroNames), heroes.Count);
			break;
		}
	}

	/// <summary>
	/// Builds key:value; pairs for all rewards in dictionary order, so xp 10 and coin 50 give
	/// xp:10;coin:50;. XP gets its own count, special currencies (matched ignoring case) get an
	/// economy inflow, and every reward goes through the special inventory check.
	/// </summary>
	private void AdventureAwardCollectedHandler(string adventureId, Dictionary<string, int> items, int heroCount)
	{
		string trackType = SVProtoDatabase.GetDataByTypeAndId<ProtoRuin>(adventureId).TrackType;
		string[] pearlNames = GameProtoDatabase.GetSpecialCostCurrencyNames();
		string rewardString = string.Empty;
		foreach (KeyValuePair<string, int> kvp in items)
		{
			rewardString = rewardString + kvp.Key + ":" + kvp.Value + ";";
			if (kvp.Key == "xp")
			{
				TrackCount(kGameActions, "xp", trackType, adventureId, kUnspecifiedFieldValue, WellezoConvert.ToStringInvariant(kvp.Value), 1);
			}
			foreach (string pearlName in pearlNames)
			{
				if (pearlName.ToLower() == kvp.Key.ToLower())
				{
					Instance.TrackEconomy(kvp.Value, kvp.Key, "inflow", "POI_reward", adventureId, WellezoConvert.ToStringInvariant(kvp.Value), kUnspecifiedFieldValue);
				}
			}
			TrackSpecialInventoryGain(kvp.Key, kvp.Value, trackType, adventureId);
		}
		TrackCount(kGameActions, trackType, adventureId, "collect_" + WellezoConvert.ToStringInvariant(heroCount) + "_farm_hands", rewardString, kUnspecifiedFieldValue, heroCount);
	}

	/// <summary>
	/// Per prize, a count is sent only when the prize box has a stat kingdom, while the special
	/// inventory check runs for every prize.
	/// </summary>
	private void OnPrizeBoxPrizeGranted(ProtoPrizeBox prizeBox, List<KeyValuePair<string, int>> prizes)
	{
		foreach (KeyValuePair<string, int> prize in prizes)
		{
			if (!string.IsNullOrEmpty(prizeBox.statKingdom))
			{
				Instance.TrackCount(kGameActions, prizeBox.statKingdom, "prize_box", prize.Key, prize.Value.ToString(), 1);
			}
			TrackSpecialInventoryGain(prize.Key, prize.Value, "prize_box", prizeBox.id);
		}
	}

	private void UnlockHeroHandler(ProtoHero hero, int total)
	{
		TrackCount(kGameActions, "heroes", hero.id, "unlock_hero", 1);
	}

	/// <summary>
	/// Lists up to ten bought ids joined with colons, each followed by its quantity when one exists
	/// at that index; ids a and b with quantities 2 give a x2:b.
	/// </summary>
	private void AdventureItemBuyoutHandler(string currency, int amount, string adventureId, string[] resourceIds, int[] resourceQuantities)
	{
		StringBuilder bought = new StringBuilder();
		int count = Mathf.Min(resourceIds.Count(), 10);
		for (int i = 0; i < count; i++)
		{
			if (i > 0)
			{
				bought.Append(":");
			}
			bought.Append(resourceIds[i]);
			if (i < resourceQuantities.Count())
			{
				bought.Append(" x" + resourceQuantities[i]);
			}
		}
		TrackEconomy(-amount, currency, "outflow", "buythrough_resources", SVProtoDatabase.GetDataByTypeAndId<ProtoRuin>(adventureId).TrackType, adventureId, bought.ToString());
	}
	#endregion

	#region Speedups and buyouts
	/// <summary>
	/// Speedups pass the remaining seconds as genus text; TrackEconomy applies the outflow sign to
	/// the negated amount anyway.
	/// </summary>
	private void ObjectWaitFastFinishHandler(string currency, int amount, string millId, int remainingSeconds)
	{
		TrackEconomy(-amount, currency, "outflow", "speedup", "mills", millId, WellezoConvert.ToStringInvariant(remainingSeconds));
	}

	private void TimeConstructionFastFinishHandler(string currency, int amount, string millId, int remainingSeconds)
	{
		TrackEconomy(-amount, currency, "outflow", "speedup", "buildings", millId, WellezoConvert.ToStringInvariant(remainingSeconds));
	}

	private void AdventureFastFinishHandler(string currency, int amount, string adventureId, int remainingSeconds)
	{
		TrackEconomy(-amount, currency, "outflow", "speedup", SVProtoDatabase.GetDataByTypeAndId<ProtoRuin>(adventureId).TrackType, adventureId, WellezoConvert.ToStringInvariant(remainingSeconds));
	}

	/// <summary>
	/// Expansions are identified by their x:y coordinates.
	/// </summary>
	private void LandCrownBuyoutHandler(string currency, int amount, ProtoLandExpansion expansion, string resource)
	{
		TrackEconomy(-amount, currency, "outflow", "buythrough_resources", "expansions", expansion.x + ":" + expansion.y, resource);
	}

	private void StorageBuildingRequirementBuyoutHandler(string currency, int amount, int newCap, string buildingName, string resourceName)
	{
		TrackEconomy(-amount, currency, "outflow", "buythrough_resources", "storage_buildings", buildingName + ":" + newCap, resourceName);
	}
	#endregion

	#region Orderboards
	/// <summary>
	/// The board type is wholesaler when the id contains that word in any case, and orderboards
	/// otherwise. Sold items, reward items, special gains, the currency inflow and XP are each
	/// sent.
	/// </summary>
	private void OrderFilledHandler(string orderboardId, Order order, int index)
	{
		string orderboardType = "orderboards";
		if (orderboardId.ToLower().Contains("wholesaler"))
		{
			orderboardType = "wholesaler";
		}

		TrackCount(kGameActions, orderboardType, orderboardId, "sell_items", order.SchemaId, order.GetTaskItemString(), 1);
		TrackCount(kGameActions, orderboardType, orderboardId, "reward_items", order.SchemaId, order.GetRewardItemString(), 1);
		TrackSpecialInventoryGain(order.Rewards, orderboardType, orderboardId);

		if (order.HasSpecialReward)
		{
			// A special reward is logged as one unit of that item instead of the coin amount.
			TrackEconomy(1, order.SpecialReward, "inflow", orderboardType, order.SchemaId, order.GetTaskItemString(), kUnspecifiedFieldValue);
		}
		else
		{
			TrackEconomy(order.CoinAmt, (string)SVProtoDatabase.GetSetting("SoftCostCurrency"), "inflow", orderboardType, order.SchemaId, order.GetTaskItemString(), kUnspecifiedFieldValue);
		}

		TrackCount(kGameActions, "xp", orderboardType, orderboardId, order.GetTaskItemString(), WellezoConvert.ToStringInvariant(order.XpAmt), 1);
	}

	/// <summary>
	/// Order buythrough, wholesale buythrough, skip and time extension spends share one outflow
	/// format that differs only in phylum.
	/// </summary>
	private void OrderBuythroughHandler(string orderboardId, int amount, string currency, string boughtString)
	{
		TrackEconomy(-amount, currency, "outflow", "buythrough_resources", orderboardId, boughtString, null);
	}

	private void WholesaleOrderBuythroughHandler(string orderboardId, int amount, string currency, string boughtString)
	{
		TrackEconomy(-amount, currency, "outflow", "buythrough_resources", orderboardId, boughtString, null);
	}

	private void OrderboardSkipHandler(string orderboardId, int amount, string currency, string boughtString)
	{
		TrackEconomy(-amount, currency, "outflow", "skip_order", orderboardId, boughtString, null);
	}

	private void OrderboardTimeExtendHandler(string orderboardId, int amount, string currency, string boughtString)
	{
		TrackEconomy(-amount, currency, "outflow", "time_extend", orderboardId, boughtString, null);
	}
	#endregion

	#region Market
	/// <summary>
	/// Recorded as a market outflow with the sale name in genus, plus an out_of_currency buy click.
	/// </summary>
	private void MarketItemCrownBuyoutHandler(string currency, int amount, string marketTab, string itemName)
	{
		string saleName = ItemManager.Instance.GetItemSaleName(itemName);
		// A null tab becomes the placeholder.
		TrackEconomy(-amount, currency, "outflow", "market", marketTab == null ? kUnspecifiedFieldValue : marketTab, itemName, saleName);
		TrackCount(kHudClicks, "market", kUnspecifiedFieldValue, "out_of_currency", itemName, "buy", 1);
	}

	private void MarketInitHandler()
	{
		// The number of new item alerts is sent as family text.
		TrackCount(kHudClicks, "market", kUnspecifiedFieldValue, "view", WellezoConvert.ToStringInvariant(GeneralStoreAlertBadge.TotalNewItemAlerts()), 1);
	}

	private void MarketItemStartPlaceHandler(string itemId)
	{
		TrackCount(kHudClicks, "market", itemId, "drag", null, ItemManager.Instance.GetItemDiscountStat(itemId), 1);
	}

	private void MarketItemPlaceEventHandler(string itemId, bool canceled)
	{
		// Placement clicks carry confirm or cancel; a confirmed placement of an item with an
		// expiring time key also counts as a placed leaderboard reward.
		TrackCount(kHudClicks, "market", itemId, "place", canceled ? "cancel" : "confirm", ItemManager.Instance.GetItemDiscountStat(itemId), 1);

		if (!canceled)
		{
			ProtoMarketItem marketItem = SVProtoDatabase.GetDataByTypeAndId<ProtoMarketItem>(itemId);
			if (marketItem != null && !string.IsNullOrEmpty(marketItem.expiringTimeKey))
			{
				TrackCount(kGameActions, "wpc_leaderboard", "place_reward", itemId, 1);
			}
		}
	}

	private void MarketItemCrownBuyoutCancelHandler(string itemId)
	{
		TrackCount(kHudClicks, "market", kUnspecifiedFieldValue, "out_of_currency", itemId, "cancel", 1);
	}
	#endregion

	#region Quest log
	private void QuestLogOpenHandler(string defaultQuestId)
	{
		// The reported value is new quests plus completed quests; 2 new and 1 complete give 3.
		int newQuests = SVAlertManager.NumAlertsForCategory("newQuest");
		int completedQuests = SVAlertManager.NumAlertsForCategory("questComplete");

		if (RUXManager.Instance != null && RUXManager.IsRUXQuest(defaultQuestId))
		{
			TrackCount(kHudClicks, "quest_manager", RUXManager.Instance.RUXStatVariant, "view_questmanager", defaultQuestId, WellezoConvert.ToStringInvariant(newQuests + completedQuests), 1);
		}
		else
		{
			TrackCount(kHudClicks, "quest_manager", kUnspecifiedFieldValue, "view_questmanager", defaultQuestId, WellezoConvert.ToStringInvariant(newQuests + completedQuests), 1);
		}
	}

	private void QuestOpenHandler(string questId)
	{
		SVQuestManager questManager = SVQuestManager.Instance;
		ProtoQuest quest = questManager.GetQuest(questId);
		if (quest == null)
		{
			return;
		}

		// Counts the tasks whose CheckTask passes; 2 of 3 tasks done gives 2.
		int completedTasks = 0;
		foreach (ProtoQuestTask task in quest.tasks)
		{
			completedTasks += questManager.CheckTask(task) ? 1 : 0;
		}

		if (RUXManager.Instance != null && RUXManager.IsRUXQuest(questId))
		{
			TrackCount(kHudClicks, "quest_manager", RUXManager.Instance.RUXStatVariant, "view_quest", questId, WellezoConvert.ToStringInvariant(completedTasks), 1);
		}
		else
		{
			TrackCount(kHudClicks, "quest_manager", kUnspecifiedFieldValue, "view_quest", questId, WellezoConvert.ToStringInvariant(completedTasks), 1);
		}
	}

	/// <summary>
	/// Each reward is routed by item: soft currency as a quest_complete inflow, hard currency as a
	/// game grant, xp as a count, and special currencies as a quest inflow. Every reward then goes
	/// through the special inventory check.
	/// </summary>
	private void OnQuestRewardGrantHandler(ProtoQuest quest, ProtoQuestReward[] rewards)
	{
		string coinCurrency = (string)SVProtoDatabase.GetSetting("SoftCostCurrency");
		string pearlCurrency = (string)SVProtoDatabase.GetSetting("HardCostCurrency");

		foreach (ProtoQuestReward reward in rewards)
		{
			if (reward.item == coinCurrency)
			{
				TrackEconomy(reward.amount, coinCurrency, "inflow", "quest_complete", quest.id, null, null);
			}
			else if (reward.item == pearlCurrency)
			{
				TrackEconomy(reward.amount, pearlCurrency, "inflow", "game_grant", "quest", quest.id, null);
			}
			else if (reward.item == "xp")
			{
				TrackCount(kGameActions, "xp", "quest", quest.id, kUnspecifiedFieldValue, WellezoConvert.ToStringInvariant(reward.amount), 1);
			}
			else
			{
				foreach (string pearlName in kPearlNames)
				{
					if (reward.item == pearlName)
					{
						TrackEconomy(reward.amount, pearlName, "inflow", "quest", quest.id, null, null);
					}
				}
			}

			TrackSpecialInventoryGain(reward.item, reward.amount, "quest_complete", quest.id);
		}
	}
	#endregion

	/// <summary>
	/// Granted items carry no spend and are ignored, and each purchase cost entry becomes a
	/// separate outflow.
	/// </summary>
	private void MarketBuyCompleteHandler(string itemId, IProtoMarketItem buyableItem, string category, bool isGranted, bool wasStored)
	{
		if (buyableItem == null || buyableItem.currentPurchaseCosts == null || isGranted)
		{
			return;
		}

		foreach (KeyValuePair<string, int> cost in buyableItem.currentPurchaseCosts)
		{
			string saleName = ItemManager.Instance.GetItemSaleName(itemId);
			TrackEconomy(-cost.Value, cost.Key, "outflow", "market", category, itemId, saleName);
		}
	}

	private void EventPhaseTimeGateBuyThroughHandler(int amount, string currency, string phaseName, string eventId)
	{
		TrackEconomy(-amount, currency, "outflow", "event", "time_gate_buy", phaseName, eventId);
	}

	/// <summary>
	/// A quest skip is logged only while the task's quest can still be found.
	/// </summary>
	private void TaskBuyoutHandler(string currency, int amount, ProtoQuestTask task)
	{
		SVQuestManager questManager = SVQuestManager.Instance;
		ProtoQuest quest = questManager.GetQuest(task.quest);
		if (quest != null)
		{
			TrackEconomy(-amount, currency, "outflow", "quest_skip", quest.questLine, quest.id, task.id);
		}
	}

	/// <summary>
	/// Only currencies present in the reward map are logged, since TryGetValue leaves missing ones
	/// out.
	/// </summary>
	private void TreasureRewardsAppliedHandler(Dictionary<string, int> rewardMap, string mapChunkName)
	{
		int coins = 0;
		string coinCurrency = (string)SVProtoDatabase.GetSetting("SoftCostCurrency");
		string pearlCurrency = (string)SVProtoDatabase.GetSetting("HardCostCurrency");
		int pearls = 0;

		if (rewardMap.TryGetValue(coinCurrency, out coins))
		{
			TrackEconomy(coins, coinCurrency, "inflow", "treasure_chest", null, mapChunkName, null);
		}

		if (rewardMap.TryGetValue(pearlCurrency, out pearls))
		{
			TrackEconomy(pearls, pearlCurrency, "inflow", "game_grant", "treasure_chest", mapChunkName, null);
		}

		foreach (string pearlName in kPearlNames)
		{
			int specialPearls = 0;
			if (rewardMap.TryGetValue(pearlName, out specialPearls))
			{
				TrackEconomy(specialPearls, pearlName, "inflow", "treasure_chest", null, mapChunkName, null);
			}
		}
	}

	#region Crafting
	/// <summary>
	/// One fast finish can send several records: an event count for event items, a themed outflow
	/// for themed items, a single fast-finish count when paid with elbowgrease, and in every case
	/// the general speedup outflow.
	/// </summary>
	private void CraftingFastFinishHandler(int amount, string currency, string craftingStatsToken, string buildingId, string craftedItem, int craftingAmount, int secondsRemaining)
	{
		ProtoInventoryItem itemProto = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(craftedItem);
		if (itemProto != null && !string.IsNullOrEmpty(itemProto.forEventId))
		{
			IEventTypeV2Context eventContext = EventV2Manager.GetEventContextStatic(itemProto.forEventId);
			if (eventContext != null)
			{
				TrackCount(kGameActions, itemProto.forEventId, "speedup", craftedItem, WellezoConvert.ToStringInvariant(craftingAmount), eventContext.GetStatsGenus(), 1);
			}
		}

		if (itemProto != null && itemProto.themedItem)
		{
			string themeId = ThemedContentManager.GetActiveThemeId();
			TrackEconomy(-amount, currency, "outflow", "speedup", "crafting", themeId + ":" + craftedItem, null);
		}

		if (currency == "elbowgrease")
		{
			TrackCount(kGameActions, craftingStatsToken, CraftingManager.GetBaseId(buildingId), "use_single_fast_finish", craftedItem, 1);
		}

		// Only the part of buildingId before the first comma is used, so bakery,3 becomes bakery.
		TrackEconomy(-amount, currency, "outflow", "speedup", craftingStatsToken, buildingId.Split(',')[0] + ":" + craftedItem, WellezoConvert.ToStringInvariant(secondsRemaining));
	}

	/// <summary>
	/// Counts each bought ingredient, then rewrites each entry of purchasedResourceIds in place to
	/// "id xN", which changes the caller's list. The quantities list must have at least as many
	/// entries as the id list.
	/// </summary>
	private void CraftRequirementsBuyoutHandler(int amount, string currency, string craftingStatsToken, string buildingId, string craftedItem, int craftingAmount, List<string> purchasedResourceIds, List<int> purchasedResourceQuantities)
	{
		for (int i = 0; i < purchasedResourceIds.Count; i++)
		{
			TrackCount(kGameActions, "crafting", CraftingManager.GetBaseId(buildingId), "buy_ingredients", purchasedResourceIds[i], 1);
			purchasedResourceIds[i] = purchasedResourceIds[i] + " x" + purchasedResourceQuantities[i];
		}

		// Ids flour and egg with quantities 2 and 1 give flour x2:egg x1.
		TrackEconomy(-amount, currency, "outflow", "buythrough_resources", craftingStatsToken, buildingId.Split(',')[0] + ":" + craftedItem, string.Join(":", purchasedResourceIds.ToArray()));

		ProtoInventoryItem itemProto = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(craftedItem);
		if (itemProto != null && !string.IsNullOrEmpty(itemProto.forEventId))
		{
			IEventTypeV2Context eventContext = EventV2Manager.GetEventContextStatic(itemProto.forEventId);
			if (eventContext != null)
			{
				TrackCount(kGameActions, itemProto.forEventId, "buy", craftedItem, WellezoConvert.ToStringInvariant(craftingAmount), eventContext.GetStatsGenus(), 1);
			}
		}

		if (itemProto != null && itemProto.themedItem)
		{
			string themeId = ThemedContentManager.GetActiveThemeId();
			TrackEconomy(-amount, currency, "outflow", "buythrough_resources", craftingStatsToken, themeId + ":" + craftedItem, null);
		}
	}

	/// <summary>
	/// Only items tied to an event with a context produce a completion stat.
	/// </summary>
	private void CraftingFinishedHandler(CraftingJob job)
	{
		ProtoInventoryItem itemProto = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(job.RewardName);
		if (itemProto != null && !string.IsNullOrEmpty(itemProto.forEventId))
		{
			IEventTypeV2Context eventContext = EventV2Manager.GetEventContextStatic(itemProto.forEventId);
			if (eventContext != null)
			{
				TrackCount(kGameActions, itemProto.forEventId, "complete", job.RewardName, WellezoConvert.ToStringInvariant(job.RewardCount), eventContext.GetStatsGenus(), 1);
			}
		}
	}
	#endregion

	/// <summary>
	/// XP comes from the building's direct build reward when that reward is xp. Otherwise the
	/// construction loot table of a multi-stage building is previewed without boosts, looking for
	/// an xp entry.
	/// </summary>
	private void BuildingConstructionCompletedHandler(string protoInstanceName)
	{
		ProtoData protoData = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(protoInstanceName);
		IProtoMarketItem marketItem = protoData as IProtoMarketItem;
		if (marketItem != null && marketItem.buildItem == "xp" && marketItem.buildAmount > 0)
		{
			TrackCount(kGameActions, "xp", "building", protoInstanceName, kUnspecifiedFieldValue, WellezoConvert.ToStringInvariant(marketItem.buildAmount), 1);
		}
		else
		{
			IProtoMultiStageBuilding multiStageBuilding = protoData as IProtoMultiStageBuilding;
			if (multiStageBuilding != null)
			{
				string constructionLoot = multiStageBuilding.constructionLoot;
				if (!string.IsNullOrEmpty(constructionLoot))
				{
					Dictionary<string, int> doobers = LootTableManager.Instance.PeekDoobers(constructionLoot, (Dictionary<Boost, Dictionary<string, int>>)null);
					if (doobers != null && doobers.ContainsKey("xp") && doobers["xp"] > 0)
					{
						TrackCount(kGameActions, "xp", "building", protoInstanceName, kUnspecifiedFieldValue, WellezoConvert.ToStringInvariant(doobers["xp"]), 1);
					}
				}
			}
		}
	}

	#region Land expansion
	/// <summary>
	/// Only doobers with a positive xp entry produce a count.
	/// </summary>
	private void LandExpansionDoobersSpawnedHandler(ProtoLandExpansion expansion, Dictionary<string, int> doobers)
	{
		int xp = 0;
		if (doobers.TryGetValue("xp", out xp) && xp > 0)
		{
			TrackCount(kGameActions, "xp", "expansion", expansion.x + ":" + expansion.y, kUnspecifiedFieldValue, WellezoConvert.ToStringInvariant(xp), 1);
		}
	}

	private void LandExpansionCoinPurchasedHandler(ProtoLandExpansion expansion, int coinPurchasePrice)
	{
		TrackEconomy(-coinPurchasePrice, (string)SVProtoDatabase.GetSetting("SoftCostCurrency"), "outflow", "expansions", expansion.x + ":" + expansion.y, kUnspecifiedFieldValue, kUnspecifiedFieldValue);
	}

	/// <summary>
	/// Computes the missing levels and coins; at level 10 against an unlock of 12, and 500 coins
	/// against 800, the result is both_required with 2:300.
	/// </summary>
	private void LandExpansionToasterViewHandler(ProtoLandExpansion expansion)
	{
		int coinsNeeded = 0;
		int levelsNeeded = 0;

		int level = SVLevelManager.Instance.Level;
		if (level < expansion.unlockLevel)
		{
			levelsNeeded = expansion.unlockLevel - level;
		}

		SVPlayer player = SVPlayer.Instance;
		SVInventory inventory = player.GetInventory("currency");
		int coins = inventory.GetCount((string)SVProtoDatabase.GetSetting("SoftCostCurrency"));
		if (coins < expansion.unlockCoins)
		{
			coinsNeeded = expansion.unlockCoins - coins;
		}

		string expansionId = expansion.x + ":" + expansion.y;
		if (coinsNeeded > 0 && levelsNeeded > 0)
		{
			TrackCount(kGameActions, "expansions", expansionId, "view_dialog", "both_required", levelsNeeded + ":" + coinsNeeded, 1);
		}
		else if (coinsNeeded > 0)
		{
			TrackCount(kGameActions, "expansions", expansionId, "view_dialog", "coins_required", WellezoConvert.ToStringInvariant(coinsNeeded), 1);
		}
		else if (levelsNeeded > 0)
		{
			TrackCount(kGameActions, "expansions", expansionId, "view_dialog", "level_required", WellezoConvert.ToStringInvariant(levelsNeeded), 1);
		}
		else
		{
			TrackCount(kGameActions, "expansions", expansionId, "view_dialog", "requirements_met", 1);
		}
	}

	private void ViewAdjacentWarnHandler(ProtoLandExpansion expansion)
	{
		TrackCount(kGameActions, "expansions", expansion.x + ":" + expansion.y, "view_dialog", "adjacent_expansion", 1);
	}
	#endregion

	#region In app purchase
	/// <summary>
	/// A null currency yields null, and the IAP handlers then send nothing.
	/// </summary>
	private string GetCurrencyPurchaseString(string currency)
	{
		if (currency != null)
		{
			return "add_" + currency;
		}
		return null;
	}

	private void PackagePurchaseRequestHandler(string currency, string packageId, string pageType)
	{
		string purchaseString = GetCurrencyPurchaseString(currency);
		if (purchaseString != null)
		{
			TrackCount(kHudClicks, "in_app_purchase", purchaseString, "click_to_purchase", packageId, pageType, 1);
		}
	}

	/// <summary>
	/// Sent for any view event and for both force-upgrade types; the minimum app version and the
	/// lowercased message type name fill the taxonomy.
	/// </summary>
	private void SystemMessageEvent(string eventType, SVSystemMessageManager.SystemMessageType messageType, long minRequiredAppVersion)
	{
		if (eventType == "view" || messageType == SVSystemMessageManager.SystemMessageType.ForceUpgrade || messageType == SVSystemMessageManager.SystemMessageType.ForceUpgradeForCloudSync)
		{
			TrackCount("dialog", "system_message", WellezoConvert.ToStringInvariant(minRequiredAppVersion), eventType, WellezoConvert.ToStringInvariant(messageType).ToLower(), 1);
		}
	}

	private void ViewIAPPageHandler(string currency, string pageType)
	{
		string purchaseString = GetCurrencyPurchaseString(currency);
		if (purchaseString != null)
		{
			TrackCount(kHudClicks, "in_app_purchase", purchaseString, "view", pageType, 1);
		}
	}
	#endregion

	private void CheatHandler(string kingdom, string phylum)
	{
		TrackCount("cheat", kingdom, phylum, 1);
	}

	#region Notifications
	/// <summary>
	/// The session zid, or 0 without a session, is the recipient. The AllowLocalNotifSentStat
	/// runtime flag, default true, can turn these stats off, and the send time goes into genus.
	/// </summary>
	public void LocalNotificationSentHandler(string notificationType, string creativeId, string trackData, long unixTime)
	{
		List<long> zids = new List<long>(0);
		if (DapiClientV2.Singleton.CurrentSessionObject != null)
		{
			zids.Add(DapiClientV2.Singleton.CurrentSessionObject.Zid);
		}
		else
		{
			zids.Add(0L);
		}

		bool allowSentStat = SVZRuntime.GetOrDefault("AllowLocalNotifSentStat", true);
		if (allowSentStat)
		{
			TrackMessage(zids, "local_notif", "sent", notificationType, trackData, creativeId, WellezoConvert.ToStringInvariant(unixTime), null);
		}
	}

	/// <summary>
	/// Returns empty text for a missing key and null for a value that is not a string.
	/// </summary>
	private string GetLocalNotifUserInfo(Dictionary<string, object> dict, string key)
	{
		string value = string.Empty;
		if (dict.ContainsKey(key))
		{
			value = dict[key] as string;
		}
		return value;
	}

	/// <summary>
	/// Subcategory falls back to the creative id when the tracker subcategory is missing or empty.
	/// </summary>
	public void LocalNotificationReceivedHandler(Dictionary<string, object> userInfo)
	{
		string category = GetLocalNotifUserInfo(userInfo, "TrackerCategory");
		string subcategory = GetLocalNotifUserInfo(userInfo, "TrackerSubCategory");
		string family = GetLocalNotifUserInfo(userInfo, "TrackerFamily");
		if (string.IsNullOrEmpty(subcategory))
		{
			subcategory = GetLocalNotifUserInfo(userInfo, "CreativeId");
		}
		TrackLocalNotifClickThrough(category, subcategory, family);
	}

	/// <summary>
	/// Null notifications are ignored; the recipient rule is the same as for local sends.
	/// </summary>
	public void TrackLocalNotifStatus(LocalNotif notif, string status)
	{
		if (notif == null)
		{
			return;
		}

		List<long> zids = new List<long>(0);
		if (DapiClientV2.Singleton.CurrentSessionObject != null)
		{
			zids.Add(DapiClientV2.Singleton.CurrentSessionObject.Zid);
		}
		else
		{
			zids.Add(0L);
		}

		TrackMessage(zids, "local_notif", status, notif.TrackCategory, notif.TrackSubCategory, notif.CreativeId, notif.TrackFamily, null);
	}

	/// <summary>
	/// Click-throughs need a session; category, subcategory and family fill kingdom, phylum and
	/// class.
	/// </summary>
	private void TrackLocalNotifClickThrough(string category, string subcategory, string family)
	{
		WellezoUsersession sessionObject = DapiClientV2.Singleton.CurrentSessionObject;
		if (Tracker == null || sessionObject == null)
		{
			return;
		}

		Taxonomy formattedTax = GetFormattedTaxonomy(category, subcategory, family, null, null);
		Tracker.LogMessageClick(null, "local_notif", null, null, null, null, null, "click", null, null, formattedTax);
	}

	/// <summary>
	/// Depth-first search for a string under key: the current level is checked first, then nested
	/// dictionaries in enumeration order, and the first non-null nested match wins. If the key
	/// exists at a level but holds a non-string, null is returned without searching deeper.
	/// </summary>
	private string GetValueFromDictRecursive(Dictionary<string, object> dict, string key)
	{
		if (dict == null)
		{
			return null;
		}

		if (dict.ContainsKey(key))
		{
			return dict[key] as string;
		}

		foreach (KeyValuePair<string, object> kvp in dict)
		{
			if (kvp.Value is Dictionary<string, object>)
			{
				string value = GetValueFromDictRecursive(kvp.Value as Dictionary<string, object>, key);
				if (value != null)
				{
					return value;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// destinationId must parse as a 64-bit number, otherwise Convert.ToInt64 throws.
	/// </summary>
	public void PushNotificationSentHandler(string destinationId, string eventName, string trackData, long unixTime)
	{
		List<long> zids = new List<long>(0);
		zids.Add(Convert.ToInt64(destinationId));
		TrackMessage(zids, "push_notif", "sent", eventName, trackData, string.Empty, WellezoConvert.ToStringInvariant(unixTime), null);
	}

	/// <summary>
	/// Click-throughs are tracked only when the payload holds a non-empty sendkey at any depth.
	/// </summary>
	public void PushNotificationReceivedHandler(Dictionary<string, object> userInfo)
	{
		string sendKey = GetValueFromDictRecursive(userInfo, "sendkey");
		if (userInfo != null && !string.IsNullOrEmpty(sendKey))
		{
			TrackPushNotifClickThrough(sendKey);
		}
	}

	/// <summary>
	/// Logs both a clicked message for the current player and a click on the send key.
	/// </summary>
	private void TrackPushNotifClickThrough(string sendKey)
	{
		WellezoUsersession sessionObject = DapiClientV2.Singleton.CurrentSessionObject;
		if (Tracker == null || sessionObject == null)
		{
			return;
		}

		Tracker.LogMessage(new Zid[1] { new Zid(WellezoConvert.ToStringInvariant(sessionObject.Zid)) }, "push_notif", sendKey, status: "clicked");
		Tracker.LogMessageClickSendKey(sendKey);
	}
	#endregion

	#region Entities
	/// <summary>
	/// Successful placements of workshops, mills or decorations count as moves; failed placements,
	/// entities without a data script and other proto types are ignored.
	/// </summary>
	private void EntityMoveHandler(GameObject item, bool result)
	{
		if (!result)
		{
			return;
		}

		SVDataScript dataScript = item.GetComponent<SVDataScript>();
		if (dataScript == null)
		{
			return;
		}

		ProtoData protoData = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(dataScript.ProtoInstanceName);
		if (protoData == null)
		{
			return;
		}

		if (protoData is ProtoWorkshop)
		{
			TrackCount(kGameActions, "crafting", protoData.id, "move", 1);
		}
		else if (protoData is ProtoMill)
		{
			TrackCount(kGameActions, "mills", protoData.id, "move", 1);
		}
		else if (protoData is ProtoDecoration)
		{
			TrackCount(kGameActions, "decorations", protoData.id, "move", 1);
		}
	}

	/// <summary>
	/// Storing, unstoring and selling use the same type mapping as moves.
	/// </summary>
	private void EntityStoredHandler(string itemId)
	{
		ProtoData protoData = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(itemId);
		if (protoData == null)
		{
			return;
		}

		if (protoData is ProtoWorkshop)
		{
			TrackCount(kGameActions, "crafting", protoData.id, "stored", 1);
		}
		else if (protoData is ProtoMill)
		{
			TrackCount(kGameActions, "mills", protoData.id, "stored", 1);
		}
		else if (protoData is ProtoDecoration)
		{
			TrackCount(kGameActions, "decorations", protoData.id, "stored", 1);
		}
	}

	private void EntityUnstoredHandler(string itemId)
	{
		ProtoData protoData = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(itemId);
		if (protoData == null)
		{
			return;
		}

		if (protoData is ProtoWorkshop)
		{
			TrackCount(kGameActions, "crafting", protoData.id, "unstored", 1);
		}
		else if (protoData is ProtoMill)
		{
			TrackCount(kGameActions, "mills", protoData.id, "unstored", 1);
		}
		else if (protoData is ProtoDecoration)
		{
			TrackCount(kGameActions, "decorations", protoData.id, "unstored", 1);
		}
	}

	private void EntitySellHandler(string itemId)
	{
		ProtoData protoData = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(itemId);
		if (protoData == null)
		{
			return;
		}

		if (protoData is ProtoWorkshop)
		{
			TrackCount(kGameActions, "crafting", protoData.id, "sell", 1);
		}
		else if (protoData is ProtoMill)
		{
			TrackCount(kGameActions, "mills", protoData.id, "sell", 1);
		}
		else if (protoData is ProtoDecoration)
		{
			TrackCount(kGameActions, "decorations", protoData.id, "sell", 1);
		}
	}
	#endregion

	#region Crafting jobs
	/// <summary>
	/// Workshop names are reduced to their base id before reporting.
	/// </summary>
	private void CraftingJobAddedHandler(CraftingJob job)
	{
		TrackCount(kGameActions, "crafting", CraftingManager.GetBaseId(job.WorkshopName), "start_craft", job.RewardName, 1);
	}

	private void CraftingJobCollectedHandler(CraftingJob job)
	{
		TrackCount(kGameActions, "crafting", CraftingManager.GetBaseId(job.WorkshopName), "collect_craft", job.RewardName, 1);
	}

	private void CraftingViewDialogHandler(string workshopId)
	{
		TrackCount(kGameActions, "crafting", CraftingManager.GetBaseId(workshopId), "view_dialog", 1);
	}

	/// <summary>
	/// The remaining seconds are the count value.
	/// </summary>
	private void CraftingViewSpeedupHandler(string workshopId, string rewardName, int remainingSeconds)
	{
		TrackCount(kGameActions, "crafting", CraftingManager.GetBaseId(workshopId), "view_speedup", rewardName, remainingSeconds);
	}
	#endregion

	#region Mills
	/// <summary>
	/// Three overloads serve the three stage event types; each checks that the item has the
	/// expected proto before counting a start.
	/// </summary>
	private void ObjectWaitStartedHandler(MillStage stage, string itemId)
	{
		ProtoMill millProto = SVProtoDatabase.GetDataByTypeAndId<ProtoMill>(itemId);
		if (millProto != null)
		{
			TrackCount(kGameActions, "mills", itemId, "start_mill", 1);
		}
	}

	/// <summary>
	/// Crops are reported under mills as well.
	/// </summary>
	private void ObjectWaitStartedHandler(GenericCropStage stage, string itemId)
	{
		ProtoCrop cropProto = SVProtoDatabase.GetDataByTypeAndId<ProtoCrop>(itemId);
		if (cropProto != null)
		{
			TrackCount(kGameActions, "mills", itemId, "start_mill", 1);
		}
	}

	private void ObjectWaitStartedHandler(ObjectWaitStage stage, string itemId)
	{
		ProtoMill millProto = SVProtoDatabase.GetDataByTypeAndId<ProtoMill>(itemId);
		if (millProto != null)
		{
			TrackCount(kGameActions, "mills", itemId, "start_mill", 1);
		}
	}

	/// <summary>
	/// Splits the loot into mastery and regular items, each formatted as item(amount) with a
	/// trailing comma; wheat 3 and xp 2 give wheat(3),xp(2),. Mastery amounts get a mastery_
	/// prefix. Genus is taken from the last event item's stats genus and from the last mastery
	/// tier.
	/// </summary>
	private void ObjectTapStageCollectHandler(string itemId, Dictionary<string, int> lootItems)
	{
		ProtoData protoData = SVProtoDatabase.GetDataByID(itemId);
		if (protoData == null || !(protoData is ProtoMill) && !(protoData is ProtoCrop))
		{
			return;
		}

		StringBuilder masteryLoot = new StringBuilder();
		StringBuilder regularLoot = new StringBuilder();
		string eventGenus = string.Empty;
		string masteryGenus = string.Empty;

		foreach (string lootItem in lootItems.Keys)
		{
			// A tier of 0 or more marks a mastery item; tier 2 gives genus mastery_02.
			int masteryTier = MasteryManager.Instance.GetMasteryTierNumberForItem(lootItem);
			if (masteryTier >= 0)
			{
				masteryLoot.Append(lootItem);
				masteryLoot.Append("(");
				masteryLoot.Append("mastery_" + lootItems[lootItem]);
				masteryLoot.Append("),");
				masteryGenus = "mastery_0" + masteryTier;
			}
			else
			{
				if (lootItem == "xp")
				{
					Instance.TrackCount(kGameActions, "xp", "mill", itemId, string.Empty, WellezoConvert.ToStringInvariant(lootItems[lootItem]), 1);
				}
				regularLoot.Append(lootItem);
				regularLoot.Append("(");
				regularLoot.Append(lootItems[lootItem]);
				regularLoot.Append("),");
			}

			ProtoInventoryItem itemProto = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(lootItem);
			if (itemProto != null && !string.IsNullOrEmpty(itemProto.forEventId))
			{
				IEventTypeV2Context eventContext = EventV2Manager.GetEventContextStatic(itemProto.forEventId);
				if (eventContext != null)
				{
					eventGenus = eventContext.GetStatsGenus();
				}
			}
		}

		TrackCount(kGameActions, "mills", itemId, "collect_mill", WellezoConvert.ToStringInvariant(regularLoot), eventGenus, 1);
		// A second collect count is sent only when mastery loot exists.
		if (masteryLoot.Length > 0)
		{
			TrackCount(kGameActions, "mills", itemId, "collect_mill", WellezoConvert.ToStringInvariant(masteryLoot), masteryGenus, 1);
		}
	}

	/// <summary>
	/// Only mills and crops are counted.
	/// </summary>
	private void ObjectWaitViewFastFinishHandler(string itemId, int remainingSeconds)
	{
		ProtoData protoData = SVProtoDatabase.GetDataByID(itemId);
		if (protoData != null)
		{
			if (protoData is ProtoMill || protoData is ProtoCrop)
			{
				TrackCount(kGameActions, "mills", itemId, "view_speedup", remainingSeconds);
			}
		}
	}
	#endregion

	#region Adventure dialogs
	/// <summary>
	/// The ruin's track type is the kingdom.
	/// </summary>
	private void AdventureUnlockHandler(string adventureId)
	{
		TrackCount(kGameActions, SVProtoDatabase.GetDataByTypeAndId<ProtoRuin>(adventureId).TrackType, adventureId, "unlock", 1);
	}

	/// <summary>
	/// Reports whether any exploring hero is available, and a shortfall for the entry requirements.
	/// missingItems keeps the shortfall of the last short requirement in enumeration order rather
	/// than a sum: short by 2 and then by 5 gives 5.
	/// </summary>
	private void AdventureViewDialogHandler(string adventureId)
	{
		HeroManager heroManager = HeroManager.Instance;
		RuinBehavior ruin = heroManager.GetRuin(adventureId);
		if (ruin == null)
		{
			return;
		}

		int availableHeroes = 0;
		HashSet<string> exploreHeroes = heroManager.ExploreHeroes;
		foreach (string heroId in exploreHeroes)
		{
			HeroBehavior hero = heroManager.GetHero(heroId);
			if (hero != null && hero.IsAvailable)
			{
				availableHeroes++;
			}
		}

		int missingItems = 0;
		SVPlayer player = SVPlayer.Instance;
		SVInventory inventory = player.GetInventory("currency");
		Dictionary<string, int> requirements = ruin.GetEntryRequirements();
		foreach (string requirement in requirements.Keys)
		{
			int count = inventory.GetCount(requirement);
			if (count < requirements[requirement])
			{
				missingItems = requirements[requirement] - count;
			}
		}

		string heroStatus = availableHeroes > 0 ? "heroes_ready" : "no_heroes_available";
		string craftStatus = missingItems > 0 ? WellezoConvert.ToStringInvariant(missingItems) : "crafts_ready";
		TrackCount(kGameActions, SVProtoDatabase.GetDataByTypeAndId<ProtoRuin>(adventureId).TrackType, adventureId, "view_dialog", heroStatus, craftStatus, 1);
	}

	private void AdventureViewSpeedupHandler(string adventureId, int secondsRemaining)
	{
		TrackCount(kGameActions, SVProtoDatabase.GetDataByTypeAndId<ProtoRuin>(adventureId).TrackType, adventureId, "view_speedup", secondsRemaining);
	}
	#endregion

	#region Alliance
	/// <summary>
	/// Works out the embassy state in priority order; only the join and manage states send a count,
	/// and manage also carries the alliance id.
	/// </summary>
	private void AllianceViewEmbassyHandler(OpenAllianceDialogOnTap openAllianceDialogOnTapComponent)
	{
		string state;
		if (!AllianceManager.IsUnlocked)
		{
			state = "reach_level_to_unlock";
		}
		else if (!AllianceManager.HasRebuiltEmbassy)
		{
			state = "rebuild_for_coins";
		}
		else if (AllianceManager.CurrentAlliance == null)
		{
			state = "join_co-op";
			TrackCount(kGameActions, "beach_club", state, "view", 1);
		}
		else
		{
			state = "manage_co-op";
			TrackCount(kGameActions, "beach_club", state, "view", AllianceManager.CurrentAlliance.Id, 1);
		}
	}

	private void AllianceCloseEmbassyHandler()
	{
	}

	private void AllianceRebuildHandler()
	{
	}

	private void AllianceSearchHandler(string text)
	{
	}

	private void AllianceRequestJoinHandler(string allianceId)
	{
	}

	private void AllianceRejectedJoinHandler(string allianceId)
	{
	}

	private void AllianceJoinHandler(string allianceId, bool isOwner)
	{
	}

	private void AllianceCreateHandler(bool autoAccept, int levelRequirement, string language)
	{
	}

	private void AllianceQuitHandler(string allianceId)
	{
	}

	private void AllianceAcceptMemberHandler(string allianceId)
	{
	}

	private void AlliancePromoteMemberHandler(string allianceId)
	{
	}

	private void AllianceEjectMemberHandler(string allianceId)
	{
	}

	/// <summary>
	/// Alliance actions send a HUD click and a social record; without an alliance the id slot reads
	/// invalid_alliance_id.
	/// </summary>
	private void AllianceRequestHeroHandler()
	{
		TrackCount(kHudClicks, "social", "chat", "request_hero", 1);
		TrackSocial("farmclub_request", string.Empty, AllianceManager.CurrentAlliance != null ? AllianceManager.CurrentAlliance.Id : "invalid_alliance_id", null, null, null, null, null);
	}

	private void AllianceLendHeroHandler(string lendToPlayerId)
	{
		TrackCount(kHudClicks, "social", "chat", "donate_hero", lendToPlayerId, "1", 1);
		TrackSocial("farmclub_donate", lendToPlayerId, AllianceManager.CurrentAlliance != null ? AllianceManager.CurrentAlliance.Id : "invalid_alliance_id", null, null, null, null, null);
	}

	private void AllianceSendChatHandler()
	{
		TrackCount(kHudClicks, "social", "chat", "post", 1);
		TrackSocial("farmclub_chat", string.Empty, AllianceManager.CurrentAlliance != null ? AllianceManager.CurrentAlliance.Id : "invalid_alliance_id", null, null, null, null, null);
	}

	private void AllianceClearHeroHandler()
	{
	}
	#endregion

	#region Gifting
	/// <summary>
	/// Request types map to gift_request or gift_send, and other types send nothing.
	/// </summary>
	public void TrackSocialGifting(SocialGiftManager.RequestType requestType, string family)
	{
		if (requestType == SocialGiftManager.RequestType.RequestGift)
		{
			TrackSocialGifting("gift_request", family);
		}
		else if (requestType == SocialGiftManager.RequestType.SendGift)
		{
			TrackSocialGifting("gift_send", family);
		}
	}

	/// <summary>
	/// The 3x flag affects only requests.
	/// </summary>
	public void TrackSocialGifting(SocialGiftManager.RequestType requestType, string family, bool is3XMode)
	{
		if (requestType == SocialGiftManager.RequestType.RequestGift)
		{
			string classValue = is3XMode ? "gift_request_3x" : "gift_request_1x";
			TrackSocialGifting(classValue, family);
		}
		else if (requestType == SocialGiftManager.RequestType.SendGift)
		{
			TrackSocialGifting("gift_send", family);
		}
	}

	public void TrackSocialGifting(string classValue, string family, string genus = null)
	{
		TrackCount(kHudClicks, "social", "gifting", classValue, family, genus, 1);
	}
	#endregion

	#region Storage
	/// <summary>
	/// Reports the stored total and the limit as text.
	/// </summary>
	private void StorageOpenDialogHandler(FarmStorageType type)
	{
		int totalItems = FarmStorageManager.Instance.GetTotalItemsCount(type);
		int itemLimit = FarmStorageManager.Instance.CurrentItemLimit(type);
		TrackCount(kGameActions, "storage_buildings", WellezoConvert.ToStringInvariant(type), "view_dialog", WellezoConvert.ToStringInvariant(totalItems), WellezoConvert.ToStringInvariant(itemLimit), 1);
	}

	/// <summary>
	/// For each upgrade requirement, reports the shortfall floored at 0, or ready; 3 owned of 5
	/// required gives 2.
	/// </summary>
	private void StorageOpenUpgradeDialogHandler(FarmStorageType type)
	{
		KeyValuePair<string, int>[] requirements = FarmStorageManager.Instance.LevelUpRequirements(type);
		if (requirements != null)
		{
			foreach (KeyValuePair<string, int> requirement in requirements)
			{
				string itemId = requirement.Key;
				int required = requirement.Value;
				int owned = InventoryHelper.Currency.GetCount(itemId);
				int missing = Mathf.Max(required - owned, 0);
				TrackCount(kGameActions, "storage_buildings", WellezoConvert.ToStringInvariant(type), "upgrade_dialog", itemId, missing > 0 ? WellezoConvert.ToStringInvariant(missing) : "ready", 1);
			}
		}
	}

	private void StorageUpgradeHandler(FarmStorageType type)
	{
		int level = FarmStorageManager.Instance.CurrentLevel(type);
		TrackCount(kGameActions, "storage_buildings", WellezoConvert.ToStringInvariant(type), "upgrade", WellezoConvert.ToStringInvariant(level), 1);
	}
	#endregion

	#region Trading
	/// <summary>
	/// A negative slot number becomes empty text, and the spend is recorded in hard currency.
	/// </summary>
	private void TradingExtraSlotsSpendHandler(string klass, int numSlot, int amount)
	{
		TrackCount(kGameActions, "social_trading", "extra_slots", klass, numSlot >= 0 ? WellezoConvert.ToStringInvariant(numSlot) : string.Empty, WellezoConvert.ToStringInvariant(amount), 1);
		TrackEconomy(-amount, GameProtoDatabase.GetHardCostCurrencyName(), "outflow", "social_trading", "extra_slots", klass, numSlot >= 0 ? WellezoConvert.ToStringInvariant(numSlot) : string.Empty);
	}

	/// <summary>
	/// An empty class means the question button; otherwise the click is counted as a
	/// message-of-the-day click.
	/// </summary>
	private void TradingExtraSlotsMoreInfoHandler(string klass)
	{
		if (string.IsNullOrEmpty(klass))
		{
			TrackCount(kGameActions, "social_trading", "question_button", "click", 1);
		}
		else
		{
			TrackCount(kHudClicks, "motd", "extra_slots", klass, 1);
		}
	}

	/// <summary>
	/// A null tab or item drops the stat; alliance-only purchases send an extra count.
	/// </summary>
	private void TradingBuyItemWithAmountHandler(string tab, string itemId, int amount, bool allianceOnly)
	{
		if (tab == null || itemId == null)
		{
			return;
		}

		TrackCount(kGameActions, "social_trading", "view_buy", "buy", tab, itemId, 1);
		if (allianceOnly)
		{
			TrackCount(kGameActions, "social_trading", "view_buy", "buy_coop", tab, itemId, 1);
		}

		TrackSpecialInventoryGain(itemId, amount, "social_trading", "buy_from_" + tab);
	}

	private void TradingSellItemHandler(string itemId, int amount, bool allianceOnly)
	{
		TrackCount(kGameActions, "social_trading", "view_sell", "sell", itemId, WellezoConvert.ToStringInvariant(amount), 1);
		if (allianceOnly)
		{
			TrackCount(kGameActions, "social_trading", "view_sell", "sell_coop", itemId, WellezoConvert.ToStringInvariant(amount), 1);
		}
	}

	private void TradingCollectSaleHandler(string itemId, int amount, bool allianceOnly)
	{
		TrackCount(kGameActions, "social_trading", "view_sell", "collect_sale", itemId, WellezoConvert.ToStringInvariant(amount), 1);
		if (allianceOnly)
		{
			TrackCount(kGameActions, "social_trading", "view_sell", "collect_sale_coop", itemId, WellezoConvert.ToStringInvariant(amount), 1);
		}
	}
	#endregion

	/// <summary>
	/// Reported once per experiment name for this component's lifetime; the set is not saved.
	/// </summary>
	public void DefaultExperimentValueUsedHandler(string experimentName, int val)
	{
		if (!_experimentsUsedDefault.Contains(experimentName))
		{
			TrackCount("experiments", "used_default", experimentName, val);
			_experimentsUsedDefault.Add(experimentName);
		}
	}

	/// <summary>
	/// Builds item and amount lists that end in semicolons, such as shell;xp; and 3;20;. When
	/// several offers share an item, the last one sets the amount.
	/// </summary>
	public void OnLighthouseMerchantAllOrdersCompleteHandler(LighthouseMerchantDialog merchantDialog)
	{
		if (merchantDialog.Offers == null || merchantDialog.Offers.Count == 0)
		{
			return;
		}

		string lighthouseCurrency = (string)SVProtoDatabase.GetSetting("LHCurrency");
		string items = string.Empty;
		string amounts = string.Empty;
		int currencyAmount = 0;
		int xpAmount = 0;

		foreach (MerchantOffer offer in merchantDialog.Offers)
		{
			items = items + offer.itemId + ';';
			amounts += offer.amount + ";";
			if (offer.itemId == lighthouseCurrency)
			{
				currencyAmount = offer.amount;
			}
			if (offer.itemId == "xp")
			{
				xpAmount = offer.amount;
			}
		}

		TrackEconomy(currencyAmount, lighthouseCurrency, "inflow", "lighthouse", items, amounts, kUnspecifiedFieldValue);
		TrackCount(kGameActions, "lighthouse", "completed", items, currencyAmount.ToString() + "; " + xpAmount.ToString(), amounts, 1);
	}

	private void OnFBLoginAttempted(bool success)
	{
		TrackVisit(null);
	}

	/// <summary>
	/// Ids that fail to parse become 0, because TryParse leaves 0 on failure.
	/// </summary>
	protected void OnPlayerIDChanged(string newID, string oldID)
	{
		if (newID != oldID)
		{
			long newPlayerId = 0;
			long oldPlayerId = 0;
			long.TryParse(newID, out newPlayerId);
			long.TryParse(oldID, out oldPlayerId);
			TrackAssociateWithDeviceId("snuid_playerid_swap", value2: newPlayerId, value3: oldPlayerId);
		}
	}

	/// <summary>
	/// Completes the IAP readiness timer that HandleAuthenticate starts; readiness that fails
	/// leaves the timer pending.
	/// </summary>
	protected void HandleIAPOnReady(object sender, OnReadyEventArgs e)
	{
		if (e.Status == InAppPurchaseStatus.Success)
		{
			CompleteTrackPerf(IAPManager.PERF_TRACK_READY);
		}
	}

	/// <summary>
	/// On each authentication: restarts the IAP readiness timer, tries to log the install, logs a
	/// device session association for automatic logins that hold a Facebook session with a nonzero
	/// id, and registers any known email for push.
	/// </summary>
	private void HandleAuthenticate(WellezoUsersession session, bool autoFlag)
	{
		InitTrackPerf(IAPManager.PERF_TRACK_READY);
		TrackInstall();

		if (autoFlag)
		{
			WellezoUsersession facebookSession = WellezoUsersessionManager.Singleton.GetSession(ZDKSNID.Facebook, false);
			if (facebookSession != null && facebookSession.Zid != 0)
			{
				TrackAssociateWithDeviceId("device_session");
			}
		}

		if (!string.IsNullOrEmpty(WellezoMiSocial.Email))
		{
			PushNotificationManager.RegisterEmail(WellezoMiSocial.Email);
		}
	}

	private void OnFacebookLoginError(string errorCode)
	{
		TrackCount("auth", "facebook_login_error", errorCode, 1);
	}

	private void OnLoginWaitDialogClose()
	{
		TrackCount("auth", "login_wait_cancel", 1);
	}

	/// <summary>
	/// Starting and finishing a debris clear count as view and clear; clearing tools count
	/// separately under geode_obstructions.
	/// </summary>
	private void HandleSVGameNotificationsStartClearDebris(string id, bool hasCustomSound)
	{
		TrackCount(kGameActions, "clearing", id, "view", 1);
	}

	private void HandleSVGameNotificationsClearDebris(string id, string toolId, bool hasCustomSound)
	{
		TrackCount(kGameActions, "clearing", id, "clear", 1);
	}

	private void HandleSVGameNotificationsClearingPartUsed(string id, string toolId)
	{
		TrackCount(kGameActions, "geode_obstructions", "use_geode", toolId, 1);
	}

	private void HandleStorageDeleteResource(FarmStorageType type, string itemId, int amountDeleted)
	{
		TrackCount(kGameActions, "storage_buildings", WellezoConvert.ToStringInvariant(type), "delete", itemId, WellezoConvert.ToStringInvariant(amountDeleted), 1);
	}

	/// <summary>
	/// Sends the crash stat once and clears the flag, so a later load does not resend it.
	/// </summary>
	private void OnLastSessionCrash()
	{
		if (_lastSessionCrashed)
		{
			_lastSessionCrashed = false;
			TrackCount("performance", "crash", 1);
		}
	}

	private void OnAchievementCompleted(string id)
	{
		TrackCount(kHudClicks, "farm_house", "achievements", "earned", id, 1);
	}

	#region User blob
	/// <summary>
	/// Times are stored as milliseconds since SVTime.Epoch, so one day after the epoch is 86400000;
	/// the purchased ledger is stored as a nested dictionary.
	/// </summary>
	public BlobSaveDictionary GetBlobDataToSave()
	{
		return new BlobSaveDictionary()
		{
			{ kSessionStartField, (_lastSessionStartDateTime - SVTime.Epoch).TotalMilliseconds },
			{ kLastSesstionStartStatTimeField, (LastSessionStartStatDateTime - SVTime.Epoch).TotalMilliseconds },
			{ kSessionCountField, _sessionCountToday },
			{ "currencyPurchased", new BlobSaveDictionary(currencyPurchased.GetEnumerator(), true) }
		};
	}

	/// <summary>
	/// Each field is restored only when present: a missing time keeps its current value and a
	/// missing count keeps the current count. When present, the ledger is replaced entirely.
	/// </summary>
	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		if (membersAndValues.ContainsKey(kSessionStartField))
		{
			_lastSessionStartDateTime = SVTime.Epoch.AddMilliseconds(membersAndValues.GetOrDefault(kSessionStartField, 0d));
		}

		if (membersAndValues.ContainsKey(kLastSesstionStartStatTimeField))
		{
			LastSessionStartStatDateTime = SVTime.Epoch.AddMilliseconds(membersAndValues.GetOrDefault(kLastSesstionStartStatTimeField, 0d));
		}

		_sessionCountToday = membersAndValues.GetOrDefault(kSessionCountField, _sessionCountToday);

		if (membersAndValues.ContainsKey("currencyPurchased"))
		{
			currencyPurchased.Clear();
			foreach (KeyValuePair<string, object> kvp in membersAndValues.GetDictionary("currencyPurchased"))
			{
				currencyPurchased[kvp.Key] = Convert.ToInt32(kvp.Value);
			}
		}
	}
	#endregion

	#region Special inventory
	/// <summary>
	/// These overloads flatten reward lists into item-quantity pairs; null collections send
	/// nothing.
	/// </summary>
	public void TrackSpecialInventoryGain(List<ItemReward> rewards, string sourceCategory, string sourceSubcategory)
	{
		if (rewards != null)
		{
			foreach (ItemReward reward in rewards)
			{
				TrackSpecialInventoryGain(reward, sourceCategory, sourceSubcategory);
			}
		}
	}

	public void TrackSpecialInventoryGain(ICollection<KeyValuePair<string, int>> rewards, string sourceCategory, string sourceSubcategory)
	{
		if (rewards != null)
		{
			foreach (KeyValuePair<string, int> reward in rewards)
			{
				TrackSpecialInventoryGain(reward.Key, reward.Value, sourceCategory, sourceSubcategory);
			}
		}
	}

	public void TrackSpecialInventoryGain(ItemReward reward, string sourceCategory, string sourceSubcategory)
	{
		TrackSpecialInventoryGain(reward.ItemId, reward.Quantity, sourceCategory, sourceSubcategory);
	}

	/// <summary>
	/// Only gains above 0 of items listed in the runtime configuration are reported.
	/// </summary>
	public void TrackSpecialInventoryGain(string itemName, int delta, string sourceCategory, string sourceSubcategory)
	{
		if (delta > 0 && InventoryGainStatItems != null && InventoryGainStatItems.Contains(itemName))
		{
			TrackCount(kGameActions, "special_inventory_gain_v2", sourceCategory, sourceSubcategory, itemName, delta);
		}
	}

	/// <summary>
	/// A separate stat for direct increases to the currency inventory, with empty kingdom and
	/// phylum.
	/// </summary>
	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		if (inventoryName == "currency" && delta > 0 && InventoryGainStatItems != null && InventoryGainStatItems.Contains(itemName))
		{
			Instance.TrackCount(kGameActions, "special_inventory_gain", string.Empty, string.Empty, itemName, delta);
		}
	}

	/// <summary>
	/// Replaces the list entirely on every runtime load or change.
	/// </summary>
	private void OnZRuntimeChanged()
	{
		InventoryGainStatItems = SVZRuntime.GetList("InventoryGainStatItems");
	}
	#endregion

	/// <summary>
	/// Forwards to the currency transaction log instead of sending a stat.
	/// </summary>
	public void InventoryCurrencyChangedHandler(string reason, string currency, int amount, string itemDescription = null)
	{
		CurrencyTransactionsBlobManager.AddCurrencyTransaction(reason, currency, amount, itemDescription);
	}

	public void InventoryCurrencyClampedHandler(string currency, int amount)
	{
		TrackCount("inv_clamp", currency, amount);
	}

	/// <summary>
	/// The recipient is 0 and the creative is empty; the current unix time goes into genus.
	/// </summary>
	public void StoryPostedHandler(string actionPath, string objectType, string objectPath)
	{
		string creative = string.Empty;
		long unixTime = SVTime.CurrentUnix();
		List<long> zids = new List<long>(0);
		zids.Add(0L);
		TrackMessage(zids, "open_graph", "sent", actionPath, objectType, creative, WellezoConvert.ToStringInvariant(unixTime), null);
	}

	private void OnDidHitBlobLoadLimit()
	{
		TrackCount("blob_load", "entity_limit", 1);
	}

	#region FPS
	/// <summary>
	/// Sums timeScale / deltaTime for each frame and averages when the window ends; 60 frames of
	/// 1/60 s at timeScale 1 give 60. At timeScale 0 each frame adds 0.
	/// </summary>
	private void UpdateFPS()
	{
		if (fpsEnabled)
		{
			fpsTimeleft -= Time.deltaTime;
			fpsAccum += Time.timeScale / Time.deltaTime;
			fpsFrames++;

			if (fpsTimeleft <= 0)
			{
				float fps = fpsAccum / fpsFrames;
				TrackCount("performance", "fps", Mathf.RoundToInt(fps));
				fpsEnabled = false;
			}
		}
	}

	/// <summary>
	/// Opens a one-second window unless one is already open.
	/// </summary>
	private void MeasureFPS()
	{
		if (!fpsEnabled)
		{
			fpsEnabled = true;
			fpsTimeleft = 1f;
			fpsAccum = 0f;
			fpsFrames = 0;
		}
	}

	/// <summary>
	/// The first measurement comes 2 minutes after startup, then one every 5 minutes for as long as
	/// the component lives.
	/// </summary>
	private IEnumerator ScheduleFPS()
	{
		yield return new WaitForSeconds(120f);
		while (true)
		{
			MeasureFPS();
			yield return new WaitForSeconds(300f);
		}
	}
	#endregion

	#region Sample rates
	/// <summary>
	/// Rebuilds once after each cache reset. An empty or non-object setting leaves an empty list,
	/// which gives a rate of 1 for everything; entries whose value cannot convert to float are
	/// skipped.
	/// </summary>
	private void RefreshSampleRatesIfNecessary()
	{
		if (sampleRates == null)
		{
			sampleRates = new List<SampleRateEntry>();

			string sampleRateSetting = (string)SVProtoDatabase.GetSetting("StatSampleRates");
			if (string.IsNullOrEmpty(sampleRateSetting))
			{
				return;
			}

			Dictionary<string, object> rates = Legacy.Wellezo.Zdk.ZMiniJSON.Json.Deserialize(sampleRateSetting) as Dictionary<string, object>;
			if (rates == null)
			{
				return;
			}

			foreach (KeyValuePair<string, object> kvp in rates)
			{
				try
				{
					sampleRates.Add(new SampleRateEntry { Pattern = kvp.Key, SampleRate = Convert.ToSingle(kvp.Value) });
				}
				catch
				{
					// ignore
				}
			}

			// longest patterns first
			sampleRates.Sort((a, b) => b.Pattern.Length.CompareTo(a.Pattern.Length));
		}
	}

	/// <summary>
	/// A client-side rate takes precedence over the setting and is clamped to 0..1.
	/// </summary>
	private float GetSampleRate(float? clientSideSampleRate, params string[] trackName)
	{
		return clientSideSampleRate.HasValue ? Mathf.Clamp01(clientSideSampleRate.Value) : GetSampleRate(trackName);
	}

	/// <summary>
	/// Joins the parts with dots and takes the first matching prefix, which is the longest,
	/// ignoring case; an empty pattern matches everything and null parts join as empty text. With
	/// logCount.performance at 0.1 and logCount at 0.5, a performance count gets 0.1 and a session
	/// count gets 0.5.
	/// </summary>
	private float GetSampleRate(params string[] trackName)
	{
		RefreshSampleRatesIfNecessary();

		string fullName = string.Join(".", trackName);
		float rate = 1f;
		if (sampleRates != null)
		{
			foreach (SampleRateEntry entry in sampleRates)
			{
				if (entry.Pattern.Length == 0 || fullName.StartsWith(entry.Pattern, StringComparison.OrdinalIgnoreCase))
				{
					rate = entry.SampleRate;
					break;
				}
			}
		}
		return Mathf.Clamp01(rate);
	}
	#endregion

	#region Social help
	/// <summary>
	/// The E3D tuning value and the item id are joined into class, and the amount goes into genus.
	/// </summary>
	private void SocialHelpRequestedHandler(SocialHelpRequestType type, TradingOffer offer, Order order)
	{
		int tuningValue = (int)TuningManager.Instance.GetTuningValue("E3D");
		string requestType = type == SocialHelpRequestType.Club ? "club_help_ask" : "general_help_ask";
		TrackCount(kGameActions, "helicopter_orders", requestType, WellezoConvert.ToStringInvariant(tuningValue) + "; " + offer.itemId, string.Empty, WellezoConvert.ToStringInvariant(offer.amount), 1);
	}

	/// <summary>
	/// A helper from the player's own alliance counts as club help.
	/// </summary>
	private void SocialHelpFulfilledHandler(Friend friend, TradingOffer offer, Order order)
	{
		string helpType = AllianceManager.InAlliance && AllianceManager.CurrentAlliance.Id == friend.GuildId ? "club_help_filled" : "general_help_filled";
		string rewards = WellezoConvert.ToStringInvariant(order.CoinAmt) + "; " + WellezoConvert.ToStringInvariant(order.XpAmt);
		TrackCount(kGameActions, "helicopter_orders", helpType, offer.itemId, rewards, WellezoConvert.ToStringInvariant(offer.amount), 1);

		string orderItems = OrderboardManager.Instance.GetOrderItemsStatString(order.OrderboardId);
		string orderAmounts = OrderboardManager.Instance.GetOrderAmountsStatString(order.OrderboardId);
		TrackCount(kGameActions, "xp", "helicopter_help", orderItems, orderAmounts, WellezoConvert.ToStringInvariant(order.XpAmt), 1);
	}

	private void SocialHelpThanksSent(bool isGuild)
	{
		string thanksType = isGuild ? "club_help_thanks_sent" : "general_help_thanks_sent";
		TrackCount(kGameActions, "helicopter_orders", thanksType, 1);
	}

	/// <summary>
	/// Only the first loot entry is reported in the count, economy and social records, but all loot
	/// goes through the special inventory check. Without loot, a plain count is sent.
	/// </summary>
	public void SocialHelpThanksCollected(Dictionary<string, int> loot, Friend friend)
	{
		string thanksType = AllianceManager.InAlliance && AllianceManager.CurrentAlliance.Id == friend.GuildId ? "club_help_thanks_collected" : "general_help_thanks_collected";
		if (loot.Count > 0)
		{
			KeyValuePair<string, int> firstLoot = loot.First();
			string lootItem = firstLoot.Key;
			string lootAmount = WellezoConvert.ToStringInvariant(firstLoot.Value);
			TrackCount(kGameActions, "helicopter_orders", thanksType, lootItem, lootAmount, 1);
			TrackEconomy(firstLoot.Value, firstLoot.Key, "inflow", "helicopter_help_thanks", null, null, null);
			TrackSocial("helicopter_help_thanks", friend.PlayerID, lootItem, lootAmount, null, null, null, null);
			Instance.TrackSpecialInventoryGain(loot, "helicopter_orders", thanksType);
		}
		else
		{
			TrackCount(kGameActions, "helicopter_orders", thanksType, 1);
		}
	}

	public void SocialHelpViewVisitorDialog(int numActiveHelpRequests)
	{
		TrackCount(kGameActions, "helicopter_orders", "view_helper_dialog", WellezoConvert.ToStringInvariant(numActiveHelpRequests), 1);
	}

	/// <summary>
	/// Only entering visit mode is tracked, along with whether the neighbor has active help
	/// requests.
	/// </summary>
	private void SocialHelpVisitChanged(bool visitMode)
	{
		if (visitMode)
		{
			List<SocialHelpRequest> requests = SocialHelpManager.Instance.GetSocialRequestsForPlayer(WellezoConvert.ToStringInvariant(NeighborVisitManager.NeighborPlayerID));
			string helpStatus = requests.Count > 0 ? "active_help" : "no_help";
			TrackSocial("visit", WellezoConvert.ToStringInvariant(NeighborVisitManager.NeighborPlayerID), WellezoConvert.ToStringInvariant(NeighborVisitManager.CurrentFriendshipFertilizerCount), NeighborVisitManager.NeighborVisitSource, helpStatus, null, null, null);
		}
	}
	#endregion

	private void FirstTimeIntroViewed(bool start)
	{
		if (start)
		{
			TrackMilestone("intro_movie_start", "1");
		}
		else
		{
			TrackMilestone("intro_movie_finish", "1");
		}
	}

	/// <summary>
	/// The average is truncated, so 3.9 gives 3.
	/// </summary>
	public void TrackEngagementRollover(string name, double average)
	{
		TrackCount(kGameStats, "engagement", "rollover", name, kUnspecifiedFieldValue, kUnspecifiedFieldValue, (int)average);
	}

	/// <summary>
	/// The model and reward must both be present and yield proto data and a reward map.
	/// </summary>
	private void OnGameOfChanceRewardGranted(GameOfChanceModel model, GameOfChanceModel.Reward reward)
	{
		if (model != null && reward != null)
		{
			ProtoGameOfChance protoData = model.GetProtoData();
			Dictionary<string, int> rewards = reward.GetReward();
			if (protoData != null && rewards != null)
			{
				TrackSpecialInventoryGain(rewards, "game_of_chance", protoData.id);
			}
		}
	}

	private void OnWeeklyChallengeEventRewardCollected(List<KeyValuePair<string, int>> rewards)
	{
		TrackSpecialInventoryGain(rewards, "weekly_resort_rating", string.Empty);
	}

	/// <summary>
	/// The link is sent as phylum text and is lowercased like every taxonomy level.
	/// </summary>
	public void OnCommunityLinkUsed(string url)
	{
		TrackCount("settings", "community", url, 1);
	}

	/// <summary>
	/// Rank and score are sent only when that leaderboard is active and session-start stats are
	/// allowed.
	/// </summary>
	private void LeaderboardManager_OnLeaderboardsInitialized()
	{
		AbstractLeaderboard leaderboard = LeaderboardManager.Instance.GetLeaderboardById("WRR_Leaderboard_01");
		if (leaderboard == null)
		{
			return;
		}

		if (leaderboard.IsActive && !SkipSessionStartStats)
		{
			int score = leaderboard.GetPlayerScore(false);
			int rank = leaderboard.GetCurrentRank(false);
			TrackCount(kGameStats, "wpc_lb_posn_current", "session_start", rank);
			TrackCount(kGameStats, "wpc_lb_points_earned", "session_start", score);
		}
	}
}
