/*
 * Runs a timed special flow for players whom config expressions mark as likely to lapse or lapsed,
 * made of a five-day reward drip and a quest component. After the game loads, a coroutine waits
 * for the end of the frame, then UpdateRUXState runs. It keeps a stored window whose entry
 * timestamp is still within its configured day count, closes an expired one, or opens a new one
 * from the expressions. It then marks the manager initialized, readies the gameboard once and
 * raises RUXInitialized. Timestamps and start/complete counters go through the user blob, while
 * the state itself is recomputed on each load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Instance is set in the constructor and cleared in OnDestroy; several getters read Instance
/// rather than this, so they assume this object is that instance.
/// </summary>
public class RUXManager : MonoBehaviour, IUserBlobCallbacks2, IUserBlobCallbacksBase, IUserBlobCallbacksSimple
{
	/// <summary>
	/// Only NotLapsed means out of the flow. Only LikelyToLapse and Lapsed read per-state
	/// enablement settings, so quests and the drip are off in NotLapsedButEligible.
	/// </summary>
	public enum RUXState
	{
		Lapsed,
		LikelyToLapse,
		NotLapsedButEligible,
		NotLapsed
	}

	private static RUXManager _instance;

	/// <summary>
	/// Unix seconds at which the window opened; 0 means no window. UpdateRUXState examines only the
	/// first nonzero one, in the order ltl, lap, not.
	/// </summary>
	private long _ltlTimestamp;

	private long _lapTimestamp;

	private long _notTimestamp;

	private RUXState _ruxState = RUXState.NotLapsed;

	private const int SECONDS_IN_DAY = 86400;

	/// <summary>
	/// Experiment variant read when a window opens and sent in every experiment event's attributes;
	/// set back to 0 when the window closes or cannot start.
	/// </summary>
	private int _assignedRUXVariant;

	/// <summary>
	/// Counts completed quests with the RUX prefix during the current flow; ShouldShowQuestFlow
	/// stops once it reaches RUXNumQuestUntilReactivate.
	/// </summary>
	private int _numRUXQuestsCompleted;

	/// <summary>
	/// Started counters feed the Can* checks. Completed counters are copied from the started ones
	/// when a window expires, so the Should* checks are effectively capped by finished windows.
	/// </summary>
	private int _numTimesStartedDailyDripComponent;

	private int _numTimesCompletedDailyDripComponent;

	private int _numTimesStartedQuestComponent;

	private int _numTimesCompletedQuestComponent;

	/// <summary>
	/// Unix times of each daily reward collected in this flow, plus marks that TryUpdateGameboard
	/// appends. The count is the next drip's day index, and the last entry gates the next 24 hours.
	/// </summary>
	private List<long> _logInTimeStamps = new List<long>();

	/// <summary>
	/// Whole days since last played, captured when a flow starts and reported as a stat.
	/// </summary>
	private int _lapsedDaysAtStart;

	/// <summary>
	/// Set at the end of UpdateRUXState; TryUpdateGameboard and IsInitialized both depend on it.
	/// </summary>
	private bool _initialized;

	/// <summary>
	/// True once a window opens this session, so TryUpdateGameboard readies the board without
	/// waiting 24 hours since the last timestamp.
	/// </summary>
	private bool _newRUXFlow;

	/// <summary>
	/// True only while UpdateOrderboards loops over the boards;
	/// ShouldUseRUXOrderSchemaForOrderIndex returns false at any other time.
	/// </summary>
	private bool _shouldUseRUXOrderSchema;

	private const string RUX_LAPSED_EXPERIMENT_NAME = "tt_rux_lapser_experience";

	private const string RUX_LTL_EXPERIMENT_NAME = "tt_rux_ltl_experience";

	private const string RUX_QUEST_FTUE_NAME = "FTUE_RUX";

	private const string RUX_DRIP_FTUE_NAME = "FTUE_RUX_2";

	/// <summary>
	/// ReadyCrops uses a literal 3 with the same meaning: crops held below this count are low
	/// stock.
	/// </summary>
	private const int CROP_PRIORITIZE_THRESHOLD = 3;

	private const string RUX_PREFIX = "DQST_RUX";

	/// <summary>
	/// Set by the first TryUpdateGameboard call made after initialization, so the board is readied
	/// at most once per instance.
	/// </summary>
	private bool _didGameboardUpdate;

	private const string RUX_QUEST_EVENTID = "rux_quest_ftue_event";

	/// <summary>
	/// Blob keys used by both GetBlobDataToSave and RestoreFromBlobData; renaming one leaves
	/// existing saved values unread.
	/// </summary>
	private const string LIKELY_TO_LAPSE_TIMESTAMP_KEY = "ltl";

	private const string LAPSED_TIMESTAMP_KEY = "lap";

	private const string NOT_LAPSED_BUT_ELIGBILE_KEY = "not";

	private const string LOGIN_TIMESTAMPS_KEY = "lits";

	private const string RUX_QUEST_COMPLETED_KEY = "rqc";

	private const string ASSIGNED_RUX_VARIANT = "arv";

	private const string LAPSED_DAY_START = "lds";

	private const string NUM_RUX_DAILY_DRIP_STARTED = "nds";

	private const string NUM_RUX_DAILY_DRIP_COMPLETED = "ndc";

	private const string NUM_RUX_QUEST_STARTED = "nqs";

	private const string NUM_RUX_QUEST_COMPLETED = "nqc";

	public static RUXManager Instance => _instance;

	public static bool IsInitialized => Instance != null && Instance._initialized;

	public static bool IsInRUXFlow
	{
		get
		{
			if (IsInitialized)
			{
				return Instance.CurrentRUXState != RUXState.NotLapsed;
			}
			return false;
		}
	}

	/// <summary>
	/// Constant true, so the feature checks in the expression functions below never return early.
	/// </summary>
	public static bool IsFeatureExperimentOn => true;

	public static event Action RUXInitialized;

	/// <summary>
	/// Called at the end of each UpdateRUXState pass, after _initialized is set, so handlers see
	/// the final state.
	/// </summary>
	public static void RaiseRUXInitialized()
	{
		if (RUXManager.RUXInitialized != null)
		{
			RUXManager.RUXInitialized();
		}
	}

	private static int RUXNumQuestUntilReactivate => (int)SVProtoDatabase.GetSetting("RUXNumQuestUntilReactivate");

	private static int RUXNumMaxCanStartQuestExperience => (int)SVProtoDatabase.GetSetting("RUXNumMaxCanStartQuestExperience");

	private static int RUXNumMaxCanStartDailyDripExperience => (int)SVProtoDatabase.GetSetting("RUXNumMaxCanStartDailyDripExperience");

	private static float RUXOrderboardReplacementRatio => (float)SVProtoDatabase.GetSetting("RUXOrderboardReplacementRatio");

	public static string RUXQuestId => (string)SVProtoDatabase.GetSetting("RUXQuestID");

	public RUXState CurrentRUXState => _ruxState;

	public int NumTimesExperiencedDailyDrip => _numTimesStartedDailyDripComponent;

	public int NumTimesExperiencedQuest => _numTimesStartedQuestComponent;

	/// <summary>
	/// Seconds until 24 hours after the last timestamp. For example, a last collection 72000 s ago
	/// gives 86400 − 72000 = 14400. The result goes negative once a full day has passed.
	/// </summary>
	public int TimeUntilNextDailyDrip
	{
		get
		{
			if (_logInTimeStamps.Count <= 0)
			{
				return 0;
			}
			return SECONDS_IN_DAY - (int)(SVTime.CurrentUnix() - _logInTimeStamps[_logInTimeStamps.Count - 1]);
		}
	}

	public int TimeUntilDailyDripEnds
	{
		get
		{
			long timestamp = RUXTimestamp;
			if (timestamp <= 0)
			{
				return 0;
			}
			// For example, 7 active days entered 216000 s ago gives 604800 − 216000 = 388800
			// seconds left.
			return RUXNumDaysActive * SECONDS_IN_DAY - (int)(SVTime.CurrentUnix() - timestamp);
		}
	}

	/// <summary>
	/// Returns 0 for NotLapsed, and also for NotLapsedButEligible because its day count is fixed at
	/// 0.
	/// </summary>
	public int RUXNumDaysActive
	{
		get
		{
			int result = 0;
			if (Instance.CurrentRUXState == RUXState.LikelyToLapse)
			{
				result = RUXNumDaysActiveLTL;
			}
			else if (Instance.CurrentRUXState == RUXState.Lapsed)
			{
				result = RUXNumDaysActiveLapsed;
			}
			else if (Instance.CurrentRUXState == RUXState.NotLapsedButEligible)
			{
				result = RUXNumDaysActiveNotLapsed;
			}
			return result;
		}
	}

	private int RUXNumDaysActiveLTL => ((ProtoSetting)SVProtoDatabase.GetSetting("RUXNumDaysActiveLTL")).expressionValue.EvaluateOrDefault(0);

	private int RUXNumDaysActiveLapsed => ((ProtoSetting)SVProtoDatabase.GetSetting("RUXNumDaysActiveLapsed")).expressionValue.EvaluateOrDefault(0);

	private int RUXNumDaysActiveNotLapsed => 0;

	public int NumRewardsCollected => _logInTimeStamps.Count;

	/// <summary>
	/// The first reward is always allowed; later ones need 24 hours since the last timestamp.
	/// Either way, fewer than NumDailyDrips rewards must have been collected.
	/// </summary>
	public bool CanCollectDailyDrip
	{
		get
		{
			if (_logInTimeStamps.Count == 0 || SVTime.CurrentUnix() - _logInTimeStamps[_logInTimeStamps.Count - 1] >= SECONDS_IN_DAY)
			{
				return NumRewardsCollected < NumDailyDrips;
			}
			return false;
		}
	}

	/// <summary>
	/// Integer division truncates: 388800 s left gives 4 days, not 4.5.
	/// </summary>
	public int NumRUXDaysRemaining => TimeUntilDailyDripEnds / SECONDS_IN_DAY;

	/// <summary>
	/// One-based day of the current window, rounded up. For example, 1.2 days after entry gives 2,
	/// and exactly at entry gives 0. Outside the flow it returns −1.
	/// </summary>
	public int CurrentRUXDay
	{
		get
		{
			int result = -1;
			long now = SVTime.CurrentUnix();
			if (CurrentRUXState == RUXState.Lapsed)
			{
				result = Mathf.CeilToInt((now - _lapTimestamp) / 86400f);
			}
			else if (CurrentRUXState == RUXState.LikelyToLapse)
			{
				result = Mathf.CeilToInt((now - _ltlTimestamp) / 86400f);
			}
			else if (CurrentRUXState == RUXState.NotLapsedButEligible)
			{
				result = Mathf.CeilToInt((now - _notTimestamp) / 86400f);
			}
			return result;
		}
	}

	/// <summary>
	/// The started counter only rises on the first collection, so before any reward is taken this
	/// adds 1 to name the flow that is about to start.
	/// </summary>
	public int CurrentDailyDripFlow
	{
		get
		{
			int flow = _numTimesStartedDailyDripComponent;
			if (_logInTimeStamps.Count == 0)
			{
				flow++;
			}
			return flow;
		}
	}

	/// <summary>
	/// Fixed cap on rewards per flow; TryUpdateGameboard also waits for this many timestamps before
	/// appending its own.
	/// </summary>
	public int NumDailyDrips => 5;

	public bool RUXIsQuestComponentEnabled
	{
		get
		{
			bool result = false;
			if (Instance.CurrentRUXState == RUXState.LikelyToLapse)
			{
				result = ((ProtoSetting)SVProtoDatabase.GetSetting("RUXQuestsEnabledLTL")).expressionValue.EvaluateOrDefault(defaultValue: false);
			}
			else if (Instance.CurrentRUXState == RUXState.Lapsed)
			{
				result = ((ProtoSetting)SVProtoDatabase.GetSetting("RUXQuestsEnabledLapsed")).expressionValue.EvaluateOrDefault(defaultValue: false);
			}
			return result;
		}
	}

	public bool RUXIsDailyDripComponentEnabled
	{
		get
		{
			bool result = false;
			if (Instance.CurrentRUXState == RUXState.LikelyToLapse)
			{
				result = ((ProtoSetting)SVProtoDatabase.GetSetting("RUXDripEnabledLTL")).expressionValue.EvaluateOrDefault(defaultValue: false);
			}
			else if (Instance.CurrentRUXState == RUXState.Lapsed)
			{
				result = ((ProtoSetting)SVProtoDatabase.GetSetting("RUXDripEnabledLapsed")).expressionValue.EvaluateOrDefault(defaultValue: false);
			}
			return result;
		}
	}

	public int AssignedVariant => _assignedRUXVariant;

	public string RUXExperienceName => GetRUXExperienceName(_ruxState);

	/// <summary>
	/// Produces, for example, "rux_daily_drip_1; ltl" for a first-flow player in the
	/// likely-to-lapse state.
	/// </summary>
	public string RUXStatKingdom
	{
		get
		{
			string text = "rux_daily_drip_" + CurrentDailyDripFlow;
			text += "; ";
			return text + RUXExperienceName;
		}
	}

	public string RUXStatVariant => _assignedRUXVariant.ToString();

	public string RUXStatDay => "day_" + Instance.CurrentRUXDay;

	public string RUXStatDaysLapsed => _lapsedDaysAtStart.ToString();

	/// <summary>
	/// Entry timestamp of the current state's window; 0 when NotLapsed, which makes
	/// TimeUntilDailyDripEnds return 0.
	/// </summary>
	private long RUXTimestamp
	{
		get
		{
			long result = 0L;
			if (CurrentRUXState == RUXState.Lapsed)
			{
				result = _lapTimestamp;
			}
			else if (CurrentRUXState == RUXState.LikelyToLapse)
			{
				result = _ltlTimestamp;
			}
			else if (CurrentRUXState == RUXState.NotLapsedButEligible)
			{
				result = _notTimestamp;
			}
			return result;
		}
	}

	/// <summary>
	/// The instance is claimed in the constructor, before Awake. The exact-type check keeps
	/// subclasses from claiming it, and the first instance created wins.
	/// </summary>
	public RUXManager()
	{
		if (GetType() == typeof(RUXManager) && _instance == null)
		{
			_instance = this;
		}
	}

	/// <summary>
	/// Registers with the game manager so GetBlobDataToSave and RestoreFromBlobData take part in
	/// save and load.
	/// </summary>
	public void Awake()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	private void Start()
	{
		SVEngineNotifications.QuestCompleteEvent += SVEngineNotifications_QuestCompleteEvent;
		SVEngineNotifications.GameDidLoad += SVEngineNotifications_GameDidLoadEvent;
		SVEntityChunkManager.LoadAddedEntitiesComplete += SVEntityChunkManager_LoadAddedEntitiesComplete;
		QuestHooks.GenericEvent += QuestHooks_GenericEvent;
	}

	/// <summary>
	/// Unhooks the same four handlers that Start added, and clears Instance so IsInitialized and
	/// the expression functions report false.
	/// </summary>
	private void OnDestroy()
	{
		SVEngineNotifications.QuestCompleteEvent -= SVEngineNotifications_QuestCompleteEvent;
		SVEngineNotifications.GameDidLoad -= SVEngineNotifications_GameDidLoadEvent;
		SVEntityChunkManager.LoadAddedEntitiesComplete -= SVEntityChunkManager_LoadAddedEntitiesComplete;
		QuestHooks.GenericEvent -= QuestHooks_GenericEvent;
		_instance = null;
	}

	/// <summary>
	/// A missing setting, or an expression that cannot evaluate, counts as false.
	/// </summary>
	private bool CheckLapsedExpression()
	{
		ProtoSetting setting = SVProtoDatabase.GetSetting("RUXLapsedExpression");
		if (setting == null)
		{
			return false;
		}
		return setting.expressionValue.EvaluateOrDefault(defaultValue: false);
	}

	private bool CheckLikelyToLapseExpression()
	{
		ProtoSetting setting = SVProtoDatabase.GetSetting("RUXLikelyToLapseExpression");
		if (setting == null)
		{
			return false;
		}
		return setting.expressionValue.EvaluateOrDefault(defaultValue: false);
	}

	private bool CheckNonLapsedButEligibleExpression()
	{
		ProtoSetting setting = SVProtoDatabase.GetSetting("RUXNormalPlayerEligibleExpression");
		if (setting == null)
		{
			return false;
		}
		return setting.expressionValue.EvaluateOrDefault(defaultValue: false);
	}

	/// <summary>
	/// Recomputes the state from the stored timestamps and config. This pass must finish before
	/// TryUpdateGameboard can do any work.
	/// </summary>
	private void UpdateRUXState()
	{
		long now = SVTime.CurrentUnix();
		RUXState state = RUXState.NotLapsed;
		if (_ltlTimestamp > 0)
		{
			// The window is inclusive: with 7 active days, it holds up to 604800 seconds after the
			// timestamp.
			if (now - _ltlTimestamp <= RUXNumDaysActiveLTL * SECONDS_IN_DAY)
			{
				state = RUXState.LikelyToLapse;
				EosManager.Instance.QueueExperimentEvent("tt_rux_ltl_experience", EosEventType.View, GetEventAttributes(state));
			}
			else
			{
				// Expired window: marking every started component as completed stops the Should*
				// checks from offering it again. Clearing the timestamp, variant and both FTUE
				// quests lets a later window start fresh.
				_numTimesCompletedDailyDripComponent = _numTimesStartedDailyDripComponent;
				_numTimesCompletedQuestComponent = _numTimesStartedQuestComponent;
				_ltlTimestamp = 0L;
				_lapsedDaysAtStart = 0;
				EosManager.Instance.QueueExperimentEvent("tt_rux_ltl_experience", EosEventType.Result, GetEventAttributes(state));
				_assignedRUXVariant = 0;
				ResetFTUES();
			}
		}
		else if (_lapTimestamp > 0)
		{
			if (now - _lapTimestamp <= RUXNumDaysActiveLapsed * SECONDS_IN_DAY)
			{
				state = RUXState.Lapsed;
				EosManager.Instance.QueueExperimentEvent("tt_rux_lapser_experience", EosEventType.View, GetEventAttributes(state));
			}
			else
			{
				_numTimesCompletedDailyDripComponent = _numTimesStartedDailyDripComponent;
				_numTimesCompletedQuestComponent = _numTimesStartedQuestComponent;
				_lapTimestamp = 0L;
				_lapsedDaysAtStart = 0;
				EosManager.Instance.QueueExperimentEvent("tt_rux_lapser_experience", EosEventType.Result, GetEventAttributes(state));
				_assignedRUXVariant = 0;
				ResetFTUES();
			}
		}
		else if (_notTimestamp > 0)
		{
			// Because the eligible day count is 0, this holds only when now has not passed the
			// timestamp.
			if (now - _notTimestamp <= RUXNumDaysActiveNotLapsed * SECONDS_IN_DAY)
			{
				state = RUXState.NotLapsedButEligible;
			}
			else
			{
				_numTimesCompletedDailyDripComponent = _numTimesStartedDailyDripComponent;
				_numTimesCompletedQuestComponent = _numTimesStartedQuestComponent;
				_notTimestamp = 0L;
				_lapsedDaysAtStart = 0;
				_assignedRUXVariant = 0;
				ResetFTUES();
			}
		}
		_ruxState = state;
		// With no open window, try to open one. Likely-to-lapse is checked first, so it wins when
		// both expressions hold.
		if (_ruxState == RUXState.NotLapsed)
		{
			if (CheckLikelyToLapseExpression())
			{
				// The state is set before the CanStart checks, because both return false in
				// NotLapsed and read the per-state enablement settings.
				_ruxState = RUXState.LikelyToLapse;
				_assignedRUXVariant = EosManager.Instance.GetExperimentVariantAsInt("tt_rux_ltl_experience");
				// A window starts only if at least one component is enabled and under its start
				// cap; otherwise the state and variant revert.
				if (CanStartDailyDrip() || CanStartQuestFlow())
				{
					_ltlTimestamp = now;
					InitRUXFlow();
					EosManager.Instance.QueueExperimentEvent("tt_rux_ltl_experience", EosEventType.View, GetEventAttributes(state));
				}
				else
				{
					_ruxState = RUXState.NotLapsed;
					_assignedRUXVariant = 0;
				}
			}
			else if (CheckLapsedExpression())
			{
				_ruxState = RUXState.Lapsed;
				_assignedRUXVariant = EosManager.Instance.GetExperimentVariantAsInt("tt_rux_lapser_experience");
				if (CanStartDailyDrip() || CanStartQuestFlow())
				{
					_lapTimestamp = now;
					InitRUXFlow();
					EosManager.Instance.QueueExperimentEvent("tt_rux_lapser_experience", EosEventType.View, GetEventAttributes(state));
				}
				else
				{
					_ruxState = RUXState.NotLapsed;
					_assignedRUXVariant = 0;
				}
			}
			else if (CheckNonLapsedButEligibleExpression())
			{
			}
		}
		// Must be set before TryUpdateGameboard, which returns at once while uninitialized.
		_initialized = true;
		TryUpdateGameboard();
		RaiseRUXInitialized();
	}

	/// <summary>
	/// Starts a fresh flow: the drip restarts at day 1, the quest count is zeroed, days away are
	/// truncated to whole days, and the flow is flagged new.
	/// </summary>
	private void InitRUXFlow()
	{
		_logInTimeStamps = new List<long>();
		_numRUXQuestsCompleted = 0;
		_lapsedDaysAtStart = (int)SVGameManager.TimeSinceLastPlayed.TotalDays;
		_newRUXFlow = true;
	}

	/// <summary>
	/// Resets both FTUE quests, when defined, so they can run again in a later window.
	/// </summary>
	private void ResetFTUES()
	{
		ProtoQuest quest = SVProtoDatabase.GetDataByTypeAndId<ProtoQuest>("FTUE_RUX_2");
		if (quest != null)
		{
			SVQuestManager.Instance.ResetQuest(quest);
		}
		quest = SVProtoDatabase.GetDataByTypeAndId<ProtoQuest>("FTUE_RUX");
		if (quest != null)
		{
			SVQuestManager.Instance.ResetQuest(quest);
		}
	}

	/// <summary>
	/// Replaces orders on unlocked boards first, then readies every mill and crop plot under the
	/// entities root.
	/// </summary>
	private void UpdateGameboard()
	{
		UpdateOrderboards();
		ReadyMills();
		ReadyCrops();
	}

	/// <summary>
	/// Finds mills through GetComponentsInChildren, which by default skips inactive objects.
	/// </summary>
	private void ReadyMills()
	{
		MillStage[] mills = SVEntitiesManager.Instance.gameObject.GetComponentsInChildren<MillStage>();
		foreach (MillStage millStage in mills)
		{
			MillStage component = millStage.GetComponent<MillStage>();
			if (component != null)
			{
				component.ReadyForRUX();
			}
		}
	}

	/// <summary>
	/// Seeds idle plots with crops the player is short of. For example, with 3 idle plots and
	/// low-stock crops [wheat, corn] after shuffling, plot 1 gets corn, plot 2 gets wheat and plot
	/// 3 gets a random unlocked crop.
	/// </summary>
	private void ReadyCrops()
	{
		List<ProtoCrop> unlockedCrops = new List<ProtoCrop>();
		List<ProtoCrop> lowStockCrops = new List<ProtoCrop>();
		List<ProtoCrop> crops = SVProtoDatabase.GetDataByType<ProtoCrop>().Values.ToList();
		crops = (from x in crops
			orderby x.levelUnlock
			select x).ToList();
		foreach (ProtoCrop crop in crops)
		{
			if (crop.IsUnlocked())
			{
				unlockedCrops.Add(crop);
				if (InventoryHelper.Currency.GetCount(crop.id) < 3)
				{
					lowStockCrops.Add(crop);
				}
			}
		}
		// Shuffling varies which low-stock crops get plots when there are fewer idle plots than
		// such crops.
		Shuffle.InPlaceShuffle(lowStockCrops);
		GenericCropStage[] cropStages = SVEntitiesManager.Instance.gameObject.GetComponentsInChildren<GenericCropStage>();
		foreach (GenericCropStage genericCropStage in cropStages)
		{
			if (!(genericCropStage == null))
			{
				if (genericCropStage.CurrentState == GenericCropState.Idle)
				{
					ProtoCrop protoCrop = null;
					if (lowStockCrops.Count > 0)
					{
						// Each low-stock crop is taken from the end and removed, so no two idle
						// plots get the same one.
						protoCrop = lowStockCrops[lowStockCrops.Count - 1];
						lowStockCrops.RemoveAt(lowStockCrops.Count - 1);
					}
					else
					{
						protoCrop = unlockedCrops[UnityEngine.Random.Range(0, unlockedCrops.Count)];
					}
					genericCropStage.ReadyForRUX(protoCrop);
				}
				else
				{
					// Plots that are not idle are still told to ready, with no crop.
					genericCropStage.ReadyForRUX(null);
				}
			}
		}
	}

	private void UpdateOrderboards()
	{
		// The flag is raised around the loop so schema checks made while boards replace orders can
		// answer true; it is lowered again afterward.
		Dictionary<string, ProtoOrderboard> orderboards = SVProtoDatabase.GetDataByType<ProtoOrderboard>();
		_shouldUseRUXOrderSchema = true;
		foreach (KeyValuePair<string, ProtoOrderboard> item in orderboards)
		{
			// A board whose unlock expression falls back to false is skipped.
			if (item.Value.isUnlockedExpression.EvaluateOrDefault(defaultValue: false))
			{
				UpdateOrderboard(item.Key);
			}
		}
		_shouldUseRUXOrderSchema = false;
	}

	private void UpdateOrderboard(string orderboardId)
	{
		AbstractOrderboard orderboard = OrderboardManager.Instance.GetOrderboard(orderboardId);
		if (!(orderboard == null))
		{
			orderboard.RUXReplaceOrders();
		}
	}

	/// <summary>
	/// Grants one day's drip reward if 24 hours have passed since the last timestamp, or if none
	/// has been collected. Otherwise it returns an empty dictionary and records nothing.
	/// </summary>
	public Dictionary<string, int> ConfirmDailyDripRewardCollect()
	{
		Dictionary<string, int> rewards = new Dictionary<string, int>();
		string softCostCurrencyName = GameProtoDatabase.GetSoftCostCurrencyName();
		string hardCostCurrencyName = GameProtoDatabase.GetHardCostCurrencyName();
		long now = SVTime.CurrentUnix();
		if (_logInTimeStamps.Count == 0 || now - _logInTimeStamps[_logInTimeStamps.Count - 1] >= SECONDS_IN_DAY)
		{
			// The collected count is the zero-based day; the first reward uses the day1 loot
			// table.
			int day = _logInTimeStamps.Count;
			rewards = LootTableManager.Instance.RollDoobers(GetDailyDripLootTableId(day));
			foreach (KeyValuePair<string, int> item in rewards)
			{
				ProtoInventoryItem inventoryItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(item.Key);
				// Rolled keys that do not resolve to an inventory item are returned but neither
				// granted nor tracked.
				if (inventoryItem != null)
				{
					InventoryHelper.Currency.Add(inventoryItem.id, item.Value, "RUX_DailyDrip_Day_" + (day + 1));
					StatManager.Instance.TrackCount("game_actions", Instance.RUXStatKingdom, Instance.RUXStatVariant, "click", Instance.RUXStatDay, item.Key, item.Value);
					if (item.Key.Equals(softCostCurrencyName) || item.Key.Equals(hardCostCurrencyName))
					{
						// The count has not been incremented yet, so the first collection reports
						// "0_of_5".
						StatManager.Instance.TrackEconomy(item.Value, item.Key, "inflow", Instance.RUXStatKingdom, Instance.NumRewardsCollected + "_of_" + Instance.NumDailyDrips, item.Key, Instance.RUXStatVariant);
					}
				}
			}
			// The timestamp is appended after the loop so the stats above see the old count; it
			// also starts the next 24-hour wait.
			_logInTimeStamps.Add(now);
			// The first collection of a flow counts as starting the drip component.
			if (day == 0)
			{
				_numTimesStartedDailyDripComponent++;
			}
		}
		return rewards;
	}

	/// <summary>
	/// Builds the table id from the level bracket and the one-based day. For example, level 12 and
	/// day 0 give "RUX_level_10_to_15_day1", and level 30 and day 4 give "RUX_level_25_to_99_day5".
	/// </summary>
	public string GetDailyDripLootTableId(int day)
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(22);
		stringBuilder.Append("RUX_level_");
		int level = SVLevelManager.Instance.Level;
		if (level <= 9)
		{
			stringBuilder.Append("1_to_9");
		}
		else if (level <= 15)
		{
			stringBuilder.Append("10_to_15");
		}
		else if (level <= 24)
		{
			stringBuilder.Append("16_to_24");
		}
		else
		{
			stringBuilder.Append("25_to_99");
		}
		stringBuilder.Append("_day");
		stringBuilder.Append(day + 1);
		return stringBuilder.ToString();
	}

	public ProtoOrderSchema GetOrderboardSchema(string orderboardId)
	{
		return SVProtoDatabase.GetDataByTypeAndId<ProtoOrderSchema>("Schema_" + orderboardId + "_RUX");
	}

	/// <summary>
	/// Returns true for the first share of orders, up to the configured ratio. For example, with a
	/// ratio of 0.5 and 6 orders, indices 0 to 2 give 1/6, 2/6 and 3/6 (true), while index 3 gives
	/// 4/6 (false). Zero orders give false.
	/// </summary>
	public bool ShouldUseRUXOrderSchemaForOrderIndex(int currentIndex, int numOrders)
	{
		if (numOrders < 1)
		{
			return false;
		}
		if (_shouldUseRUXOrderSchema && IsInitialized)
		{
			return (float)(currentIndex + 1) / (float)numOrders <= RUXOrderboardReplacementRatio;
		}
		return false;
	}

	/// <summary>
	/// The cap is compared with the completed count, so a drip in progress stays visible until its
	/// window expires or all five rewards are taken.
	/// </summary>
	public bool ShouldShowDailyDrip()
	{
		return RUXIsDailyDripComponentEnabled && RUXNumMaxCanStartDailyDripExperience > 0 && _numTimesCompletedDailyDripComponent < RUXNumMaxCanStartDailyDripExperience && _logInTimeStamps.Count < NumDailyDrips && CurrentRUXState != RUXState.NotLapsed;
	}

	/// <summary>
	/// Like ShouldReadyGameboard, but it also stops once enough RUX quests are completed in this
	/// flow.
	/// </summary>
	public bool ShouldShowQuestFlow()
	{
		return RUXIsQuestComponentEnabled && RUXNumMaxCanStartQuestExperience > 0 && _numTimesCompletedQuestComponent < RUXNumMaxCanStartQuestExperience && _numRUXQuestsCompleted < RUXNumQuestUntilReactivate && CurrentRUXState != RUXState.NotLapsed;
	}

	public bool ShouldReadyGameboard()
	{
		return RUXIsQuestComponentEnabled && RUXNumMaxCanStartQuestExperience > 0 && _numTimesCompletedQuestComponent < RUXNumMaxCanStartQuestExperience && CurrentRUXState != RUXState.NotLapsed;
	}

	/// <summary>
	/// The Can* checks compare started counts with the caps, so they decide whether a new window
	/// may open a component.
	/// </summary>
	private bool CanStartQuestFlow()
	{
		return RUXIsQuestComponentEnabled && _numTimesStartedQuestComponent < RUXNumMaxCanStartQuestExperience && CurrentRUXState != RUXState.NotLapsed;
	}

	private bool CanStartDailyDrip()
	{
		return RUXIsDailyDripComponentEnabled && _numTimesStartedDailyDripComponent < RUXNumMaxCanStartDailyDripExperience && CurrentRUXState != RUXState.NotLapsed;
	}

	/// <summary>
	/// Attributes attached to every experiment event, naming the experience and the assigned
	/// variant.
	/// </summary>
	private Dictionary<string, object> GetEventAttributes(RUXState state)
	{
		return new Dictionary<string, object>
		{
			{
				"request.custom.rux_experience",
				GetRUXExperienceName(state)
			},
			{
				"request.custom.assigned_variant",
				_assignedRUXVariant
			}
		};
	}

	/// <summary>
	/// Short experience names used in stats and events; NotLapsed maps to an empty string.
	/// </summary>
	private string GetRUXExperienceName(RUXState state)
	{
		return state switch
		{
			RUXState.Lapsed => "lapser", 
			RUXState.LikelyToLapse => "ltl", 
			RUXState.NotLapsedButEligible => "not_lapsed", 
			_ => string.Empty, 
		};
	}

	/// <summary>
	/// Requires the prefix plus at least one more character, compared case-sensitively. For
	/// example, "DQST_RUX_1" gives true, while "DQST_RUX" alone or null gives false.
	/// </summary>
	public static bool IsRUXQuest(string questId)
	{
		if (questId == null)
		{
			return false;
		}
		if (questId.Length <= "DQST_RUX".Length)
		{
			return false;
		}
		return "DQST_RUX" == questId.Substring(0, "DQST_RUX".Length);
	}

	private void SVEngineNotifications_QuestCompleteEvent(string questId)
	{
		if (IsRUXQuest(questId))
		{
			_numRUXQuestsCompleted++;
		}
	}

	private void SVEngineNotifications_GameDidLoadEvent()
	{
		StartCoroutine(GetRUXState());
	}

	/// <summary>
	/// Defers the state update to the end of the frame in which the game load notification fired.
	/// </summary>
	private IEnumerator GetRUXState()
	{
		yield return new WaitForEndOfFrame();
		UpdateRUXState();
	}

	/// <summary>
	/// Whichever of this and UpdateRUXState calls first, only the first call made after
	/// initialization does any work.
	/// </summary>
	private void SVEntityChunkManager_LoadAddedEntitiesComplete()
	{
		TryUpdateGameboard();
	}

	/// <summary>
	/// Runs once per instance after initialization. In an active state, it acts for a new flow or
	/// once a day has passed since the last timestamp: it shows the drip message and readies the
	/// board.
	/// </summary>
	private void TryUpdateGameboard()
	{
		if (!_initialized || _didGameboardUpdate)
		{
			return;
		}
		long now = SVTime.CurrentUnix();
		if (_ruxState != RUXState.NotLapsed && (_newRUXFlow || (_logInTimeStamps.Count > 0 && now - _logInTimeStamps[_logInTimeStamps.Count - 1] >= SECONDS_IN_DAY)))
		{
			// The message appears only after at least one reward has been collected, that is, from
			// the second drip day on.
			if (_logInTimeStamps.Count > 0 && ShouldShowDailyDrip())
			{
				ProtoMotd motd = SVProtoDatabase.GetDataByTypeAndId<ProtoMotd>("MOTD_RUX");
				if (motd != null)
				{
					MotdMainDialog.OpenCustomMotd(motd);
				}
			}
			int numDailyDrips = (RUXIsDailyDripComponentEnabled ? NumDailyDrips : 0);
			if (ShouldReadyGameboard())
			{
				UpdateGameboard();
				// With the drip enabled, a mark is appended only after all five rewards are taken,
				// so readiness then waits a day from that mark. With the drip disabled, the
				// threshold is 0 and every readying appends a mark.
				if (_logInTimeStamps.Count >= numDailyDrips)
				{
					_logInTimeStamps.Add(now);
				}
			}
		}
		// Set even when nothing was done, so later entity loads do not retry.
		_didGameboardUpdate = true;
	}

	/// <summary>
	/// A quest-flow start is counted each time the quest hook raises the event id matching
	/// RUX_QUEST_EVENTID.
	/// </summary>
	private void QuestHooks_GenericEvent(string eventId, string[] allParams)
	{
		if (eventId == "rux_quest_ftue_event")
		{
			_numTimesStartedQuestComponent++;
		}
	}

	/// <summary>
	/// Expression functions below return a boxed result for config expressions; each returns false
	/// or 0 when no instance exists.
	/// </summary>
	public static object CanShowRUXQuests(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("CanShowRUXQuests", args);
		if (Instance == null)
		{
			return false;
		}
		if (!IsFeatureExperimentOn)
		{
			return false;
		}
		return Instance.CanStartQuestFlow();
	}

	public static object ShouldShowRUXQuests(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("ShouldShowRUXQuests", args);
		if (Instance == null)
		{
			return false;
		}
		if (!IsFeatureExperimentOn)
		{
			return false;
		}
		return Instance.ShouldShowQuestFlow();
	}

	public static object CanShowRUXDailyDrip(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("CanShowRUXDailyDrip", args);
		if (Instance == null)
		{
			return false;
		}
		if (!IsFeatureExperimentOn)
		{
			return false;
		}
		return Instance.CanStartDailyDrip();
	}

	public static object ShouldShowRUXDailyDrip(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("ShouldShowRUXDailyDrip", args);
		if (Instance == null)
		{
			return false;
		}
		if (!IsFeatureExperimentOn)
		{
			return false;
		}
		return Instance.ShouldShowDailyDrip();
	}

	public static object RUXAssignedVariant(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("RUXAssignedVariant", args);
		if (Instance == null)
		{
			return 0;
		}
		if (!IsFeatureExperimentOn)
		{
			return 0;
		}
		return Instance.AssignedVariant;
	}

	/// <summary>
	/// Unlike the other expression functions, this one has no feature check. It returns 0 outside
	/// the LikelyToLapse and Lapsed states.
	/// </summary>
	public static object RUXLootTableVariant(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("RUXLootTableVariant", args);
		if (Instance == null)
		{
			return 0;
		}
		int result = 0;
		if (Instance.CurrentRUXState == RUXState.LikelyToLapse)
		{
			result = ((ProtoSetting)SVProtoDatabase.GetSetting("RUXLootTableMapLTL")).expressionValue.EvaluateOrDefault(0);
		}
		else if (Instance.CurrentRUXState == RUXState.Lapsed)
		{
			result = ((ProtoSetting)SVProtoDatabase.GetSetting("RUXLootTableMapLapsed")).expressionValue.EvaluateOrDefault(0);
		}
		return result;
	}

	/// <summary>
	/// The current state and the initialized, new-flow and gameboard flags are not saved;
	/// UpdateRUXState rebuilds the state after each load.
	/// </summary>
	public BlobSaveDictionary GetBlobDataToSave()
	{
		return new BlobSaveDictionary
		{
			{
				"ltl",
				_ltlTimestamp
			},
			{
				"lap",
				_lapTimestamp
			},
			{
				"not",
				_notTimestamp
			},
			{
				"lits",
				new BlobSaveList(_logInTimeStamps.GetEnumerator())
			},
			{
				"arv",
				_assignedRUXVariant
			},
			{
				"lds",
				_lapsedDaysAtStart
			},
			{
				"rqc",
				_numRUXQuestsCompleted
			},
			{
				"nds",
				_numTimesStartedDailyDripComponent
			},
			{
				"ndc",
				_numTimesCompletedDailyDripComponent
			},
			{
				"nqs",
				_numTimesStartedQuestComponent
			},
			{
				"nqc",
				_numTimesCompletedQuestComponent
			}
		};
	}

	/// <summary>
	/// Every key falls back to the field's current value, so a missing key leaves that field
	/// unchanged.
	/// </summary>
	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		_ltlTimestamp = membersAndValues.GetOrDefault("ltl", _ltlTimestamp);
		_lapTimestamp = membersAndValues.GetOrDefault("lap", _lapTimestamp);
		_notTimestamp = membersAndValues.GetOrDefault("not", _notTimestamp);
		// A missing or null list keeps the current timestamps.
		_logInTimeStamps = WellezoUtil.GetList<long>(membersAndValues, "lits") ?? _logInTimeStamps;
		_assignedRUXVariant = membersAndValues.GetOrDefault("arv", _assignedRUXVariant);
		_lapsedDaysAtStart = membersAndValues.GetOrDefault("lds", _lapsedDaysAtStart);
		_numRUXQuestsCompleted = membersAndValues.GetOrDefault("rqc", _numRUXQuestsCompleted);
		_numTimesStartedDailyDripComponent = membersAndValues.GetOrDefault("nds", _numTimesStartedDailyDripComponent);
		_numTimesCompletedDailyDripComponent = membersAndValues.GetOrDefault("ndc", _numTimesCompletedDailyDripComponent);
		_numTimesStartedQuestComponent = membersAndValues.GetOrDefault("nqs", _numTimesStartedQuestComponent);
		_numTimesCompletedQuestComponent = membersAndValues.GetOrDefault("nqc", _numTimesCompletedQuestComponent);
	}
}
