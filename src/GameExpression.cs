/*
 * Registers a table of named functions with ProtoExpression so data-driven expressions can call
 * them, and implements the math, branching and game-state queries among them. Awake hands
 * StartupInitializer to SVStartupManager; when that coroutine runs it registers every name through
 * ProtoExpressionInit and then removes this component. Each function takes the evaluation context
 * and an object array of argument values and returns a boxed result; most check their argument
 * count first through ProtoExpression.CheckArgCount. Many game queries return 0 or false when
 * running in the editor context or when a manager singleton is absent. Case and EqCase build
 * private case objects that Switch and SwitchObj read, so those calls must be nested inside the
 * matching switch.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// Acts only as a carrier for startup registration; all expression functions are static and usable
/// whether or not an instance exists.
/// </summary>
public class GameExpression : MonoBehaviour
{

	void Awake()
	{
		// Registration is deferred to the startup manager's initializer list instead of running
		// directly in Awake, so the table is filled in the order the startup manager runs its
		// initializers.
		SVStartupManager.AddInitializer(StartupInitializer);
	}

	IEnumerator StartupInitializer()
	{
		// Must run before any expression that names these functions is evaluated, otherwise
		// lookups of names such as "min" or "if" have nothing registered.
		ProtoExpressionInit();
		// Destroy(this) removes only this component, not its GameObject; the static registrations
		// stay in place after it is gone.
		Destroy(this);
		// The single yield lets the method satisfy the IEnumerator signature the startup manager
		// expects.
		yield return null;
	}

	/// <summary>
	/// Each call binds an expression-visible name to a delegate, with a second string describing
	/// the expected arguments (null or empty where none is given). The expression name is the
	/// string, not the C# method name: "isFarmhandSpawned" maps to getFarmHandSpawned,
	/// "getSeafaringStartingSlotCount" to SeafarerManager.getUnlockedSlots and "getLighthouseLevel"
	/// to LighthouseMerchantBehavior.GetMerchantLevel, so renaming a C# method does not change what
	/// expressions call.
	/// </summary>
	[ProtoExpressionMethodTableSetup]
	static void ProtoExpressionInit()
	{
		// Expressions meant either for ui or game logic
		ProtoExpression.RegisterFunction("min", null, min);
		// max, like min, accepts int, float and long mixes; the single-argument math functions
		// below only accept boxed floats.
		ProtoExpression.RegisterFunction("max", null, max);
		ProtoExpression.RegisterFunction("abs", null, abs);
		ProtoExpression.RegisterFunction("floor", null, floor);
		ProtoExpression.RegisterFunction("ceil", null, ceil);
		ProtoExpression.RegisterFunction("pow", null, pow);
		ProtoExpression.RegisterFunction("exp", null, exp);
		ProtoExpression.RegisterFunction("log", null, log);
		ProtoExpression.RegisterFunction("log10", null, log10);
		ProtoExpression.RegisterFunction("round", null, round);
		ProtoExpression.RegisterFunction("roundup", null, roundup);
		// lookup and arrayLookup both pick an element by index but differ in how the index is read
		// and clamped; see their bodies.
		ProtoExpression.RegisterFunction("lookup", "index, value0, value1, ...", lookup);
		ProtoExpression.RegisterFunction("nearestfloor", "input, floor0, floor1, ...", nearestfloor);
		ProtoExpression.RegisterFunction("concat", "string1, string2, ...", concat);
		ProtoExpression.RegisterFunction("rand", "min, max", rand);
		ProtoExpression.RegisterFunction("roll", "weight0, value0, weight1, value1, ...", roll);
		ProtoExpression.RegisterFunction("arrayLookup", "index, element 1, ...", ArrayLookup);
		// Switch and case, and switchObj and eqCase, are registered as pairs because each switch
		// only accepts objects produced by its own case function.
		ProtoExpression.RegisterFunction("if", "test, resultIfTrue, resultIfFalse", If);
		ProtoExpression.RegisterFunction("switch", "testIt, default, any number of case()", Switch);
		ProtoExpression.RegisterFunction("case", "type ('==', '>', '<'), checkValue, result", Case);
		ProtoExpression.RegisterFunction("switchObj", "testInt, default, any number of eqCase()", SwitchObj);
		ProtoExpression.RegisterFunction("eqCase", "checkValue, result", EqCase);
		// Returns the level as a float so it can feed functions such as floor or pow, which unbox
		// their argument as float.
		ProtoExpression.RegisterFunction("playerLevelFloat", null, playerLevelFloat);
		ProtoExpression.RegisterFunction("inAlliance", null, AllianceManager.inAlliance);
		ProtoExpression.RegisterFunction("everBeenInAlliance", null, AllianceManager.everBeenInAlliance);
		ProtoExpression.RegisterFunction("activeInCoOp", "1209600", AllianceManager.activeInCoOp);
		ProtoExpression.RegisterFunction("numberOfCoOpMembers", null, AllianceManager.numberOfCoOpMembers);
		ProtoExpression.RegisterFunction("numberOfActiveCoOpMembers", null, AllianceManager.numberOfActiveCoOpMembers);
		ProtoExpression.RegisterFunction("getExperimentVariant", "'exp_name'", ExperimentManager.getExperimentVariant);
		ProtoExpression.RegisterFunction("getEOSExperimentVariant", "'exp_name'", EosManager.getExperimentVariant);
		ProtoExpression.RegisterFunction("getEOSExperimentVariantAsInt", "'exp_name'", EosManager.getExperimentVariantAsInt);
		ProtoExpression.RegisterFunction("isFTUEActive", null, FTUEManager.IsFTUEActive);
		ProtoExpression.RegisterFunction("gotoCrafting", "'item_id'", GameActionUtils.gotoCrafting);
		ProtoExpression.RegisterFunction("gotoMarket", "'category','item_id'", GameActionUtils.gotoMarket);
		ProtoExpression.RegisterFunction("gotoInventory", "'item_id'", GameActionUtils.gotoInventory);
		ProtoExpression.RegisterFunction("gotoLandExpansion", "'epxansion_id'", GameActionUtils.gotoLandExpansion);
		ProtoExpression.RegisterFunction("gotoBuilding", "'building_id'", GameActionUtils.gotoBuilding);
		ProtoExpression.RegisterFunction("isFlagSet", "'flagName'", InventoryHelper.isFlagSet);
		ProtoExpression.RegisterFunction("getFlag", "'flagName'", InventoryHelper.getFlag);
		ProtoExpression.RegisterFunction("isPOIExploredByHero", "'poi_id','hero_id'", RuinBehavior.isPOIExploredByHero);
		ProtoExpression.RegisterFunction("isExpansionPurchased", "'expansion_id'", LandExpansionManager.isExpansionPurchased);
		ProtoExpression.RegisterFunction("isNotFacebookAuthenticated", null, SocialManager.isNotFacebookAuthenticated);
		ProtoExpression.RegisterFunction("isFacebookAuthenticated", null, SocialManager.isFacebookAuthenticated);
		ProtoExpression.RegisterFunction("isEligibleForFbIncentive", null, SocialManager.isEligibleForFbIncentive);
		ProtoExpression.RegisterFunction("getVaultLimit", null, getVaultLimit);
		ProtoExpression.RegisterFunction("progressFromBool", "'boolean'", progressFromBool);
		ProtoExpression.RegisterFunction("progressFromFloat", "'float','target'", progressFromFloat);
		ProtoExpression.RegisterFunction("canPromptForPermission", null, SocialManager.canPromptForPermission);
		ProtoExpression.RegisterFunction("getTotalSpent", null, PlayerPurchaseTracker.getTotalSpent);
		ProtoExpression.RegisterFunction("getTotalTransactions", null, PlayerPurchaseTracker.getTotalTransactions);
		ProtoExpression.RegisterFunction("getLastTransactionTimestamp", null, PlayerPurchaseTracker.getLastTransactionTimestamp);
		ProtoExpression.RegisterFunction("hasPaidWithinXDays", "days", PlayerPurchaseTracker.hasPaidWithinXDays);
		ProtoExpression.RegisterFunction("getAverageSpent", null, PlayerPurchaseTracker.getAverageSpent);
		ProtoExpression.RegisterFunction("isItemCodeInPurchaseHistory", "'itemCode'", PlayerPurchaseTracker.isItemCodeInPurchaseHistory);
		ProtoExpression.RegisterFunction("getInventoryItemCount", "'item_id'", getInventoryItemCount);
		ProtoExpression.RegisterFunction("isAtMaxInventoryCount", "'item_id'", isAtMaxInventoryCount);
		ProtoExpression.RegisterFunction("isUnlockedAndMakeable", "'item_id'", isUnlockedAndMakeable);
		ProtoExpression.RegisterFunction("getClientID", null, getClientID);
		ProtoExpression.RegisterFunction("isKindle", null, isKindle);
		ProtoExpression.RegisterFunction("isIOS", null, isIOS);
		ProtoExpression.RegisterFunction("isAndroid", null, isAndroid);
		ProtoExpression.RegisterFunction("isWP8", null, isWP8);
		ProtoExpression.RegisterFunction("isMetro", null, isMetro);
		ProtoExpression.RegisterFunction("isWinRT", null, isWinRT);
		ProtoExpression.RegisterFunction("deviceModelContains", "'iPhone3', 'iPhone4', 'etc'", deviceModelContains);
		ProtoExpression.RegisterFunction("canShowRateGameMotd", null, RateThisGamePanel.canShowRateGameMotd);
		ProtoExpression.RegisterFunction("countryCodeContains", "'us', 'no', 'etc'", countryCodeContains);
		ProtoExpression.RegisterFunction("getMasteryLevel", null, getMasteryLevel);
		ProtoExpression.RegisterFunction("TuningValue", "'valueId'", TuningManager.TuningValue);
		ProtoExpression.RegisterFunction("EvaluateTuning", "'TuningId'", TuningManager.EvaluateTuning);
		ProtoExpression.RegisterFunction("DynamicTuningValue", "'valueId'", TuningManager.DynamicTuningValue);
		ProtoExpression.RegisterFunction("DynamicTuningValueAsFloat", "'valueId'", TuningManager.DynamicTuningValueAsFloat);
		ProtoExpression.RegisterFunction("DTValueWithSettingsId", "'settingId'", TuningManager.DTValueWithSettingsId);
		ProtoExpression.RegisterFunction("TuningTimestamp", "'valueId'", TuningManager.TuningTimestamp);
		ProtoExpression.RegisterFunction("IsPastTuningTimestamp", "'valueId', 'offset'", TuningManager.IsPastTuningTimestamp);
		ProtoExpression.RegisterFunction("IsBeforeTuningTimestamp", "'valueId', 'offset'", TuningManager.IsBeforeTuningTimestamp);
		// The expression name here differs from the method it calls, getFarmHandSpawned.
		ProtoExpression.RegisterFunction("isFarmhandSpawned", "'heroId'", getFarmHandSpawned);
		ProtoExpression.RegisterFunction("IsDragonMerchantOpen", null, DragonMerchantBehavior.IsDragonMerchantOpen);
		ProtoExpression.RegisterFunction("IsMerchantOpen", "merchant_id", MerchantManager.IsMerchantOpen);
		ProtoExpression.RegisterFunction("getSeafaringStartingSlotCount", null, SeafarerManager.getUnlockedSlots);
		ProtoExpression.RegisterFunction("getGameSettingFloat", null, getGameSettingFloat);
		ProtoExpression.RegisterFunction("getGameSettingInt", null, getGameSettingInt);
		ProtoExpression.RegisterFunction("peekIsEmpty", "'lootTableId'", peekIsEmpty);
		ProtoExpression.RegisterFunction("canStartMasteryFTUE", null, MasteryManager.canStartMasteryFTUE);
		ProtoExpression.RegisterFunction("getMasteryDropRate", null, MasteryManager.getMasteryDropRate);
		ProtoExpression.RegisterFunction("canPurchaseFGWP", null, canPurchaseFGWP);
		ProtoExpression.RegisterFunction("isConstructionComplete", "item_id", isConstructionComplete);
		ProtoExpression.RegisterFunction("isHeroSpawned", "hero_id", isHeroSpawned);
		ProtoExpression.RegisterFunction("getNumHeroesByType", "hero_type", getNumHeroesByType);
		ProtoExpression.RegisterFunction("isHeroExploring", "hero_id", isHeroExploring);
		ProtoExpression.RegisterFunction("canShowCaliforniaCowEventEndedMotd", null, CaliforniaCowEndedPanel.canShowCaliforniaCowEventEndedMotd);
		ProtoExpression.RegisterFunction("isGranted", null, GrantedMarketItemInventory.isGranted);
		ProtoExpression.RegisterFunction("isGrantedItemUsed", "itemId", GrantedMarketItemInventory.isGrantedItemUsed);
		ProtoExpression.RegisterFunction("isRepeatBuyerLapsed", null, MotdManager.isRepeatBuyerLapsed);
		ProtoExpression.RegisterFunction("engagementLevel", "lowMADRatio, highMADRatio", EngagementTracker.engagementLevel);
		ProtoExpression.RegisterFunction("averageMillActionsPerDay", null, EngagementTracker.averageMillActionsPerDay);
		ProtoExpression.RegisterFunction("averageXpGainedPerDay", null, EngagementTracker.averageXpGainedPerDay);
		ProtoExpression.RegisterFunction("averageItemsInStoragePerDay", null, EngagementTracker.averageItemsInStoragePerDay);
		ProtoExpression.RegisterFunction("anyFlashSalesInMarket", null, ItemManager.anyFlashSalesInMarket);
		// These two evaluate another expression stored in a game setting, so one setting can be
		// built from others; the value chosen depends on which variant is called.
		ProtoExpression.RegisterFunction("evalGameSettingExpression", "'gameSettingId'", evalGameSettingExpression);
		ProtoExpression.RegisterFunction("evalGameSettingExpressionLong", "'gameSettingId'", evalGameSettingExpressionLong);
		ProtoExpression.RegisterFunction("isElbowGreaseEligible", null, isElbowGreaseEligible);
		ProtoExpression.RegisterFunction("isElbowGreaseUnlocked", null, isElbowGreaseUnlocked);
		ProtoExpression.RegisterFunction("isArtScheduleActive", "'id'", isArtScheduleActive);
		ProtoExpression.RegisterFunction("getArtScheduleTimeLeft", "'id'", getArtScheduleTimeLeft);
		ProtoExpression.RegisterFunction("getNumEntitiesInStorageById", "'item_id'", getNumEntitiesInStorageById);
		ProtoExpression.RegisterFunction("getNumEntitiesOnWorldById", "'item_id'", getNumEntitiesOnWorldById);
		ProtoExpression.RegisterFunction("isNumEntitiesOnWorldAtGroupLimit", "'item_id'", isNumEntitiesOnWorldAtGroupLimit);
		ProtoExpression.RegisterFunction("getNumEntitiesOnWorldByGroupName", "'groupName'", getNumEntitiesOnWorldByGroupName);
		ProtoExpression.RegisterFunction("getNumEntitiesOnWorldByMarketCategory", "'marketCategory'", getNumEntitiesOnWorldByMarketCategory);
		ProtoExpression.RegisterFunction("getNumEntitiesOnWorldAndStoredByMarketCategory", "'marketCategory'", getNumEntitiesOnWorldAndStoredByMarketCategory);
		ProtoExpression.RegisterFunction("getMOTDRuntimeLimitedTime", "'id'", MotdManager.getMOTDRuntimeLimitedTime);
		ProtoExpression.RegisterFunction("getFlashSaleMOTDRuntimeLimitedTime", null, MotdManager.getFlashSaleMOTDRuntimeLimitedTime);
		ProtoExpression.RegisterFunction("isMarketingUIElementAvailable", "'id', 'uniqueId', 'priority'", MarketingUIElement.isAvailable);
		ProtoExpression.RegisterFunction("getNumCoopOnlyTradeSlotsUsed", null, getNumCoopOnlyTradeSlotsUsed);
		ProtoExpression.RegisterFunction("isLighthouseHudIconEnabled", null, TreasureHuntingManager.isLighthouseHudIconEnabled);
		ProtoExpression.RegisterFunction("isLighthouseUnlocked", null, TreasureHuntingManager.isLighthouseUnlocked);
		ProtoExpression.RegisterFunction("isLighthouseMerchantUnlocked", null, TreasureHuntingManager.isLighthouseMerchantUnlocked);
		ProtoExpression.RegisterFunction("getLighthouseLevel", null, LighthouseMerchantBehavior.GetMerchantLevel);
		ProtoExpression.RegisterFunction("isSeaSectorActive", null, TreasureHuntingManager.isSeaSectorActive);
		ProtoExpression.RegisterFunction("applyCoinGrantMultiplier", "level, baseAmount", IAPCurrencyAmountConversion.applyCoinGrantMultiplier);
		ProtoExpression.RegisterFunction("DoesObjectExist", "name", GameActionUtils.DoesObjectExist);
		
		ProtoExpression.RegisterFunction("getQueuedPrizeBoxInventoryCount", "itemId", getQueuedPrizeBoxInventoryCount);
		ProtoExpression.RegisterFunction("isAnyPrizeBoxQueuedOrOpen", null, isAnyPrizeBoxQueuedOrOpen);
		ProtoExpression.RegisterFunction("isLighthouseMerchantFTUEComplete", null, LighthouseMerchantBehavior.isLighthouseMerchantFTUEComplete);
		ProtoExpression.RegisterFunction("AnyQueuedDialogs", null, AnyQueuedDialogs);
		ProtoExpression.RegisterFunction("getLeaderboardStageStartTime", "'leaderboard_id'", getLeaderboardStageStartTime);
		ProtoExpression.RegisterFunction("getLeaderboardStageEndTime", "'leaderboard_id'", getLeaderboardStageEndTime);
		ProtoExpression.RegisterFunction("isEventBoardEventActive", "'eventType'", EventBoardManager.IsEventBoardEventActive);
		ProtoExpression.RegisterFunction("wouldEventBoardPoolBeActive", null, EventBoardManager.WouldEventBoardPoolBeActive);
		ProtoExpression.RegisterFunction("hasSeenCurrentEventBoardMOTD", null, EventBoardManager.HasSeenCurrentEventBoardMOTD);
		ProtoExpression.RegisterFunction("getEventboardEventEndTime", null, EventBoardManager.GetEndTime);
		ProtoExpression.RegisterFunction("LeaderboardNextEndtime", "'id'", LeaderboardManager.GetEndtimeOfPeriodicLeaderboard);
		ProtoExpression.RegisterFunction("isValidObjectValue", "'type'", ObjectValueParser.IsValid);
		ProtoExpression.RegisterFunction("isProtoId", "'type'", ProtoIdReferenceValidator.IsProtoId);
		ProtoExpression.RegisterFunction("isCritterCenterUnlocked", null, CritterCenter.IsUnlocked);
		ProtoExpression.RegisterFunction("shouldShowCrittersEUMOTD", null, CritterCenter.ShouldShowEUMOTD);
		ProtoExpression.RegisterFunction("themedEventStartTime", "ThemeId", ThemedContentManager.GetThemeStartTime);
		ProtoExpression.RegisterFunction("themedEventEndTime", "ThemeId", ThemedContentManager.GetThemeEndTime);
		ProtoExpression.RegisterFunction("themedEventTimeProgressPct", "ThemeId", ThemedContentManager.GetThemeTimeProgressPct);
		ProtoExpression.RegisterFunction("themedEventIsThemeActive", "ThemeId, onOffType", ThemedContentManager.IsThemeIdActive);
		ProtoExpression.RegisterFunction("themedEventIsThemePhaseActive", "ThemeId, PhaseIndex", ThemedContentManager.IsThemePhaseActive);
		ProtoExpression.RegisterFunction("themedEventHeroHouseIndex", "ThemeId", ThemedContentManager.GetThemeHeroHouseIndex);
		ProtoExpression.RegisterFunction("isThemePackActive", "id", IAPManager.isThemePackActive);
		ProtoExpression.RegisterFunction("hasSeenMOTD", "'id'", MotdManager.hasSeenMOTD);

		ProtoExpression.RegisterFunction("isIAPPurchased", "'itemCode'", PlayerPurchaseTracker.isIAPPurchased);
		ProtoExpression.RegisterFunction("canShowRUXQuests", null, RUXManager.CanShowRUXQuests);
		ProtoExpression.RegisterFunction("shouldShowRUXQuests", null, RUXManager.ShouldShowRUXQuests);
		ProtoExpression.RegisterFunction("canShowRUXDailyDrip", null, RUXManager.CanShowRUXDailyDrip);
		ProtoExpression.RegisterFunction("shouldShowRUXDailyDrip", null, RUXManager.ShouldShowRUXDailyDrip);
		ProtoExpression.RegisterFunction("RUXAssignedVariant", null, RUXManager.RUXAssignedVariant);
		ProtoExpression.RegisterFunction("RUXLootTableVariant", null, RUXManager.RUXLootTableVariant);
		ProtoExpression.RegisterFunction("isPaidFrenzyActive", null, LoginSeriesRewardManager.isPaidFrenzyActive);

		ProtoExpression.RegisterFunction("isCruiseActiveForMe", "cruiseId", IsCruiseActiveForMe);
		ProtoExpression.RegisterFunction("isCruiseThemeActiveForMe", "themeId", IsCruiseThemeActiveForMe);
		ProtoExpression.RegisterFunction("wasLastOrActiveCruiseTheme", "themeId", WasLastOrActiveCruiseTheme);
		ProtoExpression.RegisterFunction("getCruiseStateName", null, GetCruiseStateName);


		// DecksOfCards
		ProtoExpression.RegisterFunction("GetNumCardItemsInShuffle", "deckId, itemId, startDist, endDist, ignoreCardFilter", DecksOfCardsManager.GetNumCardItemsInShuffle);

		// Registered with an empty description string rather than null.
		ProtoExpression.RegisterFunction("isGemCheater", string.Empty, PlayerPurchaseTracker.IsGemCheater);
	}

	/// <summary>
	/// Counts only entities held in back-porch storage for the given proto id. Returns 0 in the
	/// editor context or when there is no entity manager; a non-string argument becomes null
	/// through the as cast.
	/// </summary>
	public static object getNumEntitiesInStorageById(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("getNumEntitiesInStorageById", args, new string[] { "protoId" });

		if (evalContext.IsEditor || SVEntitiesManager.Instance == null)
		{
			return 0;
		}
		else
		{
			string protoId = args[0] as string;
			// Storage is counted by proto id; placed copies in the world are not included here.
			int storedCount = BackPorchManager.Instance.GetStoredCount(protoId);
			return storedCount;
		}
	}

	/// <summary>
	/// Despite the name, the result is world entities plus stored ones for the proto id, e.g. 2
	/// placed and 1 stored gives 3.
	/// </summary>
	public static object getNumEntitiesOnWorldById(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("getNumEntitiesOnWorldById", args, new string[] { "protoId" });

		if (evalContext.IsEditor || SVEntitiesManager.Instance == null)
		{
			return 0;
		}
		else
		{
			string protoId = args[0] as string;
			// GetWorldEntitiesByProtoId returns a set whose Count is the number of placed entities
			// with that id.
			int worldCount = SVEntitiesManager.GetWorldEntitiesByProtoId(protoId).Count;
			worldCount += BackPorchManager.Instance.GetStoredCount(protoId);
			return worldCount;
		}
	}

	/// <summary>
	/// Counts by group name instead of proto id, again adding world entities to stored ones. The
	/// argument is cast with (string), so a non-string throws InvalidCastException instead of
	/// becoming null.
	/// </summary>
	public static object getNumEntitiesOnWorldByGroupName(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("getNumEntitiesOnWorldByGroupName", args, new string[] { "groupName" });

		if (evalContext.IsEditor || SVEntitiesManager.Instance == null)
		{
			return 0;
		}
		else
		{
			string groupName = (string)args[0];
			int worldCount = SVEntitiesManager.GetWorldEntitiesByGroupName(groupName).Count;
			worldCount += BackPorchManager.Instance.GetStoredCountForGroup(groupName);
			return worldCount;
		}
	}

	/// <summary>
	/// Reports whether the item's group has reached its configured limit. Items that are not found,
	/// have no group name or have a group limit of 0 or less are never at the limit and return
	/// false.
	/// </summary>
	public static object isNumEntitiesOnWorldAtGroupLimit(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isNumEntitiesOnWorldAtGroupLimit", args, new string[] { "itemName" });

		if (evalContext.IsEditor || SVEntitiesManager.Instance == null)
		{
			return false;
		}

		else
		{
			string itemName = (string)args[0];

			IProtoMarketItem item = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemName);

			if (item != null && !string.IsNullOrEmpty(item.groupName) && item.groupLimit > 0)
			{
				// World and stored entities both count toward the limit. Example: groupLimit 3, 2
				// placed plus 1 stored gives 3 >= 3, so the result is true; with only 2 in total
				// it is false.
				int worldCount = SVEntitiesManager.GetWorldEntitiesByGroupName(item.groupName).Count;
				worldCount += BackPorchManager.Instance.GetStoredCountForGroup(item.groupName);
				return worldCount >= item.groupLimit;
			}
			return false;
		}
	}

	/// <summary>
	/// Sums world and stored entities whose market category matches the given enum name. Only the
	/// editor context short-circuits to 0.
	/// </summary>
	public static object getNumEntitiesOnWorldAndStoredByMarketCategory(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("getNumEntitiesOnWorldByMarketCategory", args, new string[] { "marketCategory" });

		if (evalContext.IsEditor)
		{
			return 0;
		}
		else
		{
			string category = (string)args[0];
			// The category arrives as the enum member's name and is turned into its integer value,
			// which is what both count methods take.
			int categoryAsInt = EnumUtil.GetEnumStringAsInt(category, typeof(MarketCategory));

			int worldCount = SVEntitiesManager.GetWorldEntityCountByMarketCategory(categoryAsInt);
			int storedCount = BackPorchManager.Instance.GetStoredCountForMarketCategory(categoryAsInt);

			return worldCount + storedCount;
		}
	}

	/// <summary>
	/// Same category lookup as the method above, but stored entities are not added.
	/// </summary>
	public static object getNumEntitiesOnWorldByMarketCategory(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("getNumEntitiesOnWorldByMarketCategory", args, new string[] { "marketCategory" });

		if (evalContext.IsEditor)
		{
			return 0;
		}
		else
		{
			string category = (string)args[0];
			int categoryAsInt = EnumUtil.GetEnumStringAsInt(category, typeof(MarketCategory));
			return SVEntitiesManager.GetWorldEntityCountByMarketCategory(categoryAsInt);
		}
	}

	/// <summary>
	/// Takes no arguments and forwards to the prize box manager.
	/// </summary>
	public static object isAnyPrizeBoxQueuedOrOpen(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isAnyPrizeBoxQueuedOrOpen", args, new string[] { });

		return PrizeBoxV2Manager.IsAnyPrizeBoxQueuedOrOpen();
	}

	/// <summary>
	/// A non-string item id becomes null through the as cast before being passed on.
	/// </summary>
	public static object getQueuedPrizeBoxInventoryCount(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("getQueuedPrizeBoxInventoryCount", args, new string[] { "itemId" });

		return PrizeBoxV2Manager.GetPrizeBoxInventoryCount(args[0] as string);
	}

	/// <summary>
	/// Has no argument check; any arguments are ignored. Yields false when the dialog manager does
	/// not exist.
	/// </summary>
	static object AnyQueuedDialogs(ProtoExpressionEvalContext evalContext, object[] args)
	{
		return DialogManager.Instance != null && DialogManager.Instance.AnyQueuedDialogs();
	}

	/// <summary>
	/// Has no argument count check, so a missing argument throws IndexOutOfRangeException. An empty
	/// or non-string id, or an unknown leaderboard, all give 0.
	/// </summary>
	static object getLeaderboardStageStartTime(ProtoExpressionEvalContext evalContext, object[] args)
	{
		string id = args[0] as string;
		if (string.IsNullOrEmpty(id))
		{
			// Every path returns a boxed long, so callers that unbox as long get a consistent type
			// even on failure.
			return (long)0;
		}

		ProtoLeaderboard leaderboardData = SVProtoDatabase.GetDataByTypeAndId<ProtoLeaderboard>(id);
		if (leaderboardData == null)
		{
			return (long)0;
		}

		// startTime is itself an expression; it is evaluated now, with 0 given as the fallback.
		return leaderboardData.startTime.EvaluateOrDefault((long)0);
	}

	/// <summary>
	/// Mirrors getLeaderboardStageStartTime but evaluates the leaderboard's endTime expression.
	/// </summary>
	static object getLeaderboardStageEndTime(ProtoExpressionEvalContext evalContext, object[] args)
	{
		string id = args[0] as string;
		if (string.IsNullOrEmpty(id))
		{
			return (long)0;
		}

		ProtoLeaderboard leaderboardData = SVProtoDatabase.GetDataByTypeAndId<ProtoLeaderboard>(id);
		if (leaderboardData == null)
		{
			return (long)0;
		}

		return leaderboardData.endTime.EvaluateOrDefault((long)0);
	}

	/// <summary>
	/// The id is passed through an as cast, so a non-string value reaches ArtScheduleManager as
	/// null.
	/// </summary>
	public static object isArtScheduleActive(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isArtScheduleActive", args, new string[] { "id" });

		return ArtScheduleManager.IsArtScheduleActive(args[0] as string);
	}

	/// <summary>
	/// Returns whatever value ArtScheduleManager.GetTimeLeft produces for the id, without
	/// conversion.
	/// </summary>
	public static object getArtScheduleTimeLeft(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("getArtScheduleTimeLeft", args, new string[] { "id" });

		return ArtScheduleManager.GetTimeLeft(args[0] as string);
	}

	/// <summary>
	/// Returns 0 when the seafarer manager has not been created.
	/// </summary>
	public static object getNumCoopOnlyTradeSlotsUsed(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("getNumCoopOnlyTradeSlotsUsed", args, new string[] { });
		if (SeafarerManager.Instance == null)
		{
			return 0;
		}
		else
		{
			return SeafarerManager.Instance.GetNumCoopOnlySlotsInUse();
		}
	}

	/// <summary>
	/// Decides whether the free gift with purchase can be offered. The checks run in order: the
	/// gift's inventory entry must be visible in crafting and unlocked for the current level, the
	/// market entry must pass the item manager's check, and finally the cooldown must have passed.
	/// Any failing check returns false at once.
	/// </summary>
	public static object canPurchaseFGWP(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("canPurchaseFGWP", args, new string[] { });

		bool result;
		string freeItem = FreeGiftWithPurchase.GetFreeGiftItem();

		ProtoInventoryItem freeItemData = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(freeItem);
		IProtoMarketItem marketItemData = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(freeItem);
		if (freeItemData != null)
		{
			// The level check is skipped when there is no level manager, so only the visibility
			// test applies then.
			if (!freeItemData.IsVisibleInCrafting() || (null != SVLevelManager.Instance && freeItemData.levelUnlock > SVLevelManager.Instance.Level))
			{
				result = false;
				return result;
			}
		}
		// A missing market entry or item manager does not block the gift; only a present entry
		// that the item manager rejects does.
		if (marketItemData != null && null != ItemManager.Instance && !ItemManager.Instance.isItemValidForFGWP(marketItemData))
		{
			result = false;
			return result;
		}

		// Strictly greater than: with an FGWPDaysCooldown of 7, 7 days since purchase gives false
		// and 8 gives true. The setting is unboxed as int, so it must be stored as an int.
		result = FreeGiftWithPurchase.GetTotalDaysSincePurchase() > (int)SVProtoDatabase.GetSetting("FGWPDaysCooldown");
		return result;
	}

	/// <summary>
	/// Object-returning wrapper registered with ProtoExpression; the bool overload below serves
	/// direct C# callers. The registration picks this one because only it matches the delegate
	/// signature.
	/// </summary>
	public static object isElbowGreaseEligible(ProtoExpressionEvalContext evalContext, object[] args)
	{
		return isElbowGreaseEligible();
	}

	public static bool isElbowGreaseEligible()
	{
		return OutOfElbowGreaseDialog.IsEligible();
	}

	public static object isElbowGreaseUnlocked(ProtoExpressionEvalContext evalContext, object[] args)
	{
		return isElbowGreaseUnlocked();
	}

	/// <summary>
	/// Reads SVLevelManager.Instance without a null check, so it needs the level manager to exist.
	/// The player counts as unlocked from level 8 upward.
	/// </summary>
	public static bool isElbowGreaseUnlocked()
	{
		return SVLevelManager.Instance.Level >= 8;
	}
	
	/// <summary>
	/// Looks up a game setting by id, unboxes it as a ProtoExpression and evaluates it with true as
	/// the fallback. A setting that is not a ProtoExpression throws InvalidCastException.
	/// </summary>
	public static object evalGameSettingExpression(ProtoExpressionEvalContext evalContext, object[] args)
	{
		return ((ProtoExpression)SVProtoDatabase.GetSetting((string)args[0])).EvaluateOrDefault(true);
	}
	/// <summary>
	/// Same as evalGameSettingExpression but with a long fallback of 0, for settings that yield
	/// numbers such as times.
	/// </summary>
	public static object evalGameSettingExpressionLong(ProtoExpressionEvalContext evalContext, object[] args)
	{
		return ((ProtoExpression)SVProtoDatabase.GetSetting((string)args[0])).EvaluateOrDefault((long)0);
	}

	/// <summary>
	/// An unbox cast, not a conversion: the setting must be stored as a float, or
	/// InvalidCastException is thrown.
	/// </summary>
	public static object getGameSettingFloat(ProtoExpressionEvalContext evalContext, object[] args)
	{
		return (float)SVProtoDatabase.GetSetting((string)args[0]);
	}

	/// <summary>
	/// Likewise requires the setting to be stored as an int.
	/// </summary>
	public static object getGameSettingInt(ProtoExpressionEvalContext evalContext, object[] args)
	{
		return (int)SVProtoDatabase.GetSetting((string)args[0]);
	}
	
	/// <summary>
	/// Answers whether the loot table would currently yield nothing, by peeking at its drops. An
	/// empty id or missing loot manager yields false, meaning not empty.
	/// </summary>
	public static object peekIsEmpty (ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("peekIsEmpty", args, new string[] { "lootTableId" });

		string protoId = args[0] as string;
		if (string.IsNullOrEmpty(protoId) || LootTableManager.Instance == null)
		{
			return false;
		}
		else
		{
			return LootTableManager.Instance.PeekDoobers(protoId).Count == 0;
		}
	}
	
	/// <summary>
	/// Handles each int and float combination explicitly because the arguments arrive boxed and
	/// need an exact unbox type. Mixed int and float resolve to the float overload of Math.Min, so
	/// min(2, 1.5f) returns the float 1.5.
	/// </summary>
	public static object min(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("min", args, new string[] { "a", "b" });
		if (args[0] is int && args[1] is int)
		{
			return Math.Min((int)args[0], (int)args[1]);
		}
		else if (args[0] is float && args[1] is int)
		{
			return Math.Min((float)args[0], (int)args[1]);
		}
		else if (args[0] is int && args[1] is float)
		{
			return Math.Min((int)args[0], (float)args[1]);
		}
		else if (args[0] is float && args[1] is float)
		{
			return Math.Min((float)args[0], (float)args[1]);
		}
		else if (args[0] is long || args[1] is long)
		{
			// Consider any mix of long and int to be a long.
			long a = Convert.ToInt64(args[0]);
			long b = Convert.ToInt64(args[1]);
			return Math.Min(a, b);
		}
		else
		{
			// Doubles, strings and other types end up here unless paired with a long.
			throw new System.ArgumentException("min only works with int or float arguments or long arguments.");
		}
	}

	/// <summary>
	/// Same type dispatch as min, returning the larger value; mixed int and float give a float
	/// result.
	/// </summary>
	public static object max(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("max", args, new string[] { "a", "b" });
		if (args[0] is int && args[1] is int)
		{
			return Math.Max((int)args[0], (int)args[1]);
		}
		else if (args[0] is float && args[1] is int)
		{
			return Math.Max((float)args[0], (int)args[1]);
		}
		else if (args[0] is int && args[1] is float)
		{
			return Math.Max((int)args[0], (float)args[1]);
		}
		else if (args[0] is float && args[1] is float)
		{
			return Math.Max((float)args[0], (float)args[1]);
		}
		else if (args[0] is long || args[1] is long)
		{
			// Consider any mix of long and int to be a long.
			long a = Convert.ToInt64(args[0]);
			long b = Convert.ToInt64(args[1]);
			return Math.Max(a, b);
		}
		else
		{
			throw new System.ArgumentException("max only works with int or float arguments or long arguments.");
		}
	}

	/// <summary>
	/// The (float) cast unboxes, so an int argument such as abs(3) throws InvalidCastException; the
	/// same holds for floor, ceil, pow, exp, log and log10.
	/// </summary>
	public static object abs(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("abs", args, new string[] { "input" });
		var input = (float)args[0];
		return Mathf.Abs(input);
	}

	public static object floor(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("floor", args, new string[] { "input" });
		var input = (float)args[0];
		// Mathf.Floor returns a float, so floor(2.7) gives 2.0 as a float rather than an int.
		return Mathf.Floor(input);
	}

	public static object ceil(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("ceil", args, new string[] { "input" });
		var input = (float)args[0];
		return Mathf.Ceil(input);
	}

	public static object pow(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("pow", args, new string[] { "f", "p" });
		var f = (float)args[0];
		var p = (float)args[1];
		return Mathf.Pow(f, p);
	}

	public static object exp(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("exp", args, new string[] { "power" });
		var power = (float)args[0];
		return Mathf.Exp(power);
	}

	/// <summary>
	/// Returns the logarithm of f in base p, e.g. log(8, 2) gives 3.
	/// </summary>
	public static object log(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("log", args, new string[] { "f", "p" });
		var f = (float)args[0];
		var p = (float)args[1];
		return Mathf.Log(f, p);
	}

	public static object log10(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("log10", args, new string[] { "f" });
		var f = (float)args[0];
		return Mathf.Log10(f);
	}

	/// <summary>
	/// Math.Round(double, int) rounds halves to even, so round(1.25, 1) gives 1.2. The digits come
	/// in as a float and are truncated to int; Math.Round throws ArgumentOutOfRangeException for
	/// digit counts outside 0 to 15.
	/// </summary>
	public static object round(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("round", args, new string[] { "value", "digits" });
		var value = (float)args[0];
		var digits = (float)args[1];
		return (float)Math.Round(value, (int)digits);
	}

	/// <summary>
	/// Uses RoundUp below, which moves halves upward, so roundup(1.25, 1) gives 1.3 where round
	/// gives 1.2.
	/// </summary>
	public static object roundup(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("roundup", args, new string[] { "number", "digits" });
		var value = (float)args[0];
		var digits = (float)args[1];
		return (float)GameExpression.RoundUp(value, (int)digits);
	}

	/// <summary>
	/// Index 0 selects the first value after the index argument. The index is unboxed as int, so a
	/// float index throws InvalidCastException.
	/// </summary>
	public static object lookup(ProtoExpressionEvalContext evalContext, object[] args)
	{
		if (args.Length < 3)
		{
			throw new System.Exception("lookup takes 3 or more arguments: index, value[0], value[1], ..., value[n]");
		}
		// The +1 skips the index argument itself. Out-of-range indexes are clamped: lookup(1, 10,
		// 20, 30) gives 20, lookup(-5, 10, 20, 30) gives 10 and lookup(9, 10, 20, 30) gives 30.
		int index = (int)args[0] + 1;
		if (index < 1)
		{
			index = 1;
		}
		else if (index > args.Length - 1)
		{
			index = args.Length - 1;
		}

		return args[index];
	}

	/// <summary>
	/// Created once with the class's static fields.
	/// </summary>
	private static readonly System.Random sharedRandom = new System.Random();

	static object rand(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("rand", args, new string[] { "min", "max" });
		// One shared System.Random serves every call, so quick successive calls give independent
		// numbers. Next(min, max) excludes max and throws when min > max.
		System.Random rand = sharedRandom;
		// Both bounds must be boxed ints. Example: rand(1, 4) returns 1, 2 or 3.
		int iMin = (int)args[0];
		int iMax = (int)args[1];
		return rand.Next(iMin, iMax);
	}

	/// <summary>
	/// Picks one integer value with probability proportional to its weight. Weights must be boxed
	/// floats and values boxed ints, or the unbox casts throw.
	/// </summary>
	static object roll(ProtoExpressionEvalContext evalContext, object[] args)
	{
		if (args.Length < 2 || args.Length % 2 != 0)
		{
			throw new System.Exception("roll takes pairs of weight/value arguments, ie: weight0, value0, weight1, value1, ..., weightN, valueN");
		}

		int count = args.Length / 2;
		float[] weights = new float[count];
		int[] values = new int[count];

		float weightTotal = 0.0f;
		int curVal = 0;
		for (int i = 0; i < count; ++i)
		{
			// curVal advances in step with i, so pair i comes from args[2i] and args[2i+1].
			int argIndex = curVal * 2;
			weights[curVal] = (float)args[argIndex];
			values[curVal] = (int)args[argIndex + 1];
			weightTotal += weights[curVal];
			curVal++;
		}

		// Example: weights 1 and 3 with values 10 and 20 give a total of 4. A roll of 0.5 drops to
		// -0.5 on the first weight and returns 10; a roll of 2.5 drops to 1.5, then to -1.5, and
		// returns 20.
		float roll = UnityEngine.Random.Range(0.0f, weightTotal);
		for (int i = 0; i < count; ++i)
		{
			roll -= weights[i];
			// Using <= means a roll of exactly 0 returns the first value even when its weight is
			// 0.
			if (roll <= 0.0f)
			{
				return values[i];
			}
		}

		// Reached only when the roll stays above zero after every subtraction; the first value is
		// then returned.
		return values[0];
	}

	/// <summary>
	/// Returns the largest floor that does not exceed the input, or the smallest floor when all of
	/// them exceed it.
	/// </summary>
	private static object nearestfloor(ProtoExpressionEvalContext evalContext, object[] args)
	{
		if (args.Length < 3)
		{
			throw new System.Exception("nearestfloor takes 3 or more arguments: input, floor0, floor1, ...");
		}

		int input;
		if (args[0] is float)
		{
			// A float input is truncated toward zero first, so 17.9 is treated as 17.
			input = (int)(float)args[0];
		}
		else
		{
			input = (int)args[0];
		}

		int bestFloor = input;
		int minDif = int.MaxValue;

		int minFloor = (int)args[1];
		// Example: input 17 with floors 0, 10, 20 gives differences 17, 7 and -3, so 10 is chosen.
		// When two floors give the same difference, the first one listed wins because the test is
		// strictly less than.
		for (int i = 1; i < args.Length; ++i)
		{
			int floor = (int)args[i];
			if (floor < minFloor)
			{
				minFloor = floor;
			}
			int dif = input - floor;
			if (dif >= 0 && dif < minDif)
			{
				bestFloor = floor;
				minDif = dif;
			}
		}

		// No floor was at or below the input, e.g. input -5 with floors 0 and 10; the smallest
		// floor, 0, is returned.
		if (minDif == int.MaxValue)
		{
			return minFloor;
		}
		return bestFloor;
	}

	/// <summary>
	/// string.Concat(object[]) turns each argument into text with ToString and treats null as
	/// empty, so concat('a', 1, 2.5) gives "a12.5".
	/// </summary>
	private static object concat(ProtoExpressionEvalContext evalContext, object[] args)
	{
		if (args.Length < 2)
		{
			throw new System.ArgumentException("You must pass at least two values to concat, but they can be any type (and will be converted to strings automatically).");
		}

		return string.Concat(args);
	}

	/// <summary>
	/// Scales by 10^place, adds 0.5 and floors, which moves halves toward positive infinity: 1.25
	/// at place 1 becomes 12.5, then 13, then 1.3, and -1.25 becomes -12.5, then -12, then -1.2.
	/// </summary>
	public static double RoundUp(double value, int place)
	{
		var dig = value * Math.Pow(10.0, place);
		// Taking the sign and the absolute value separately keeps the original sign on the result.
		dig = Math.Sign(dig) * Math.Abs(Math.Floor(dig + 0.5));
		return dig / (Math.Pow(10.0, place));
	}

	/// <summary>
	/// Both result values arrive already in args, and the chosen one is returned unchanged.
	/// Convert.ToBoolean accepts bools, numbers (nonzero is true) and the strings "true" or
	/// "false"; other strings throw FormatException.
	/// </summary>
	public static object If(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("If", args, new string[] { "test", "resultIfTrue", "resultIfFalse"});
		var test = Convert.ToBoolean(args[0]);
		if (test)
		{
			return args[1];
		}
		else
		{
			return args[2];
		}
	}

	/// <summary>
	/// Like lookup, index 0 means the first element, but the index goes through Convert.ToInt32, so
	/// a float index is rounded half to even (1.5 becomes 2) instead of failing.
	/// </summary>
	public static object ArrayLookup(ProtoExpressionEvalContext evalContext, object[] args)
	{
		if (args.Length < 2)
		{
			throw new System.ArgumentException("ArrayLookup takes at least two arguments, the integer index to use and any number of args to form the array.");
		}
		int index = Convert.ToInt32(args[0]);
		// Clamping keeps the index within the elements: with three elements, -1 selects the first
		// and 7 selects the third.
		if (index < 0)
		{
			index = 0;
		}
		else if (index >= args.Length - 1)
		{
			index = args.Length - 2;
		}
		return args[index + 1];
	}

	/// <summary>
	/// Case value produced by EqCase and read only by SwitchObj.
	/// </summary>
	private class CaseEqObject
	{
		public object CheckValue;
		public object Result;

		public CaseEqObject()
		{
		}

		/// <summary>
		/// Uses the boxed value's Equals, which compares type as well as value, so a boxed int 1
		/// does not match a boxed long 1 or a float 1.0. A null CheckValue throws
		/// NullReferenceException.
		/// </summary>
		public bool Check(object test)
		{
			return CheckValue.Equals(test);
		}
	}

	/// <summary>
	/// Returns the result of the first eqCase whose value equals the tested value, or the default
	/// in args[1] when none match.
	/// </summary>
	public static object SwitchObj(ProtoExpressionEvalContext evalContext, object[] args)
	{
		if (args.Length < 3)
		{
			throw new System.ArgumentException("SwitchObj takes at least 3 arguments: valueToCheck, default, and any number of cases created with CaseEq().");
		}

		object test = args[0];
		object result = args[1];

		for (int i = 2; i < args.Length; ++i)
		{
			if (!(args[i] is CaseEqObject))
			{
				// The index in the message counts from the first case, so 0 means args[2].
				throw new System.ArgumentException(string.Format("SwitchObj encountered invalid argument at index {0}. Please provide arguments as CaseEq() objects.", (i - 2)));
			}

			var caseObject = args[i] as CaseEqObject;
			if (caseObject.Check(test))
			{
				result = caseObject.Result;
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// Only packages its two arguments; the comparison happens later inside SwitchObj.
	/// </summary>
	public static object EqCase(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("Case", args, new string[] { "checkValue", "result" });

		var eqCase = new CaseEqObject()
		{
			CheckValue = args[0],
			Result = args[1]
		};
		return eqCase;
	}

	/// <summary>
	/// Comparison kinds that Case builds from the strings "&lt;", "&gt;" and "==".
	/// </summary>
	private enum CaseCheckType
	{
		Less,
		Greater,
		Equal
	}

	/// <summary>
	/// Case value produced by Case and read only by Switch; it compares integers only.
	/// </summary>
	private class CaseObject
	{
		public CaseCheckType CheckType;
		public int CheckValue;
		public object Result;

		public CaseObject()
		{
		}

		/// <summary>
		/// Greater and Less compare the tested value against CheckValue, so case('&gt;', 5, r)
		/// matches a tested value of 6 or more.
		/// </summary>
		public bool Check(int test)
		{
			switch (CheckType)
			{
				case CaseCheckType.Equal:
					return CheckValue == test;
				case CaseCheckType.Greater:
					return test > CheckValue;
				case CaseCheckType.Less:
					return test < CheckValue;
			}
			return false;
		}
	}

	/// <summary>
	/// The tested value is converted to int, so 2.5 becomes 2 (half to even). Cases are checked in
	/// order and the first match wins: switch(7, 'none', case('&gt;', 5, 'big'), case('==', 7,
	/// 'seven')) gives 'big'.
	/// </summary>
	public static object Switch(ProtoExpressionEvalContext evalContext, object[] args)
	{
		if (args.Length < 3)
		{
			throw new System.ArgumentException("Switch takes at least 3 arguments: valueToCheck, default, and any number of cases created with Case().");
		}

		var test = Convert.ToInt32(args[0]);
		object result = args[1];

		for (int i = 2; i < args.Length; ++i)
		{
			if (!(args[i] is CaseObject))
			{
				throw new System.ArgumentException(string.Format("Switch encountered invalid argument at index {0}. Please provide arguments as Case() objects.", (i - 2)));
			}

			var caseObject = args[i] as CaseObject;
			if (caseObject.Check(test))
			{
				result = caseObject.Result;
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// The check value goes through Convert.ToInt32, so it is rounded the same way as the value
	/// that Switch tests.
	/// </summary>
	public static object Case(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("Case", args, new string[] { "==, >, <", "checkValue", "result" });
		var switchCase = new CaseObject();
		switchCase.CheckValue = Convert.ToInt32(args[1]);
		switchCase.Result = args[2];
		// A non-string operator becomes null through the as cast and lands in the default branch.
		switch (args[0] as string)
		{
			case "==":
				switchCase.CheckType = CaseCheckType.Equal;
				break;
			case ">":
				switchCase.CheckType = CaseCheckType.Greater;
				break;
			case "<":
				switchCase.CheckType = CaseCheckType.Less;
				break;
			default:
				throw new System.ArgumentException("Case has invalid check type. Should be '==', '>', or '<'");
		}
		return switchCase;
	}

	public static object playerLevelFloat(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("playerLevelFloat", args, new string[] { });

		return (float)SVLevelManager.Instance.Level;
	}

	/// <summary>
	/// Turns a boolean into a completion percentage of 100 or 0; the argument must be a boxed bool.
	/// </summary>
	public static object progressFromBool(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("progressFromBool", args, new string[] { "boolean" });

		return (bool)args[0] ? 100.0f : 0.0f;
	}

	public static object progressFromFloat(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("progressFromFloat", args, new string[] { "float", "target" });

		float f = (float)(Convert.ToDouble(args[0], CultureInfo.InvariantCulture.NumberFormat));
		float target = (float)(Convert.ToDouble(args[1], CultureInfo.InvariantCulture.NumberFormat));

		float percentage = f / target;
		// Counts as complete once the value is within 0.001 of the target. Example: f 199.9995
		// with target 200 gives 100. With a target of 0 and f of 0 it also gives 100, so the NaN
		// from 0/0 is never used.
		if (target < f + 0.001f)
		{
			return 100.0f;
		}
		
		// Below the target the result is capped at 99.9, so only the branch above reports 100.
		// Example: 50 of 200 gives 25.
		return Mathf.Clamp((percentage * 100.0f), 0.0f, 99.9f);
	}

	/// <summary>
	/// Returns the barn item limit as a float.
	/// </summary>
	public static object getVaultLimit(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("getVaultLimit", args, new string[] { });

		float vaultLimit = 0;
		try
		{
			// Any exception, such as a missing storage manager, leaves the limit at 0.
			vaultLimit = (float)FarmStorageManager.Instance.CurrentItemLimit(FarmStorageType.Barn);
		}
		catch
		{
		}
		return vaultLimit;
	}

	/// <summary>
	/// Any exception from the currency lookup yields 0. The (string) cast sits outside the try, so
	/// a non-string argument still throws.
	/// </summary>
	public static object getInventoryItemCount(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("getInventoryItemCount", args, new string[] { "item_id" });

		string item_id = (string)args[0];

		try
		{
			return InventoryHelper.Currency.GetCount(item_id);
		}
		catch
		{
			return 0;
		}
	}

	/// <summary>
	/// True when the count has reached the item's maximum; lookup failures give false.
	/// </summary>
	public static object isAtMaxInventoryCount(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isAtMaxInventoryCount", args, new string[] { "item_id" });

		string item_id = (string)args[0];

		try
		{
			return (InventoryHelper.Currency.GetCount(item_id) >= InventoryHelper.Currency.GetMaxValue(item_id));
		}
		catch
		{
			return false;
		}
	}

	/// <summary>
	/// Matches the given id against the player's current cruise; an empty id, a missing manager or
	/// context, or no current cruise all give false.
	/// </summary>
	public static object IsCruiseActiveForMe(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("IsCruiseActiveForMe", args, new string[] { "cruiseId" });

		string cruiseId = (string)args[0];

		if (cruiseId.IsNullOrEmpty())
		{
			return false;
		}

		if (CruiseShipManager.Instance == null
			|| CruiseShipManager.Instance.MyContext == null
			|| CruiseShipManager.Instance.MyContext.CurrentCruise == null)
		{
			return false;
		}

		return CruiseShipManager.Instance.MyContext.CurrentCruise.Id == cruiseId;
	}

	/// <summary>
	/// When the experiment variant "tt_showall_cruise_recipes_onoff" is above 0, every theme counts
	/// as active and the argument is not even checked.
	/// </summary>
	public static object IsCruiseThemeActiveForMe(ProtoExpressionEvalContext evalContext, object[] args)
	{
		int viewAllExp = EosManager.Instance.GetExperimentVariantAsInt("tt_showall_cruise_recipes_onoff");
		if (viewAllExp > 0)
		{
			return true;
		}

		ProtoExpression.CheckArgCount("IsCruiseThemeActiveForMe", args, new string[] { "themeId" });

		string themeId = (string)args[0];

		if (themeId.IsNullOrEmpty())
		{
			return false;
		}

		if (CruiseShipManager.Instance == null
			|| CruiseShipManager.Instance.MyContext == null
			|| CruiseShipManager.Instance.MyContext.CurrentCruise == null)
		{
			return false;
		}

		return CruiseShipManager.Instance.MyContext.CurrentCruise.ThemeId == themeId;
	}

	/// <summary>
	/// The current cruise takes precedence; the last cruise is used only when no cruise is current.
	/// </summary>
	public static object WasLastOrActiveCruiseTheme(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("WasLastOrActiveCruiseTheme", args, new string[] { "themeId" });

		string themeId = (string)args[0];

		if (themeId.IsNullOrEmpty())
		{
			return false;
		}

		if (CruiseShipManager.Instance == null
			|| CruiseShipManager.Instance.MyContext == null)
		{
			return false;
		}

		if (CruiseShipManager.Instance.MyContext.CurrentCruise == null)
		{
			if (CruiseShipManager.Instance.MyContext.LastCruise == null)
			{
				return false;
			}

			return CruiseShipManager.Instance.MyContext.LastCruise.ThemeId == themeId;
		}

		return CruiseShipManager.Instance.MyContext.CurrentCruise.ThemeId == themeId;
	}

	/// <summary>
	/// Returns an empty string when the cruise manager does not exist.
	/// </summary>
	public static string GetCruiseStateName(ProtoExpressionEvalContext evalContext, object[] args)
	{
		return CruiseShipManager.Instance != null
			? CruiseShipManager.Instance.GetStateName()
			: string.Empty;
	}

	/// <summary>
	/// True when the item's unlock level has been reached and CanCreateRecursive allows it. An
	/// unknown id makes item_to_make null; the resulting exception is caught and gives false.
	/// </summary>
	public static object isUnlockedAndMakeable(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isUnlockedAndMakeable", args, new string[] { "item_id" });

		string item_id = (string)args[0];

		try
		{
			ProtoInventoryItem item_to_make = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(item_id);

			return (((item_to_make.levelUnlock <= SVLevelManager.Instance.Level)) && item_to_make.CanCreateRecursive());
		}
		catch
		{
			return false;
		}
	}

	public static object getClientID(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("getClientID", args, new string[] { });

		return (int)Legacy.Wellezo.Zdk.WellezoConstants.ClientId;
	}

	/// <summary>
	/// Compares the device manufacturer with a constant from WellezoConstants.Amazon.
	/// </summary>
	public static object isKindle(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isKindle", args, new string[] { });
		
		var manufacturer = SVPlugin.GetManufacturer();
		if (manufacturer == Legacy.Wellezo.Zdk.WellezoConstants.Amazon)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The platform checks take no arguments; this one returns true on every call and the four that
	/// follow return false on every call.
	/// </summary>
	static object isAndroid(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isAndroid", args, new string[] { });

		return true;
	}
	static object isIOS(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isIOS", args, new string[] { });

		return false;
	}

	static object isWP8(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isWP8", args, new string[] { });

		return false;
	}

	static object isMetro(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isMetro", args, new string[] { });

		return false;
	}

	static object isWinRT(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isWinRT", args, new string[] { });

		return false;
	}

	/// <summary>
	/// Case-insensitive substring match of each argument against the device model, returning true
	/// on the first hit. Every argument must be a string or the Cast enumeration throws
	/// InvalidCastException.
	/// </summary>
	static object deviceModelContains(ProtoExpressionEvalContext evalContext, object[] args)
	{
		if (args.Length < 1)
		{
			throw new System.ArgumentException("deviceModelContains requires at least one modelName string to look for.");
		}

		foreach (string s in args.Cast<string>())
		{
			if (SystemInfo.deviceModel.IndexOf(s, System.StringComparison.OrdinalIgnoreCase) != -1)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Also a substring test, so any argument that appears anywhere in the country code counts as a
	/// match. An empty or unknown device country code gives false.
	/// </summary>
	static object countryCodeContains(ProtoExpressionEvalContext evalContext, object[] args)
	{
		if (args.Length < 1)
		{
			throw new System.ArgumentException("countryCodeContains requires at least one countryCode string to look for.");
		}

		if (!string.IsNullOrEmpty(ZLocManager.DeviceCountryCode))
		{
			foreach (string s in args.Cast<string>())
			{
				if (ZLocManager.DeviceCountryCode.IndexOf(s, System.StringComparison.OrdinalIgnoreCase) != -1)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// The argument must be a boxed int and is passed to GetMasteryAbove; no hero manager gives 0.
	/// </summary>
	private static object getMasteryLevel(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("getMasteryLevel", args, new string[] { "level" });

		int mLevel = (int)args[0];

		HeroManager heroManager = HeroManager.Instance;
		if (heroManager == null)
		{
			return 0;
		}

		return heroManager.GetMasteryAbove(mLevel);
	}

	/// <summary>
	/// Looks at only one entity with the id; a HashSet has no defined order, so which one is
	/// checked is not fixed when there are several.
	/// </summary>
	static object isConstructionComplete (ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isConstructionComplete", args, new string[] { "item_id" });

		string item_id = (string)args[0];
		HashSet<GameObject> objects = SVEntitiesManager.GetWorldEntitiesByProtoId(item_id);
		if (objects.Count > 0)
		{
			var obj = objects.FirstOrDefault();
			// Complete means the entity is active and neither it nor its active children carry an
			// SVConstructionSite component.
			if (obj.activeSelf && obj.GetComponentsInChildren(typeof(SVConstructionSite)).Length == 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Has the same logic as isHeroSpawned: true when the hero manager returns a hero for the id.
	/// </summary>
	public static object getFarmHandSpawned(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("getFarmHandSpawned", args, new string[] { "heroId" });

		HeroManager heroManager = HeroManager.Instance;
		if (heroManager == null)
		{
			return false;
		}

		return heroManager.GetHero((string)args[0]) != null;
	}

	static object isHeroExploring (ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isHeroExploring", args, new string[] { "hero_id" });

		HeroManager heroManager = HeroManager.Instance;
		if (heroManager == null)
		{
			return false;
		}

		// A hero that is not spawned gives false rather than an error.
		HeroBehavior hero = heroManager.GetHero((string)args[0]);

		return (hero != null && hero.IsExploring);
	}

	static object isHeroSpawned (ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isHeroSpawned", args, new string[] { "hero_id" });

		HeroManager heroManager = HeroManager.Instance;
		if (heroManager == null)
		{
			return false;
		}

		return heroManager.GetHero((string)args[0]) != null;
	}

	/// <summary>
	/// Counts the player's heroes of one type by going through every hero definition of that type
	/// and asking the hero manager for a spawned instance.
	/// </summary>
	private static object getNumHeroesByType(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("getNumHeroesByType", args, new string[] { "hero_type" });

		int countOfType = 0;
		if (HeroManager.Instance != null)
		{
			HeroType heroType = HeroType.Hero;
			try
			{
				// Enum.Parse is case-sensitive; a name that does not parse falls back to
				// HeroType.Hero rather than failing.
				heroType = (HeroType)Enum.Parse(typeof(HeroType), (string)args[0]);
			}
			catch (Exception)
			{
				heroType = HeroType.Hero;
			}

			var allHeroesDataOfType = SVProtoDatabase.GetDataByType<ProtoHero>(true);
			foreach (var item in allHeroesDataOfType)
			{
				if (item.Value.heroType == heroType)
				{
					var heroInstance = HeroManager.Instance.GetHero(item.Key);
					// Only instances owned by the player are counted.
					if (heroInstance != null && heroInstance.IsPlayers)
					{
						countOfType++;
					}
				}
			}
		}

		return countOfType;
	}
}
