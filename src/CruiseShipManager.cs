/*
 * Keeps the co-op cruise feature for the player as a Unity singleton. Awake builds the data access
 * object, the context and a state machine wired to that context. Start registers for saving and,
 * when RestoreFromBlobData has left a saved state name, puts the machine in that state; otherwise
 * it starts the machine from its initial state. Order calls go to LambdaService and, on success,
 * update CruiseShipOrders and the context, then raise the static order events. Every transition
 * requests a save and announces cruise start or end when the active state is entered or left.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.LambdaModel;
using Legacy.Wellezo.Zdk.MarketV2Entity;
using Solid.State;
using UnityEngine;

/// <summary>
/// The co-op cruise ship: runs the cruise's state machine (not started, intro tutorial, intro,
/// active, rewards, cleanup, cooldown) over the player's cruise context, keeps the co-op's visitor
/// orders, and makes the order calls (claim, skip, trash, complete) to the service.
/// </summary>
public class CruiseShipManager : MonoBehaviour, IUserBlobCallbacksSimple
{
	private const string INTRO_FTUE_DONE_FLAG = "CruiseShipIntroFtueDone";
	/// <summary>
	/// Fallback shares of the co-op goal, one per milestone, used when the
	/// CruiseShipMilestoneGoalPercents setting is absent.
	/// </summary>
	private static readonly float[] DEFAULT_MILESTONE_PERCENTS = { 0.2f, 0.4f, 0.6f, 0.8f, 1f };

	public static CruiseShipManager Instance;

	public static event Action<CruiseShipContext, ISolidState> OnCruiseShipStateMachineTransition;
	public static event Action<CruiseShipContext, ISolidState> OnCruiseShipStateMachineSessionStart;
	public static event Action<string> NewOrder;
	public static event Action<string> ClaimedOrder;
	public static event Action<string> FtueClaimedOrder;
	public static event Action<string> SkippedOrder;
	public static event Action<string> TrashedOrder;
	public static event Action<string> CompletedOrder;
	public static event Action DebugUpdateTheme;

	private SolidMachine<CruiseShipTrigger> _machine;
	/// <summary>
	/// Full type name of the saved state, stored by RestoreFromBlobData and applied to the machine
	/// in Start.
	/// </summary>
	private string _savedStateName;
	/// <summary>
	/// Held only in memory and never written to the blob, so a tutorial in progress is not
	/// remembered across sessions; the done flag is kept apart as an inventory flag.
	/// </summary>
	private bool _introFtueInProgress;
	private GameObject _shipObject;
	/// <summary>
	/// While paused, toaster texts queue in _pausedToasters until UnpauseNotifyToasters shows or
	/// drops them.
	/// </summary>
	private bool _notifyToastersPaused;
	private readonly List<string> _pausedToasters = new List<string>();

	public CruiseShipDAO MyCruiseShipDAO { get; private set; }
	public CruiseShipContext MyContext { get; private set; }
	public List<MarketV2EntityCruiseShipOrder> CruiseShipMarketEntities { get; private set; }
	public Dictionary<string, CruiseShipOrderModel> CruiseShipOrders { get; private set; }
	public List<IGrantableReward> RewardsEarned { get; private set; }

	public static int UnlockLevel
	{
		get { return SVProtoDatabase.GetSettingOrDefault("CruiseShipUnlockLevel", 14); }
	}

	public static void Log(object message, params object[] args)
	{
		Debug.Log("[CruiseShip] " + Format(message, args));
	}

	public static void Error(object message, params object[] args)
	{
		Debug.LogError("[CruiseShip] " + Format(message, args));
	}

	private static string Format(object message, object[] args)
	{
		// A null message becomes empty, and string.Format runs only when arguments are given, so a
		// message with braces and no arguments prints as is.
		string text = message == null ? string.Empty : message.ToString();
		return args == null || args.Length == 0 ? text : string.Format(text, args);
	}

	public static bool IsServiceOff()
	{
		return LambdaService.CruiseShip.IsCruiseShipServiceOff();
	}

	/// <summary>
	/// The player may take part in cruises: high enough level, in a co-op, and the service on.
	/// </summary>
	public static bool IsFeatureEnabled()
	{
		return SVLevelManager.Instance != null && SVLevelManager.Instance.Level >= UnlockLevel
			&& AllianceManager.CurrentAlliance != null && !IsServiceOff();
	}

	private void Awake()
	{
		Instance = this;
		MyCruiseShipDAO = new CruiseShipDAO();
		MyContext = new CruiseShipContext();
		CruiseShipMarketEntities = new List<MarketV2EntityCruiseShipOrder>();
		CruiseShipOrders = new Dictionary<string, CruiseShipOrderModel>();
		RewardsEarned = new List<IGrantableReward>();
		// The handler is bound to this context instance and removed in OnDestroy, so MyContext
		// must keep pointing at the same object; only Awake sets it.
		CruiseShipActiveState.ExcursionStarted += MyContext.MarkExcursionViewed;
		// SetupMachine hands MyContext to the machine, so it must run after the context is built.
		SetupMachine();
	}

	private void Start()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		MyCruiseShipDAO.Initialize();
		// A saved state name is applied first; Start runs only when no state is current
		// afterwards, so a restored session does not also enter the initial state.
		if (!string.IsNullOrEmpty(_savedStateName))
		{
			_machine.SetStateFromStorage(_savedStateName);
		}
		if (_machine.CurrentState == null)
		{
			_machine.Start();
		}
		// Listeners get whichever state the session opens in, restored or initial.
		if (OnCruiseShipStateMachineSessionStart != null)
		{
			OnCruiseShipStateMachineSessionStart(MyContext, _machine.CurrentState);
		}
	}

	private void OnDestroy()
	{
		if (_machine != null)
		{
			// The handler comes off before Stop, so nothing from the stopping machine reaches
			// OnTransitioned and its save request.
			_machine.Transitioned -= OnTransitioned;
			_machine.Stop();
		}
		CruiseShipActiveState.ExcursionStarted -= MyContext.MarkExcursionViewed;
		MyCruiseShipDAO.Dispose();
		// Clears the static Instance only if it still points here, so a newer manager that set it
		// in its own Awake keeps it.
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private void SetupMachine()
	{
		// The machine gets the context and the context gets the machine, so states can reach the
		// player's data and the context can reach the machine.
		_machine = new SolidMachine<CruiseShipTrigger>(MyContext);
		MyContext.Machine = _machine;
		_machine.Transitioned += OnTransitioned;

		// The not-started state defines every trigger except Rewards and Cleanup. Each other state
		// defines Reset back to not-started plus its forward steps: intro tutorial to intro, intro
		// to active, active to rewards, rewards to cleanup. Cleanup and cooldown have only Reset.
		_machine.State<CruiseShipNotStartedState>().IsInitialState()
			.On(CruiseShipTrigger.Reset).GoesTo<CruiseShipNotStartedState>()
			.On(CruiseShipTrigger.StartIntroFtue).GoesTo<CruiseShipIntroFTUEState>()
			.On(CruiseShipTrigger.StartIntro).GoesTo<CruiseShipIntroState>()
			.On(CruiseShipTrigger.Activate).GoesTo<CruiseShipActiveState>()
			.On(CruiseShipTrigger.Cooldown).GoesTo<CruiseShipCooldownState>();

		_machine.State<CruiseShipIntroFTUEState>()
			.On(CruiseShipTrigger.Reset).GoesTo<CruiseShipNotStartedState>()
			.On(CruiseShipTrigger.StartIntro).GoesTo<CruiseShipIntroState>();

		_machine.State<CruiseShipIntroState>()
			.On(CruiseShipTrigger.Reset).GoesTo<CruiseShipNotStartedState>()
			.On(CruiseShipTrigger.Activate).GoesTo<CruiseShipActiveState>();

		_machine.State<CruiseShipActiveState>()
			.On(CruiseShipTrigger.Reset).GoesTo<CruiseShipNotStartedState>()
			.On(CruiseShipTrigger.Rewards).GoesTo<CruiseShipRewardsState>();

		_machine.State<CruiseShipRewardsState>()
			.On(CruiseShipTrigger.Reset).GoesTo<CruiseShipNotStartedState>()
			.On(CruiseShipTrigger.Cleanup).GoesTo<CruiseShipCleanupState>();

		_machine.State<CruiseShipCleanupState>()
			.On(CruiseShipTrigger.Reset).GoesTo<CruiseShipNotStartedState>();

		_machine.State<CruiseShipCooldownState>()
			.On(CruiseShipTrigger.Reset).GoesTo<CruiseShipNotStartedState>();
	}

	private void OnTransitioned(object sender, TransitionedEventArgs args)
	{
		Log("Cruise Ship State Transition: " + args.SourceState + " => " + args.TargetState);
		// Saving on each transition keeps the state name written by GetBlobDataToSave in step with
		// the machine.
		SVGameManager.RequestSaveUserBlob();
		if (OnCruiseShipStateMachineTransition != null)
		{
			OnCruiseShipStateMachineTransition(MyContext, args.TargetState);
		}
		// A Reset from active to not-started also counts as the cruise ending, since only the
		// source state is checked.
		if (args.TargetState is CruiseShipActiveState) SVEngineNotifications.RaiseCruiseShipStarted();
		else if (args.SourceState is CruiseShipActiveState) SVEngineNotifications.RaiseCruiseShipEnded();
	}

	public CruiseShipContext GetContext()
	{
		return MyContext;
	}

	public ISolidState GetState()
	{
		return _machine != null ? _machine.CurrentState : null;
	}

	public string GetStateName()
	{
		ISolidState state = GetState();
		// The short type name, unlike the full name with namespace that GetBlobDataToSave stores.
		return state != null ? state.GetType().Name : string.Empty;
	}

	public string GetActiveSubStateName()
	{
		CruiseShipActiveState active = GetState() as CruiseShipActiveState;
		return active != null ? active.GetSubStateName() : string.Empty;
	}

	public bool IsIntroFtueState()
	{
		return GetState() is CruiseShipIntroFTUEState;
	}

	public bool IsIntroFtueInProgress()
	{
		return _introFtueInProgress;
	}

	public void SetIntroFtueInProgress(bool inProgress)
	{
		_introFtueInProgress = inProgress;
	}

	public bool IsIntroFtueDone
	{
		// Any positive stored value reads as done. The flag lives in the inventory, not in the
		// cruise blob, so FinalizeContextForCruiseEnd does not clear it.
		get { return InventoryHelper.GetFlag(INTRO_FTUE_DONE_FLAG) > 0; }
		set { InventoryHelper.SetFlag(INTRO_FTUE_DONE_FLAG, value ? 1 : 0); }
	}

	/// <summary>
	/// The cruise belongs to the player's co-op, is running, and the player's level allows it.
	/// </summary>
	public bool CanParticipateInCruise(CruiseShip cruise)
	{
		// Unlike IsFeatureEnabled, this does not check whether the service is switched off.
		return cruise != null && cruise.IsActive() && AllianceManager.CurrentAlliance != null
			&& cruise.AllianceId == AllianceManager.CurrentAlliance.Id
			&& SVLevelManager.Instance != null && SVLevelManager.Instance.Level >= UnlockLevel;
	}

	public int MaxLevel
	{
		get { return SVLevelManager.GetMaxLevel(); }
	}

	public int MaxVisitors
	{
		get { return MyContext.MyData != null ? MyContext.MyData.maxNumOrderSlots : 0; }
	}

	public int NumAvailableOrderSlots
	{
		get { return MyContext.NumAvailableOrderSlots; }
	}

	public void SetupCruiseTheme(CruiseShip cruise)
	{
		if (cruise != null)
		{
			SVAssetManager.SetCruiseShipVariant(cruise.ThemeId);
		}
	}

	public void RegisterShipObject(GameObject ship)
	{
		_shipObject = ship;
	}

	public void PanCameraToShip()
	{
		if (_shipObject != null)
		{
			// Nothing happens until a ship has been registered through RegisterShipObject.
			SVRtsCameraController.FocusCameraAt(_shipObject.transform.position, SVRtsCameraController.GetNonNormalizedDistance(1f));
		}
	}

	#region Orders

	/// <summary>
	/// Reads the co-op market's valid cruise orders.
	/// </summary>
	public void GetAllianceMarketOrders()
	{
		// A new list on each call, so a list an earlier caller holds is left unchanged; with no
		// market it stays empty.
		CruiseShipMarketEntities = new List<MarketV2EntityCruiseShipOrder>();
		if (AllianceMarketV2Manager.Instance == null)
		{
			return;
		}
		foreach (MarketV2EntityCruiseShipOrder order in AllianceMarketV2Manager.Instance.GetEntities<MarketV2EntityCruiseShipOrder>(MarketV2EntityType.CruiseShipOrder))
		{
			if (order.IsValid() && !order.IsExpired())
			{
				CruiseShipMarketEntities.Add(order);
			}
		}
	}

	/// <summary>
	/// One order model for each order; orders not seen before are announced.
	/// </summary>
	public void InitializeOrderModels(List<MarketV2EntityCruiseShipOrder> entities)
	{
		Dictionary<string, CruiseShipOrderModel> models = new Dictionary<string, CruiseShipOrderModel>();
		List<string> newOrders = new List<string>();
		if (entities != null)
		{
			foreach (MarketV2EntityCruiseShipOrder entity in entities)
			{
				string id = entity.GetOrderId();
				CruiseShipOrderModel previous;
				// A fulfilled flag carries over from the earlier model with the same id.
				// TryGetValue sets previous to null when the id is absent, and that marks the
				// order as new.
				bool fulfilled = CruiseShipOrders.TryGetValue(id, out previous) && previous.Fulfilled;
				if (previous == null)
				{
					newOrders.Add(id);
				}
				// Indexer assignment, so for a repeated id the last entity wins; orders missing
				// from entities drop out when the dictionary is replaced.
				models[id] = new CruiseShipOrderModel(entity, fulfilled);
			}
		}
		// Read before the swap. Example: with no orders before and 3 entities, NewOrder is raised
		// 3 times and no toaster shows; with 3 before and 4 now, one of them new, NewOrder is
		// raised once and a toaster follows.
		bool firstOrders = CruiseShipOrders.Count == 0;
		CruiseShipOrders = models;
		foreach (string id in newOrders)
		{
			if (NewOrder != null)
			{
				NewOrder(id);
			}
		}
		if (!firstOrders && newOrders.Count > 0)
		{
			// Goes through NotifyToaster, so the text is queued instead while toasters are paused.
			NotifyToaster(Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T("Dialogs", "CruiseShip_NewOrders_Toaster"));
		}
	}

	public List<CruiseShipOrderModel> FtueOrders
	{
		get
		{
			List<CruiseShipOrderModel> orders = new List<CruiseShipOrderModel>();
			// Takes the first models in the dictionary's enumeration order, as many as there are
			// tutorial slots; the context's constructor makes one.
			foreach (CruiseShipOrderModel order in CruiseShipOrders.Values)
			{
				if (orders.Count >= MyContext.FtueSlots.Count)
				{
					break;
				}
				orders.Add(order);
			}
			return orders;
		}
	}

	public void CreateAllianceMarketOrders(int amount, LambdaService.Callback<GenericDataModel> callback)
	{
		// The current cruise must be set, since its Id is read without a check.
		LambdaService.CruiseShip.GenerateMoreOrders(MyContext.CurrentCruise.Id, amount, callback);
	}

	public void ClaimOrder(CruiseShipOrderModel order, Action<bool> callback)
	{
		// The id is captured once so both callbacks use it without reading the model again.
		string orderId = order.OrderId;
		LambdaService.CruiseShip.ClaimOrder(orderId, delegate(LambdaService.CallbackArgs<GenericDataModel> response)
		{
			bool success = response.Result == LambdaService.Result.Success;
			if (!success)
			{
				if (callback != null)
				{
					callback(false);
				}
				return;
			}
			// The club's market is read again, so the order is known claimed by the player before
			// its visitor takes a slot.
			AllianceMarketV2Manager.Instance.Refresh(delegate
			{
				// Takes the first empty slot. With none, the claim still reports success and
				// raises ClaimedOrder, but no visitor is placed.
				VisitorSlotModel slot = MyContext.Slots.Find(s => s.State == VisitorSlotModel.VisitorSlotState.EMPTY);
				// Prefers the refreshed market entity and falls back to the one the model holds.
				MarketV2EntityCruiseShipOrder entity = AllianceMarketV2Manager.Instance.GetEntity<MarketV2EntityCruiseShipOrder>(MarketV2EntityType.CruiseShipOrder, orderId) ?? order.GetMarketEntity();
				if (slot != null && entity != null)
				{
					MyContext.AssignToSlot(slot, entity);
				}
				if (ClaimedOrder != null)
				{
					ClaimedOrder(orderId);
				}
				if (callback != null)
				{
					callback(true);
				}
			});
		});
	}

	/// <summary>
	/// The tutorial's order goes straight to the practice visitor, without the service.
	/// </summary>
	public void ClaimOrder_FTUE(CruiseShipOrderModel order, Action callback)
	{
		MarketV2EntityCruiseShipOrder entity = order.GetMarketEntity();
		if (entity != null && MyContext.FtueSlots.Count > 0)
		{
			// Uses the first tutorial slot; AssignToSlot also counts the claim, spawns the visitor
			// when needed and requests a save.
			MyContext.AssignToSlot(MyContext.FtueSlots[0], entity);
		}
		if (FtueClaimedOrder != null)
		{
			FtueClaimedOrder(order.OrderId);
		}
		if (callback != null)
		{
			callback();
		}
	}

	public void SkipOrder(string orderId, Action<bool> callback)
	{
		LambdaService.CruiseShip.SkipOrder(orderId, delegate(LambdaService.CallbackArgs<GenericDataModel> response)
		{
			bool success = response.Result == LambdaService.Result.Success;
			// Only a successful call removes the model and raises the event; the callback gets the
			// result either way. Trash works the same way.
			if (success)
			{
				CruiseShipOrders.Remove(orderId);
				if (SkippedOrder != null)
				{
					SkippedOrder(orderId);
				}
			}
			if (callback != null)
			{
				callback(success);
			}
		});
	}

	public void Trash(string orderId, Action<bool> callback)
	{
		LambdaService.CruiseShip.TrashOrder(orderId, delegate(LambdaService.CallbackArgs<GenericDataModel> response)
		{
			bool success = response.Result == LambdaService.Result.Success;
			if (success)
			{
				CruiseShipOrders.Remove(orderId);
				if (TrashedOrder != null)
				{
					TrashedOrder(orderId);
				}
			}
			if (callback != null)
			{
				callback(success);
			}
		});
	}

	/// <summary>
	/// Hands the order in: its goods leave the inventory, the player's counts grow and the order's
	/// happiness goes to the cruise's scores.
	/// </summary>
	public void CompleteOrder(string orderId, Action<bool> callback)
	{
		LambdaService.CruiseShip.CompleteOrder(orderId, delegate(LambdaService.CallbackArgs<CruiseShipCompleteResponseModel> response)
		{
			bool success = response.Result == LambdaService.Result.Success;
			if (success)
			{
				CruiseShipOrderModel model;
				// When the id is unknown, model stays null: no goods are taken and no score is
				// added, yet the context still counts a fulfilled order and adds nothing to its
				// history.
				if (CruiseShipOrders.TryGetValue(orderId, out model))
				{
					TakeOrderGoods(model.GetMarketEntity());
					// Rebuilt with fulfilled set, so a later InitializeOrderModels carries the
					// flag over to the fresh model.
					model = new CruiseShipOrderModel(model.GetMarketEntity(), true);
					CruiseShipOrders[orderId] = model;
					if (MyContext.CurrentCruise != null)
					{
						MyContext.CurrentCruise.AddLocalScoreToLeaderboards(model.HappinessAmount);
					}
				}
				MyContext.AddFulfilledOrder(model);
				if (CompletedOrder != null)
				{
					CompletedOrder(orderId);
				}
			}
			if (callback != null)
			{
				callback(success);
			}
		});
	}

	/// <summary>
	/// The goods an order asks for leave the inventory as it is handed in (what a buy-through paid
	/// for is not there to take).
	/// </summary>
	private static void TakeOrderGoods(MarketV2EntityCruiseShipOrder entity)
	{
		Order order = entity != null ? entity.ImplicitOrder : null;
		if (order == null || order.Tasks == null)
		{
			return;
		}
		foreach (OrderTask task in order.Tasks)
		{
			// Takes at most what is owned. Example: a task for 10 with 4 in stock removes 4; with
			// none in stock nothing is removed.
			int owned = Mathf.Min(task.Quantity, InventoryHelper.Currency.GetCount(task.ItemId));
			if (owned > 0)
			{
				InventoryHelper.Currency.Remove(task.ItemId, owned, "CruiseShipOrder");
			}
		}
	}

	public void CompleteOrder_FTUE(string orderId, MarketV2EntityCruiseShipOrder order, int happiness, Action callback)
	{
		// The response is not checked: the score, CompletedOrder and the callback follow whatever
		// the service returns, and the order id is not sent.
		LambdaService.CruiseShip.CompleteFTUEOrder(delegate(LambdaService.CallbackArgs<GenericDataModel> response)
		{
			if (MyContext.CurrentCruise != null)
			{
				MyContext.CurrentCruise.AddLocalScoreToLeaderboards(happiness);
			}
			if (CompletedOrder != null)
			{
				CompletedOrder(orderId);
			}
			if (callback != null)
			{
				callback();
			}
		});
	}

	#endregion

	#region Rewards

	/// <summary>
	/// The share of the co-op's goal at which each milestone's reward is reached.
	/// </summary>
	public float[] MilestoneGoalPercents
	{
		get
		{
			// The setting is a comma list. When it is missing, the defaults are used; a value that
			// fails to parse becomes 0, which makes that milestone met at any score of zero or
			// more.
			string[] values = SVProtoDatabase.GetSettingAndSplit("CruiseShipMilestoneGoalPercents", ',');
			if (values == null)
			{
				return DEFAULT_MILESTONE_PERCENTS;
			}
			float[] percents = new float[values.Length];
			for (int i = 0; i < values.Length; i++)
			{
				// Invariant culture, so a dot is the decimal sign whatever the device's locale.
				float.TryParse(values[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out percents[i]);
			}
			return percents;
		}
	}

	private bool IsMilestoneMet(CruiseShip cruise, int milestone)
	{
		float[] percents = MilestoneGoalPercents;
		// Milestones past the listed percents need the full goal. Example: goal 1000 with 0.4
		// needs 400; with 0.333 it needs floor(333.0) = 333.
		float percent = milestone < percents.Length ? percents[milestone] : 1f;
		return cruise.GuildScore >= Mathf.FloorToInt(cruise.Goal * percent);
	}

	/// <summary>
	/// Each milestone's reward with whether the co-op has reached it.
	/// </summary>
	public List<KeyValuePair<ItemReward, bool>> GetAllRewardsAndMilestonesMet(CruiseShip cruise)
	{
		List<KeyValuePair<ItemReward, bool>> rewards = new List<KeyValuePair<ItemReward, bool>>();
		if (cruise == null || cruise.Data == null || cruise.Data.rewardMilestoneLootIds == null)
		{
			return rewards;
		}
		string[] lootIds = cruise.Data.rewardMilestoneLootIds;
		for (int i = 0; i < lootIds.Length; i++)
		{
			// Only the first ItemReward of each loot table is listed. A table without one adds no
			// entry, so list positions can differ from milestone numbers.
			foreach (BaseReward reward in LootTableManager.Instance.PeekRewards(lootIds[i]))
			{
				ItemReward itemReward = reward as ItemReward;
				if (itemReward != null)
				{
					rewards.Add(new KeyValuePair<ItemReward, bool>(itemReward, IsMilestoneMet(cruise, i)));
					break;
				}
			}
		}
		return rewards;
	}

	/// <summary>
	/// The rewards of the milestones the co-op reached, when the player filled enough orders.
	/// </summary>
	public void SetupRewards(CruiseShip cruise)
	{
		RewardsEarned = new List<IGrantableReward>();
		// The list is replaced first, so no earlier rewards remain. With the personal goal unmet
		// it stays empty, even for reached milestones.
		if (cruise == null || cruise.Data == null || cruise.Data.rewardMilestoneLootIds == null || !MyContext.MinOrdersRequirementMet)
		{
			return;
		}
		string[] lootIds = cruise.Data.rewardMilestoneLootIds;
		for (int i = 0; i < lootIds.Length; i++)
		{
			if (!IsMilestoneMet(cruise, i))
			{
				continue;
			}
			// Unlike the listing above, every grantable reward of a reached milestone's table is
			// kept.
			foreach (BaseReward reward in LootTableManager.Instance.PeekRewards(lootIds[i]))
			{
				IGrantableReward grantable = reward as IGrantableReward;
				if (grantable != null)
				{
					RewardsEarned.Add(grantable);
				}
			}
		}
	}

	/// <summary>
	/// The bonus happiness for reaching the personal goal in an excursion.
	/// </summary>
	public List<BaseReward> GetExcursionCompleteReward()
	{
		ProtoCruiseShip data = MyContext.MyData;
		if (data == null)
		{
			// Null rather than an empty list when no cruise is current.
			return null;
		}
		return new List<BaseReward> { new ItemReward("happiness", data.bonusHappiness) };
	}

	/// <summary>
	/// An excursion is over: a player who reached the personal goal adds the bonus happiness, and
	/// the visitors leave.
	/// </summary>
	public void HandleExcursionEnded()
	{
		ProtoCruiseShip data = MyContext.MyData;
		// Compares this excursion's count, not the cruise total, with personalGoal.
		// MarkCooldownSeen then zeroes that count, so a second call finds it below any positive
		// goal.
		if (data != null && MyContext.OrdersFulfilledThisExcursion >= data.personalGoal && MyContext.CurrentCruise != null)
		{
			MyContext.CurrentCruise.AddLocalScoreToLeaderboards(data.bonusHappiness);
		}
		// Runs even when no cruise is current, so the excursion counts, history and slots are
		// reset either way.
		MyContext.MarkCooldownSeen();
	}

	#endregion

	#region Toasters

	public void PauseNotifyToasters()
	{
		_notifyToastersPaused = true;
	}

	public void UnpauseNotifyToasters(bool showQueued)
	{
		_notifyToastersPaused = false;
		// Queued messages are dropped when showQueued is false; the queue is cleared either way.
		if (showQueued)
		{
			foreach (string message in _pausedToasters)
			{
				ToasterHelper.ShowInfoToaster(message);
			}
		}
		_pausedToasters.Clear();
	}

	private void NotifyToaster(string message)
	{
		if (_notifyToastersPaused)
		{
			_pausedToasters.Add(message);
		}
		else
		{
			ToasterHelper.ShowInfoToaster(message);
		}
	}

	#endregion

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary data = new BlobSaveDictionary();
		ISolidState state = GetState();
		if (state != null)
		{
			// The full type name, which Start later hands to SetStateFromStorage.
			data.Add("state", state.GetType().ToString());
		}
		data.Add("context", MyContext.GetBlobDataToSave());
		return data;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		if (membersAndValues == null)
		{
			return;
		}
		// Only stored here. The machine reads it in Start, so a restore after Start does not
		// change the running state.
		_savedStateName = membersAndValues.GetOrDefault<string>("state", null);
		// When the context entry comes back null, the context's restore returns early and keeps
		// its fresh defaults.
		MyContext.RestoreFromBlobData(membersAndValues.GetDictionary("context"));
	}
}
