/*
 * Runs a timed production stage for one world object through three states: Idle when nothing is
 * started or a doober window is open, Active while the recipe's boosted wait runs, and Done once
 * the wait has passed or was fast or instantly finished. OnInteract or auto-start calls StartMill,
 * which stamps _startTime, and CustomUpdate re-derives the state from the clock every frame
 * through UpdateCurrentState. Entering Done rolls loot into lootToCollect, which Harvest pays out
 * one tap at a time until nothing is owed. Mills whose first recipe costs nothing auto-start and
 * step _activeRecipe along recipeList as time passes, rewinding after each harvest. State survives
 * reloads through GetBlobDataToSave and RestoreFromBlobData, and static events announce each step
 * to the rest of the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wellezo.Core.Util;
using Legacy.Wellezo.Zdk.ZLocalization;

[RequireComponent (typeof (SVDataScript))]
public class MillStage : ViewModelBase, IToolInteractDelegate, ICustomUpdate, IUserBlobCallbacks2, IArtScheduleCallbacks
{
	/// <summary>
	/// The events below are static, so a subscriber hears about every MillStage instance; each
	/// Raise helper checks for null first because invoking an event with no subscribers throws a
	/// NullReferenceException.
	/// </summary>
	public delegate void ObjectToolTappedHandler(ProtoMill interactData);
	public static event ObjectToolTappedHandler ObjectToolTap;
	public static void ObjectToolTapped(ProtoMill interactData)
	{
		if (ObjectToolTap != null)
		{
			ObjectToolTap(interactData);
		}
	}

	/// <summary>
	/// StartMill raises this with the proto data and the chosen recipe index, before the new start
	/// time is stored.
	/// </summary>
	public delegate void ObjectToolCompleteTappedHandler(ProtoMill interactData, int recipeIndex);
	public static event ObjectToolCompleteTappedHandler ObjectToolCompleteTap;
	public static void ObjectToolCompleteTapped(ProtoMill interactData, int recipeIndex)
	{
		if (ObjectToolCompleteTap != null)
		{
			ObjectToolCompleteTap(interactData, recipeIndex);
		}
	}

	/// <summary>
	/// StartMill raises this after the start time is stored; itemId is the data script's instance
	/// name, not a loot item id.
	/// </summary>
	public delegate void ObjectWaitStartedHandler(MillStage stage, string itemId);
	public static event ObjectWaitStartedHandler ObjectWaitStarted;
	public static void RaiseObjectWaitStarted(MillStage stage, string itemId)
	{
		if (ObjectWaitStarted != null)
		{
			ObjectWaitStarted(stage, itemId);
		}
	}

	/// <summary>
	/// Harvest raises this after every tap that passed the storage check, partial or final, with
	/// the proto id.
	/// </summary>
	public delegate void ObjectCollectedHandler(MillStage stage, string itemId);
	public static event ObjectCollectedHandler ObjectCollected;
	public static void RaiseObjectCollected(MillStage stage, string itemId)
	{
		if (ObjectCollected != null)
		{
			ObjectCollected(stage, itemId);
		}
	}

	/// <summary>
	/// GetFastFinishParams raises this outside visit mode, with the seconds left clamped so that it
	/// is never below zero.
	/// </summary>
	public delegate void ObjectWaitViewFastFinishHandler(string itemId, int remainingSeconds);
	public static event ObjectWaitViewFastFinishHandler ObjectWaitViewFastFinish;
	public static void RaiseObjectWaitViewFastFinish(string itemId, int remainingSeconds)
	{
		if (ObjectWaitViewFastFinish != null)
		{
			ObjectWaitViewFastFinish(itemId, remainingSeconds);
		}
	}

	/// <summary>
	/// OnPayToRush raises this; amount is 1 for a zero-cost finish, else the cached fast-finish
	/// cost, and remainingSeconds is wait minus elapsed time.
	/// </summary>
	public delegate void ObjectWaitFastFinishHandler(string currency, int amount, string itemId, int remainingSeconds);
	public static event ObjectWaitFastFinishHandler OnObjectWaitFastFinish;
	public static void RaiseObjectWaitFastFinish(string currency, int amount, string itemId, int remainingSeconds)
	{
		if (OnObjectWaitFastFinish != null)
		{
			OnObjectWaitFastFinish(currency, amount, itemId, remainingSeconds);
		}
	}

	/// <summary>
	/// FinishStage raises this once per cycle, whether the wait ran out, was paid off or was forced
	/// by the RUX flow.
	/// </summary>
	public delegate void ObjectWaitCompleteHandler(ProtoMill harvestableComponent);
	public static event ObjectWaitCompleteHandler ObjectWaitComplete;
	public static void RaiseObjectWaitComplete(ProtoMill harvestableComponent)
	{
		if (ObjectWaitComplete != null)
		{
			ObjectWaitComplete(harvestableComponent);
		}
	}

	/// <summary>
	/// Harvest raises this with every item amount it paid, boosted totals included, keyed by item
	/// id.
	/// </summary>
	public delegate void CollectHandler(string itemId, Dictionary<string, int> lootItems);
	public static event CollectHandler Collect;
	public static void RaiseCollect(string itemId, Dictionary<string, int>lootItems)
	{
		if (Collect != null)
		{
			Collect(itemId, lootItems);
		}
	}


	/// <summary>
	/// When true, Harvest does nothing in visit mode, and the pick follows the hide flags instead
	/// of always showing for visitors.
	/// </summary>
	public bool visitDisabled = false;
	public bool useSpeedSeed = true;
	public bool hideGuitarPick = true;
	public bool hideGuitarPickProgress = false;
	/// <summary>
	/// Seconds after _dooberTime during which IsDoobering holds, which blocks taps and auto-start;
	/// for example, a harvest at 1000 with DooberWait 5 keeps doobering for 1000 through 1004.
	/// </summary>
	public int DooberWait = 5;
	public GameObject speedSeedVFX;
	public Transform speedSeedParent;
	/// <summary>
	/// Number of visual phases the Active wait is split into; a value of 1 or less turns
	/// UpdateWorkingStage off.
	/// </summary>
	public int NumWorkingStages = 1;
	/// <summary>
	/// When set, ResetLocalNotification(false) keeps the pending ready notification while the stage
	/// is idle instead of removing it.
	/// </summary>
	public string remindUserWhenIdleLocKey = null;
	/// <summary>
	/// When true, Awake opens a doober window at creation if no doober time is set yet.
	/// </summary>
	public bool checkDooberTime = false;

	// Don't remind animals that have been idle for more than 15 minutes.
	// The rewards change pretty often, and we don't want to spam users
	// with rewards they don't want/need.
	private const int kRemindWhenIdleTimeInSeconds = 900;
	
	public bool highlightOnTap = false;

	/// <summary>
	/// Name of a settings expression read by CheckDooberExpression; if it is empty or the setting
	/// is missing, doobering stays allowed.
	/// </summary>
	public string DooberGameSettingsExpressionName;
	
	/// <summary>
	/// Persistent id of this stage; Start creates it through CraftingManager when none was
	/// restored, and it keys the local notification.
	/// </summary>
	private string uniqueId;
	/// <summary>
	/// Unix seconds at which the current cycle began; 0 means nothing is started (Interact), and
	/// Start uses 1 for startHarvestable data so the first wait is long over.
	/// </summary>
	private long _startTime;
	[Unbindable]
	private bool _holdToEditEnabled = true;
	/// <summary>
	/// Set by FinishStage so CustomUpdate finishes a cycle only once; while it is set, GetWaitTime
	/// reports 0 unless an override applies.
	/// </summary>
	private bool _millCompleted = false;
	/// <summary>
	/// Set when the wait is paid off; canCollect then holds regardless of the clock until the final
	/// harvest clears it.
	/// </summary>
	private bool _fastFinished = false;
	/// <summary>
	/// Unix seconds of the last final harvest, which opens the doober window; while nonzero,
	/// UpdateCurrentState keeps the stage Idle until UpdateDooberingState zeroes it.
	/// </summary>
	private long _dooberTime;
	/// <summary>
	/// Tells Start that saved state was restored, so it must not replace _startTime with the proto
	/// default.
	/// </summary>
	private bool _loadedBlob = false;
	[Unbindable]
	private string _neighborId = string.Empty;
	/// <summary>
	/// Index into ProtoData.recipeList; auto-start mills move it as time passes, other mills take
	/// it from the tool used.
	/// </summary>
	private int _activeRecipe = 0;
	/// <summary>
	/// Loot rolled on entering Done and still owed; null means it has not been rolled yet. Harvest
	/// subtracts each base payout, and the stage stays Done while any count is above zero.
	/// </summary>
	private KeyValuePair<string, int> []lootToCollect = null;
	/// <summary>
	/// Boost shares from the same roll, grouped by boost group id; only the silent harvest pays
	/// these out separately.
	/// </summary>
	private Dictionary<string, Dictionary<string, int>> boostGroupsToLootToCollect = null;
	/// <summary>
	/// Reset to 0 by a fresh roll and increased by each Harvest tap that passes the storage check;
	/// saved with the blob.
	/// </summary>
	public int PartialHarvests { get; private set; }
	
	private ProtoMill _protoData = null;
	private string _friendPicURL = null;
	private GameObject _helpCard = null;

	/// <summary>
	/// Time.time after which CustomUpdate next refreshes the friend help card.
	/// </summary>
	private float _nextFriendUpdateTime = 0f;
	private const string HAS_ENOUGH_RESOURCES_PROPERTY = "hasEnoughResources";
	/// <summary>
	/// Set when loot is rolled on the last recipe; an auto-start Harvest made with recipe 0 active
	/// then also rolls the fully grown loot table and clears the flag.
	/// </summary>
	private bool _fullyGrown = false;

	public const string CURRENT_STATE_PROPERTY_NAME = "CurrentState";
	private const string VISIT_STATE_PROPERTY_NAME = "Visit";
	public const string ACTIVE_RECIPE_INDEX_PROPERTY_NAME = "ActiveRecipeIndex";
	public const string IS_DOOBERING_PROPERTY_NAME = "IsDoobering";
	public const string CURRENT_WORKING_STAGE_PROPERTY_NAME = "CurrentWorkingStage";
	
	// Property for interaction.
	public bool Interact
	{
		// Means nothing is started: it is true exactly when _startTime is 0, whatever the current
		// state is, and so it stays true through the doober window.
		get { return _startTime == 0; }
	}
	
	// Property for waiting.
	public bool Wait
	{
		// Reads the state cached by UpdateCurrentState, so it only changes on the next update
		// after the clock passes the wait.
		get { return CurrentState == MillStageState.Active; }
	}
	
	// Property for tapping.
	public bool Tap
	{
		get { return CurrentState == MillStageState.Done; }
	}
	
	public bool Visit
	{
		// Follows the global visit mode, not anything stored on this stage.
		get	{ return SVGameManager.VisitMode; }
	}

	#region State Machine
	// The current state of the mill.
	private MillStageState _currentState = MillStageState.Active;
	
	/// <summary>
	/// A nonzero value replaces the computed wait entirely, even after _millCompleted is set.
	/// </summary>
	private int _waitTimeOverride = 0;
	public int WaitTimeOverride 
	{
		get { return _waitTimeOverride;	}
		set { _waitTimeOverride = value; }
	}

	bool _isInstaFinished = false;
	public bool canCollect()
	{
		// Ready once the elapsed time reaches the wait; for example, a start at 1000 with a wait
		// of 60 can be collected from 1060. The fast and instant finish flags bypass the clock.
		return SVTime.CurrentUnix() >= _startTime + GetWaitTime()
			|| _fastFinished || _isInstaFinished;
	}

	/// <summary>
	/// Cleared by an unaffordable OnInteract so bindings can show the shortage;
	/// DisableCheckRequirement sets it back to true two seconds later.
	/// </summary>
	private bool _hasEnoughResources = true;
	public bool hasEnoughResources {
		get {
			return _hasEnoughResources;
		}
	}

	public string getLootTableId()
	{
		var recipe = getActiveRecipe();
		return recipe == null ? null : recipe.lootTableId;
	}
	
	public ProtoMillRecipe getActiveRecipe()
	{
		// The bounds check makes a restored or stepped index that falls outside the list yield
		// null instead of throwing.
		if (_activeRecipe >= 0 && _activeRecipe < ProtoData.recipeList.Length)
		{
			return ProtoData.recipeList[_activeRecipe];
		}
		else
		{
			return null;
		}
	}

	public string getGroupName()
	{
		return ProtoData.groupName;
	}
	
	// New WaitTime property.
	private int GetWaitTime()
	{
		// Visits always override wait time.
		if (_waitTimeOverride != 0) 
			return _waitTimeOverride;
		
		// A completed stage reports no wait, so canCollect holds and later notification math
		// treats it as finished.
		if (_millCompleted)
			return 0;

		// The boost is computed lazily; code that changes _activeRecipe clears
		// _waitTimeBoostCalculated or sets _waitTimeBoost to -1 so the wait is worked out again
		// for the new recipe.
		if (!_waitTimeBoostCalculated)
			calculateWaitTimeBoost();
		// The wait is clamped to at least one second, so a boost that cuts it to zero or below
		// still leaves a wait of one second.
		return Mathf.Max(1, _waitTimeBoost);
	}
	
	// The current state of the mill.
	public MillStageState CurrentState
	{
		get { return _currentState; }
	}
	
	// Update the current state of the stage.
	private void UpdateCurrentState()
	{
		// Keep track of the current state.
		MillStageState state = MillStageState.Idle;
		// Cannot wait or tap if nothing has been put into the mill.
		if (_startTime == 0 || _dooberTime != 0)
		{
			// A nonzero _dooberTime also forces Idle, so the doober window after a harvest runs
			// out before the next cycle; UpdateDooberingState zeroes it when the window closes.
			state = MillStageState.Idle;
			UpdateDooberingState();
		}
		// Able to collect if it's ready.
		else if (canCollect())
		{
			// Each recipe's wait is measured from the same _startTime. The index climbs while the
			// elapsed time exceeds the current recipe's wait, and steps back when the next
			// recipe's wait has not been reached. For example, with waits 60/120/180 and 130
			// seconds elapsed, it tries index 2 (130 < 180) and settles on index 1.
			if (IsAutoStartMill())
			{
				// _millCompleted is cleared for the search because GetWaitTime would otherwise
				// report 0; it is restored after the loop.
				bool completionState = _millCompleted;
				_millCompleted = false;
				int saveWaitTimeBoost = _waitTimeBoost;
				_waitTimeBoost = -1;
				int originalRecipe = _activeRecipe;
				var timeRemaining = SVTime.CurrentUnix() - _startTime;
				while (timeRemaining > GetWaitTime() && _activeRecipe < (ProtoData.recipeList.Length - 1))
				{
					_activeRecipe += 1;
					_waitTimeBoost = -1;
					calculateWaitTimeBoost();
					if (timeRemaining < GetWaitTime())
					{
						_activeRecipe -= 1;
						_waitTimeBoost = -1;
						calculateWaitTimeBoost();
						break;
					}
				}
				// Only when the index moved is the boost recalculated and the loot rerolled for
				// the new recipe; otherwise the boost value saved before the search is put back.
				if (_activeRecipe != originalRecipe)
				{
					_waitTimeBoost = -1;
					calculateWaitTimeBoost();
					// reload since the state has changed.
					lootToCollect = null;
					boostGroupsToLootToCollect = null;
					UpdateLootToHarvest();
					NotifyPropertyChanged(ACTIVE_RECIPE_INDEX_PROPERTY_NAME);
				}
				else
				{
					_waitTimeBoost = saveWaitTimeBoost;
				}
				_millCompleted = completionState;
			}
			state = MillStageState.Done;
		}
		// Can only be waiting then.
		else
		{
			state = MillStageState.Active;
			UpdateWorkingStage();
		}
		// Only changed the string if we go into a different state.
		if (state != _currentState)
		{
			_currentState = state;
			NotifyPropertyChanged(CURRENT_STATE_PROPERTY_NAME);
			NotifyPropertyChanged(ACTIVE_RECIPE_INDEX_PROPERTY_NAME);

			if (_currentState == MillStageState.Done)
			{
				// Loot is rolled only on the change into Done, not on every update, and
				// UpdateLootToHarvest keeps a roll that is already held.
				UpdateLootToHarvest();
			}
		}
	}

	public int ActiveRecipeIndex { get { return _activeRecipe; } }

	bool _isDoobering = false;
	public bool IsDoobering
	{
		// Counts only while nothing is started, so starting a new cycle ends the doobering state
		// at once.
		get { return Interact && _isDoobering; }
	}

	/// <summary>
	/// Particle start size captured on first use; 0 means not yet captured. Keeping it means boosts
	/// double the original size instead of compounding.
	/// </summary>
	private float _originalReadyEffectSize = 0f;

	/// <summary>
	/// For auto-start mills past recipe 0, it checks that the elapsed time still clears the
	/// previous recipe's wait and moves _startTime back if it does not. It then doubles the ready
	/// particle size when active boosts would add the recipe's own loot item, and restores the
	/// original size when they would not.
	/// </summary>
	public void UpdateBoostState() {
		// Do initial changes here.
		bool requiresBoostCheck = false;
		if (IsAutoStartMill() && _activeRecipe > 0)
		{
			// First back up the state a little bit, before doing any boosts.
			_activeRecipe -= 1;
			var saveWaitTimeBoost = _waitTimeBoost;
			_waitTimeBoost = -1;
			calculateWaitTimeBoost();
			var timeRemaining = SVTime.CurrentUnix() - _startTime;
			// For example, if the previous recipe's wait grows to 80 while only 60 seconds have
			// passed, the start becomes now minus 81, so the mill stays on its current recipe.
			if (timeRemaining < GetWaitTime())
			{
				var oldStartTime = _startTime;
				_startTime = SVTime.CurrentUnix() - (GetWaitTime() + 1);
				SVDebugLog.SplunkLog(String.Format("MillStage.UpdateBoostState " +
					" changing start time, time boost must have expired? oldStartTime={0} GetWaitTime={1} _startTime={2}", 
					oldStartTime, GetWaitTime(), _startTime), string.Empty, string.Empty, false);
			}
			// The index and the boost value are restored; only the corrected _startTime is kept.
			_activeRecipe += 1;
			_waitTimeBoost = saveWaitTimeBoost;
		}
		
		// Don't try to apply boosts to things interacting with nothing.
		ProtoMillRecipe recipe = getActiveRecipe();
		if (recipe == null)
		{
			return;
		}

		if((ProtoData != null) && (!string.IsNullOrEmpty(recipe.lootItem)))
		{
			LootTableManager ltMgr = LootTableManager.Instance;
			if (ltMgr == null)
			{
				// Loot table manager not available, so we can't test for boosts.
				return;
			}

			var potentialBoosts = new Dictionary<Boost, Dictionary<string, int>>();
			// Peeking fills potentialBoosts with what each active boost would add; once combined,
			// a nonzero count for the recipe's loot item marks the stage as boosted.
			ltMgr.PeekDoobers(recipe.lootTableId, potentialBoosts);
			var boostedDoobers = LootTableManager.GetCombinedBoostLoot(potentialBoosts);
			int boostedItemCount = 0;
			boostedDoobers.TryGetValue(recipe.lootItem, out boostedItemCount);
			if (boostedItemCount != 0)
			{
				requiresBoostCheck = true;
			}
		}

		// Now visually let the player know of the boost
		GameObject readyEffect = UIHelper.FindInChildren(gameObject, "ready_effect");
		// Without a ready_effect child, or without a particle system under it, there is nothing to
		// resize.
		if (readyEffect == null)
		{
			// No child object called "ready_effect", so don't try to show a ready effect.
			return;
		}
		ParticleSystem ps = readyEffect.GetComponentInChildren<ParticleSystem>();
		
		if(ps != null)
		{
			if (_originalReadyEffectSize == 0)
			{
				_originalReadyEffectSize = ps.startSize;
			}
	
			if(requiresBoostCheck)
			{
				ps.startSize = _originalReadyEffectSize * 2.0f;
			}
			else
			{
				ps.startSize = _originalReadyEffectSize;
			}
		}
	}
	
	/// <summary>
	/// Keeps IsDoobering in sync with the clock and the settings expression, and ends the window by
	/// zeroing _dooberTime, which lets UpdateCurrentState leave Idle.
	/// </summary>
	private void UpdateDooberingState()
	{
		bool isDoobering = false;
		
		if (CheckDooberExpression())
		{
			// For example, with _dooberTime 1000 and DooberWait 5, this is true for now 1000
			// through 1004, and _dooberTime returns to 0 from 1005.
			isDoobering = _dooberTime > 0 && SVTime.CurrentUnix() < (_dooberTime + DooberWait);
		}
		
		if (isDoobering != _isDoobering)
		{
			_isDoobering = isDoobering;
			NotifyPropertyChanged(IS_DOOBERING_PROPERTY_NAME);
		}
		
		if (!isDoobering)
		{
			// Zeroing also happens when the expression forbids doobering, so a disallowed window
			// ends on the first update.
			_dooberTime = 0;
		}
	}
	
	private bool CheckDooberExpression()
	{
		// Doobering defaults to allowed: when no setting name is given, when the setting is
		// missing, and through EvaluateOrDefault(true).
		if (string.IsNullOrEmpty(DooberGameSettingsExpressionName))
		{
			return true;
		}
		
		ProtoExpression expression = (ProtoExpression)SVProtoDatabase.GetSetting(DooberGameSettingsExpressionName);
		if (expression == null)
		{
			return true;
		}
		
		return expression.EvaluateOrDefault(true);
	}

	#endregion
	
	#region Working States

	private int _currentWorkingStage = 0;
	public int CurrentWorkingStage { get { return _currentWorkingStage; } }
	
	private void UpdateWorkingStage()
	{
		if (NumWorkingStages > 1)
		{	
			// This is the fraction of the wait that has elapsed, turned into a phase index. For
			// example, a wait of 100 with 40 seconds left and 4 stages gives 1 - 0.4 = 0.6, times
			// 4 = 2.4, so stage 2. The clamp keeps an overdue wait in the last stage.
			float percWaitComplete = 1.0f - (SVTime.SecondsUntil(_startTime + GetWaitTime()) / GetWaitTime());
			int currentWorkingStage = (int)(percWaitComplete * NumWorkingStages);
			currentWorkingStage = Mathf.Clamp(currentWorkingStage, 0, NumWorkingStages - 1);
			// Bindings are notified only when the phase actually changes.
			if(currentWorkingStage != CurrentWorkingStage)
			{
				_currentWorkingStage = currentWorkingStage;
				NotifyPropertyChanged(CURRENT_WORKING_STAGE_PROPERTY_NAME);
			}
		}
	}
	#endregion

	// Unity function called once on creation.
	public void Awake()
	{
		// The component registers for blob saving and restoring first; if SVDataScript is missing,
		// the early return leaves it without event hooks or per-frame updates.
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		// With checkDooberTime set, a stage that has no doober time yet starts inside the doober
		// window.
		if (_dooberTime == 0 && checkDooberTime)
		{
			 _dooberTime = SVTime.CurrentUnix();
		}
		_dataScript = GetComponent<SVDataScript>();
		if (_dataScript == null)
		{
			return;
		}
		_collider = GetComponent<Collider>();
		// OnDestroy removes each of these subscriptions; the static events would otherwise keep
		// calling into a destroyed object.
		SVGameManager.VisitModeChanged += OnVisitModeChanged;
		SVGameManager.VisitModeChanging += OnVisitModeChanging;
		BoostManager.BoostTendAll += OnBoostTendAll;
		BoostManager.OnBoostActivated += OnBoostActivated;
		BoostManager.OnBoostExpired += OnBoostExpired;
		
		RegisterForUpdate();
	}
	
	private void OnVisitModeChanging(bool visit)
	{
		// Entering a visit hides the owner's friend help card, if one is showing.
		if (visit && _helpCard != null && _helpCard.gameObject.activeSelf)
		{
			_helpCard.gameObject.SetActive(false);
		}
	}

	private void OnVisitModeChanged(bool visitMode)
	{
		// Bindings on the Visit property re-read the global visit mode.
		NotifyPropertyChanged(VISIT_STATE_PROPERTY_NAME);
	}

	private void Start()
	{
		// This first pass applies the start-time and ready-effect corrections using the restored
		// recipe; it runs again at the end, once the state is computed.
		UpdateBoostState();
		// A new stage gets its id here and asks for a save so the id persists.
		if (string.IsNullOrEmpty(uniqueId))
		{
			CraftingManager craftingMgr = CraftingManager.Instance;
			if (craftingMgr != null)
			{
				uniqueId = craftingMgr.GetUniqueId("multistage");
				SVGameManager.RequestSaveUserBlob();
			}
		}
		ProtoMillRecipe firstRecipe = null;
		if(ProtoData != null)
		{
			// This assumes recipeList has at least one entry; the first recipe's loot icon becomes
			// the pick picture.
			firstRecipe = ProtoData.recipeList[0];
		}
		
		string pickName = "icn-time-000";
		
		if(firstRecipe != null && !string.IsNullOrEmpty(firstRecipe.lootItem))
		{
			ItemManager iMan = ItemManager.Instance;
			if(iMan != null)
			{
				ProtoInventoryItem item = iMan.GetItem(firstRecipe.lootItem);
				if(item != null)
				{
					pickName = item.Icon;
				}
			}
		}

		if (!_loadedBlob)
		{		
			// Only when nothing was restored: startHarvestable data starts at Unix second 1, so
			// its first wait is already over, and other data starts idle.
			_startTime = ProtoData.startHarvestable ? 1 : 0;
		}

		if(Visit)
		{
			pickName = "visitDoinker-001";
		}

		// FastFinish drives the pick, the countdown and the rush prompt; the callbacks set below
		// read this stage's state whenever they are needed.
		fastFinishComponent = gameObject.GetComponent<FastFinish>();
		if (fastFinishComponent == null)
		{
			fastFinishComponent = gameObject.AddComponent<FastFinish>();
			fastFinishComponent.YOffset = 32f;
		}
		fastFinishComponent.HideGuitarPick = hideGuitarPick;
		fastFinishComponent.SetupPick (transform, pickName, OnTap);
		// The pick asks whether the stage is idle through this out-parameter callback, which reads
		// Interact.
		fastFinishComponent.IsIdle = (out bool isIdle) => isIdle = Interact;
		fastFinishComponent.SetupReadyPick (pickName);
		fastFinishComponent.SetUniqueID (uniqueId, _dataScript.ProtoInstanceName);
		fastFinishComponent.OnOpenMarket = OnOpenMarket;
		fastFinishComponent.OnFastFinish = OnPayToRush;
		// For auto-start mills, the duration and end time reported are those of the last recipe,
		// so the countdown covers the whole chain; for example, waits 60/120/180 started at 1000
		// report 180 and an end of 1180. The index and boost are restored afterwards.
		fastFinishComponent.GetTime = (out int duration, out long endTime) =>
		{
			var originalActiveRecipe = _activeRecipe;
			var originalWaitTimeBoost = _waitTimeBoost;
			var autoStartMill = IsAutoStartMill();
			// use the last mill recipe if autostart mill
			if (autoStartMill && _activeRecipe < ProtoData.recipeList.Length - 1)
			{
				_activeRecipe = ProtoData.recipeList.Length - 1;
				_waitTimeBoostCalculated = false;
				_waitTimeBoost = -1;
			}
			duration = GetWaitTime();
			endTime = _startTime + GetWaitTime();
			if (autoStartMill)
			{
				_activeRecipe = originalActiveRecipe;
				_waitTimeBoostCalculated = false;
				_waitTimeBoost = originalWaitTimeBoost;
			}
		};
		
		// Technically, this would get used to flyoff the title and the description.
		_flyOffTextPrefab = SVAssetManager.Load<GameObject>("UIPrefabs/FlyOffText");
		
		ProtoMill data = ProtoData;
		if (data == null)
		{
			return;
		}
		
		if(visitDisabled && Visit)
		{
			hideGuitarPick = true;
		}
		
		// The state is computed once here, and CurrentState is announced even if it did not
		// change, so bindings get a starting value.
		UpdateCurrentState();
		NotifyPropertyChanged(CURRENT_STATE_PROPERTY_NAME);
		UpdateDooberingState();
		
		// An idle stage removes any pending ready notification (unless idle reminders are
		// configured); a waiting one schedules it and caches the fast-finish cost.
		if (Interact)
		{
			ResetLocalNotification(false);
		}
			
		if (Wait)
		{
			// Initialize the fast finish.
			ResetLocalNotification(true);
			fastFinishComponent.CustomUpdate();
			_fastFinishCompletionCost = fastFinishComponent.GetFastFinishCost();
		}

		Initialize(null);
		UpdateBoostState();

		// A RUX request that arrived before fastFinishComponent existed is replayed now.
		if (_queueRUXReady)
		{
			ReadyForRUX();
		}
	}
	
	private FastFinish fastFinishComponent;
	int _fastFinishCompletionCost = 0;
	private SVDataScript _dataScript = null;
	private GameObject _flyOffTextPrefab;
	private Collider _collider;

	protected override void OnDestroy()
	{
		// Mirrors the subscriptions made in Awake, and also releases the friend help card so the
		// shared card count stays balanced.
		SVGameManager.VisitModeChanged -= OnVisitModeChanged;
		SVGameManager.VisitModeChanging -= OnVisitModeChanging;
		BoostManager.BoostTendAll -= OnBoostTendAll;
		BoostManager.OnBoostActivated -= OnBoostActivated;
		BoostManager.OnBoostExpired -= OnBoostExpired;
		
		UnregisterForUpdate();
		ClearHelpCard();
	}
	
	public string GetId()
	{
		return uniqueId;
	}
	
	[Unbindable]
	public BlobSaveDictionary GetBlobDataToSave()
	{
		// The keys here must match those read by RestoreFromBlobData; owed loot is saved as
		// key:count strings, and boost loot as nested dictionaries per boost group.
		var saveData = new BlobSaveDictionary();
		saveData.Add("uniqueId", uniqueId);
		saveData.Add("startTime", _startTime);
		saveData.Add("dt", _dooberTime);
		saveData.Add("neighbor", _neighborId);
		saveData.Add("htee", _holdToEditEnabled);
		saveData.Add("completed", _millCompleted);
		saveData.Add("fastFinished", _fastFinished);
		saveData.Add("instaFinished", _isInstaFinished);
		saveData.Add("activeRecipe", _activeRecipe);
		saveData.Add("waitTime", _waitTimeBoost);
		// store itemName and count as a list of string : xxx:int
		if(lootToCollect != null)
		{
			BlobSaveList lootToCollectList = new BlobSaveList();
			foreach (KeyValuePair<string, int> pair in lootToCollect)
			{
				// For example, a pair with key k and value 3 is stored as the string k:3.
				lootToCollectList.Add(pair.Key + ':' + pair.Value);
			}

			saveData.Add("lootToCollect", lootToCollectList);			
		}
		// An empty boost map is not saved, and a missing key restores as null.
		if (boostGroupsToLootToCollect != null && boostGroupsToLootToCollect.Count > 0)
		{
			var saveDictionary = new BlobSaveDictionary();
			foreach(var boostPair in boostGroupsToLootToCollect)
			{
				var boostValueSaver = new BlobSaveDictionary();
				foreach(var lootPair in boostPair.Value)
				{
					boostValueSaver.Add(lootPair.Key, lootPair.Value);
				}
				saveDictionary.Add(boostPair.Key, boostValueSaver);
			}
			saveData.Add("boostGroupsToLootToCollect", saveDictionary);
		}

		saveData.Add("partialHarvests", PartialHarvests);
		return saveData;
	}
	
	[Unbindable]
	public void RestoreFromBlobData(Dictionary<string,object> membersAndValues)
	{
		// When a key is missing, ids, times and the recipe index keep their current values, while
		// the flags fall back to fixed defaults, so older saves load as not completed.
		uniqueId =  membersAndValues.GetOrDefault<string>("uniqueId", uniqueId);
		_startTime = membersAndValues.GetOrDefault<long>("startTime", _startTime);
		_dooberTime = membersAndValues.GetOrDefault<long>("dt", _dooberTime);
		_neighborId = membersAndValues.GetOrDefault<string>("neighbor", _neighborId);
		_holdToEditEnabled = membersAndValues.GetOrDefault<bool>("htee", true);
		_millCompleted = membersAndValues.GetOrDefault<bool>("completed", false);
		_fastFinished = membersAndValues.GetOrDefault<bool>("fastFinished", false);
		_isInstaFinished = membersAndValues.GetOrDefault<bool>("instaFinished", false);
		_activeRecipe = membersAndValues.GetOrDefault<int>("activeRecipe", _activeRecipe);
		// A value of -1 marks the boost as unknown, and calculateWaitTimeBoost accepts any
		// computed value while the stored one is negative.
		_waitTimeBoost = membersAndValues.GetOrDefault<int>("waitTime", -1);
		object lootToCollectList = null;
		if(membersAndValues.TryGetValue("lootToCollect", out lootToCollectList))
		{
			List<object> lists = lootToCollectList as List<object>;
			if(lists.Count > 0)
			{
				lootToCollect = new KeyValuePair<string, int>[lists.Count];
				Array.Clear(lootToCollect, 0, lootToCollect.Length);
				for(int i = 0; i < lists.Count; ++i)
				{
					// Splits each saved string on ':' back into item key and count, reversing the
					// save format.
					string[] lootAndCount = (lists[i] as string).Split(new char[] { ':' });
					lootToCollect[i] = new KeyValuePair<string, int>(lootAndCount[0] , int.Parse(lootAndCount[1]));
				}
			}
			else
			{
				lootToCollect = null;
			}
		}
		else
		{
			lootToCollect = null;
		}
		object boostGroupsLootToCollectList = null;
		if (membersAndValues.TryGetValue("boostGroupsToLootToCollect", out boostGroupsLootToCollectList))
		{
			boostGroupsToLootToCollect = new Dictionary<string, Dictionary<string, int>>();
			// Each value is read as a boxed long and narrowed to int; AddWith merges it into the
			// group's dictionary.
			var boostPairings = boostGroupsLootToCollectList as Dictionary<string, object>;
			if (boostPairings != null)
			{
				foreach (var boostPair in boostPairings)
				{
					Dictionary<string, int> boostToLootKVP;
					if (!boostGroupsToLootToCollect.TryGetValue(boostPair.Key, out boostToLootKVP))
					{
						boostToLootKVP = new Dictionary<string, int>();
						boostGroupsToLootToCollect[boostPair.Key] = boostToLootKVP;
					}
					var loots = boostPair.Value as Dictionary<string, object>;
					foreach (var loot in loots)
					{
						long value = (long) loot.Value;
						boostToLootKVP.AddWith(loot.Key, (int) value);
					}
				}
			}
		}
		else
		{
			boostGroupsToLootToCollect = null;
		}
		PartialHarvests = membersAndValues.GetOrDefault<int>("partialHarvests", 0);

		// A stage whose hold-to-edit was turned off by an art schedule loses the component again
		// on every load.
		if (!_holdToEditEnabled)
		{
			DestroyHoldToEdit();
		}
		
		// Lets Start know that it must not overwrite _startTime with the proto default.
		_loadedBlob = true;
	}	

	private void DestroyHoldToEdit()
	{
		HoldToEdit holdEdit = GetComponent<HoldToEdit>();

		if(holdEdit != null)
		{
			GameObject.Destroy(holdEdit);
		}
	}
	
	public ProtoMill ProtoData
	{
		get
		{
			// Cached from the data script on first use; this requires Awake to have found
			// SVDataScript.
			if (_protoData == null)
			{
				_protoData = _dataScript.Data as ProtoMill;
			}
			return _protoData;
		}	
	}
	
		// IToolInteractDelegate
	public string ProtoId { get { return ProtoData.id; } }
	/// Required: StatisticsManager name
	public string StatsClass { get { return "mill"; } }
	/// Required: Level at which user can use the tool
	public int UnlockLevel 
	{ 
		get 
		{ 
			if(ProtoData == null)
				return 0;
			return ProtoData.levelUnlock;
		} 
	}
	/// Optional: ToolInteract sound
	public string InteractSound 
	{ 
		get
		{
			if(ProtoData == null)
				return string.Empty;
			return ProtoData.onTapToolInteractSound;
		} 
	}
	/// Optional: Start of waitState sound
	public string StartSound
	{ 
		get
		{
			if(ProtoData == null)
				return string.Empty;
			return ProtoData.onTapToolCompleteSound;
		}
	}
	/// Required: Items require to pass interaction
	public Dictionary<string, int> RequiredInteractItems 
	{ 
		get
		{
			Dictionary<string, int> recipe = new Dictionary<string, int>();
			ProtoMillRecipe ActiveRecipe = getActiveRecipe();
			// Only the active recipe's first cost is reported as the interaction requirement.
			recipe[ActiveRecipe.costs[0].Key] = ActiveRecipe.costs[0].Value;
			return recipe;
		}
	}

	// Boost Callbacks
	private void OnBoostTendAll(string boostId, string itemId)
	{
		// An idle stage whose first recipe consumes the boosted item is started on recipe 0, and
		// nothing is deducted.
		ProtoMillRecipe recipe = ProtoData.recipeList[0];
		
		// Interact mode.
		if (itemId == recipe.costs[0].Key && Interact)
		{
			StartMill(0);
		}
	}
	private void OnBoostExpired(Boost boost)
	{
		// calculateWaitTimeBoost keeps the lower of the stored and new boosted waits, so the wait
		// can only grow when the stored value is negative; UpdateBoostState then checks the start
		// time and the ready effect.
		calculateWaitTimeBoost();
		UpdateBoostState();
	}
	private void OnBoostActivated(Boost boost)
	{
		calculateWaitTimeBoost();
		UpdateBoostState();
	}

	private int _waitTimeBoost = 0;
	private bool _waitTimeBoostCalculated = false;
	private void calculateWaitTimeBoost()
	{
		// Requires _activeRecipe to be a valid index into recipeList.
		ProtoMillRecipe recipe = ProtoData.recipeList[_activeRecipe];
		
		// The grow-time boost gets the loot item, whether the mill auto-starts, the recipe's
		// 1-based position and the recipe count.
		object[] modifierParameter = new object[] { recipe.lootItem, IsAutoStartMill(), (_activeRecipe + 1), ProtoData.recipeList.Length };
		
		int waitTime = BoostManager.ApplyBoost(recipe.waitTime, BoostModifierType.GrowTime, modifierParameter);
		// For example, a stored 300 and a new 240 gives 240; a stored 240 and a new 300 stays 240;
		// a stored -1 takes the new value.
		if (_waitTimeBoost < 0 || waitTime < _waitTimeBoost)
		{
			_waitTimeBoost = waitTime;
		}

		_waitTimeBoostCalculated = true;
	}

	public bool IsLevelUnlock()
	{
		// This is false while no level manager exists.
		return ((SVLevelManager.Instance != null) && (SVLevelManager.Instance.Level >= UnlockLevel));
	}
	
	// StateMachine Harvestable
	[Unbindable]
	public bool OnInteract(string toolAndCount)
	{
		if(ProtoData == null)
		{
			return false;
		}
		
		// toolAndCount takes the form toolId:count; input without a ':' separator is rejected, and
		// a non-numeric count makes int.Parse throw.
		string []interactData = toolAndCount.Split(new char[] { ':' });
		if(interactData.Count() <= 1)
		{
			return false;
		}
		
		string toolId = interactData[0];
		int toolCount = int.Parse(interactData[1]);
		// Every recipe whose first cost matches the tool and count exactly is tried, and only
		// while nothing is started. The first affordable match deducts the cost, starts the mill
		// and returns true. An unaffordable match records its index and flags the shortage, and
		// the loop continues.
		for(int index = 0; index < ProtoData.recipeList.Count(); ++index)
		{
			ProtoMillRecipe recipe = ProtoData.recipeList[index];	
			if (Interact && (recipe.costs[0].Key.CompareTo(toolId) == 0) && (recipe.costs[0].Value == toolCount))
			{
				SVInventory principal = InventoryHelper.Currency;
				
				Dictionary<string, int> requirements = new Dictionary<string, int>();
				requirements[recipe.costs[0].Key] = recipe.costs[0].Value;
				_hasEnoughResources = InventoryHelper.CheckItems(requirements, principal);		
				if(_hasEnoughResources)
				{
					InventoryHelper.DeductRequirements(requirements, principal, "MillInteract", 0, ProtoData != null ? ProtoData.id : string.Empty);
					StartMill(index);
					return true;
				}
				else
				{
					// Tempted to break but code should allow more than 1 item to init mill.
					// Duplicate recipes?
					_activeRecipe = index;
					NotifyPropertyChanged(HAS_ENOUGH_RESOURCES_PROPERTY);
					// The shortage flag is reset to true after two seconds by the coroutine below.
					StartCoroutine(DisableCheckRequirement());
				}
			}
		}
		return false;
	}
	
	private IEnumerator DisableCheckRequirement()
	{
		// Waits two seconds, then sets the resource flag back to true and notifies bindings.
		yield return new WaitForSeconds(2.0f);
		_hasEnoughResources = true;
		NotifyPropertyChanged(HAS_ENOUGH_RESOURCES_PROPERTY);
	}

	public void StartMill(int recipeIndex = 0)
	{
		ProtoMill data = ProtoData;
		if (data == null)
		{
			return;
		}
		
		_activeRecipe = recipeIndex;
		// Clearing the doober window stops UpdateCurrentState from treating the stage as Idle once
		// _startTime is set.
		_dooberTime = 0;

		// Announces the start with the proto data and the chosen recipe index.
		ObjectToolCompleteTapped(data, _activeRecipe);
		InventoryHelper.AddProgress(1);
		_startTime = SVTime.CurrentUnix();
		if (checkDooberTime && _startTime < _dooberTime)
		{
			_startTime = _dooberTime;
		}
		SVGameManager.RequestSaveUserBlob();

		RaiseObjectWaitStarted(this, _dataScript.ProtoInstanceName);

		// Resetting the boost forces GetWaitTime to compute the new recipe's wait before
		// FastFinish reads it.
		_waitTimeBoostCalculated = false;
		_waitTimeBoost = -1;
		fastFinishComponent.CustomUpdate();
		_fastFinishCompletionCost = fastFinishComponent.GetFastFinishCost();
		
		var recipe = getActiveRecipe();
		// An InstantFinish boost that returns 1 makes the cycle collectable at once; auto-start
		// mills then jump to their last recipe so the whole chain is harvested.
		_isInstaFinished = BoostManager.ApplyBoost(-1, BoostModifierType.InstantFinish, 
			new string[]{ recipe.lootItem }) == 1;
		if (_isInstaFinished)
		{
			if (IsAutoStartMill())
			{
				_activeRecipe = ProtoData.recipeList.Length - 1;
				NotifyPropertyChanged(ACTIVE_RECIPE_INDEX_PROPERTY_NAME);
			}
			SpeedSeedActivate();
		}

		// Schedules the ready notification for the new start time plus the wait.
		ResetLocalNotification(true);
	}
	
	public void OnBuythroughInteract()
	{
		// Starts the recipe whose index an unaffordable OnInteract recorded, then ends the tool
		// interaction mode.
		StartMill(_activeRecipe);
		ToolInteractController.Instance.EndInteractionMode();
	}

	/// <summary>A tap on the mill: an idle one opens its recipes to drag from, a working one its fast-finish
	/// prompt (on a visit the speed seed's), a done one is harvested.</summary>
	public void OnTap()
	{
		if (Wait)
		{
			// Setup receives the params built now, and building them also raises
			// ObjectWaitViewFastFinish.
			fastFinishComponent.Setup(GetFastFinishParams);
			// GetFastFinishPrefabPath can return null, and then the default fast-finish window is
			// used.
			fastFinishComponent.ShowFastFinishPrompt(GetFastFinishPrefabPath ?? "UIPrefabFolder/PickWindowFastFinish");
		}
		else if (Visit)
		{
			// In a visit, only a working stage reacts to taps, through the prompt above; idle and
			// done stages ignore the tap.
			return;
		}
		else if (Interact && !IsDoobering)
		{
			MillRecipeDragController.Instance.EnterInteractionMode(gameObject);
		}
		else if (Tap)
		{
			Harvest();
		}
	}


	private bool _queueRUXReady = false;

	[Unbindable]
	public void CompleteMill()
	{
		// Setting every completion flag makes canCollect hold; CustomUpdate then reaches Done but
		// skips FinishStage, because _millCompleted is already set.
		_millCompleted = true;
		_fastFinished = true;
		_isInstaFinished = true;
		SVGameManager.RequestSaveUserBlob();
	}	
	
	private bool IsAutoStartMill()
	{
		return IsAutoStartMill(ProtoData);
	}

	public static bool IsAutoStartMill(ProtoMill data)
	{
		if (data != null)
		{
			// A mill auto-starts when its first recipe's first cost is zero or negative;
			// recipeList and that recipe's costs must each have at least one entry.
			ProtoMillRecipe recipe = data.recipeList[0];
			if (recipe.costs[0].Value <= 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Can be set in the .xml instead by doing the check they do in the fastfinish, but since it's only needed in 2 places, will make it all called here.
	/// </summary>
	public void AutoStartMill()
	{
		if (IsAutoStartMill())
		{
			StartMill();
		}
	}
	
	[Unbindable]
	public void RegisterForUpdate()
	{
		GameUpdateBehaviour.RegisterForUpdate(CustomUpdate);
	}
	
	[Unbindable]
	public void UnregisterForUpdate()
	{
		GameUpdateBehaviour.UnRegisterForUpdate(CustomUpdate);
	}
	
	[Unbindable]
	public void CustomUpdate()
	{
		// Nothing happens while the component is disabled or inactive; the state comes from clock
		// time, so the next update catches up.
		if(!enabled || !gameObject.activeInHierarchy)
		{
			return;
		}

		// The state is refreshed first so that every check below reads current values.
		UpdateCurrentState();

		// Auto start the mill if the setup for it is ok.
		if (Interact && !IsDoobering)
		{
			// An auto-start mill restarts as soon as it is idle and its doober window has closed.
			AutoStartMill();
		}

		if (Wait)
		{
			// Outside visits, or where visits are disabled, the pick follows the inspector flags;
			// visitors always see it so they can use the speed seed.
			if (!Visit || visitDisabled)
			{
				fastFinishComponent.HideGuitarPick = hideGuitarPick || hideGuitarPickProgress;
			}
			else
			{
				fastFinishComponent.HideGuitarPick = false;
			}

			fastFinishComponent.CustomUpdate();
			_fastFinishCompletionCost = fastFinishComponent.GetFastFinishCost();

			UpdateWorkingStage();
		}
		else if (Tap && Visit && !visitDisabled)
		{
			fastFinishComponent.HideGuitarPick = false;
		}
		else if (fastFinishComponent != null)
		{
			if (!Visit || visitDisabled)
			{
				fastFinishComponent.HideGuitarPick = hideGuitarPick || (hideGuitarPickProgress && !Tap);
			}
			else
			{
				fastFinishComponent.HideGuitarPick = false;
			}
		}

		// FinishStage runs once per cycle: _millCompleted stays set until Harvest clears it, and
		// _startTime > 0 leaves out a stage that was never started.
		if (Tap && _startTime > 0 && !_millCompleted)
		{
			FinishStage();
		}
		
		// The friend help card is refreshed at the minor update interval, and only after entities
		// and mobile storage are loaded.
		if (Time.time > _nextFriendUpdateTime && SVEntityChunkManager.AllEntitiesLoaded && MobileStorageManager.Instance.IsInitialized)
		{
			ShowFriendHelp();
			_nextFriendUpdateTime = Time.time + PeriodicUpdateManager.MinorUpdateIntervalSeconds;
		}
	}

	public FastFinishParams GetFastFinishParams 
	{
		get
		{
			FastFinishParams parms = new FastFinishParams();
			
			parms.FinishCostOverride = ProtoData.finishCostOverride;

			// Reading this property has a side effect: outside visits it raises
			// ObjectWaitViewFastFinish with the remaining seconds, clamped so that it is never
			// below zero.
			if(!Visit)
			{
				long mSecsToSendCheck =  _startTime + GetWaitTime();
				long endTime = mSecsToSendCheck;
				int secondsTillReady = (int)SVTime.SecondsUntil(endTime);
				secondsTillReady = Mathf.Max(0, secondsTillReady);
					
				RaiseObjectWaitViewFastFinish(_dataScript.ProtoInstanceName, secondsTillReady);
			}	

			ProtoMillRecipe recipe = getActiveRecipe();
			if(recipe == null)
			{
				return parms;
			}
			
			var itemMgr = ItemManager.Instance;
			ProtoInventoryItem item = null;
			string itemName = null;
			if (itemMgr != null)
			{
				item = itemMgr.GetItem(recipe.lootItem);
				if (item != null)
				{
					itemName = ProtoExtensions.GetItemName(item);
				}
			}

			Dictionary<string, object> replace = new Dictionary<string, object>();

			if((ProtoData != null) && (!string.IsNullOrEmpty(recipe.lootItem))
					&& (item != null))
			{
				var potentialBoosts = new Dictionary<Boost, Dictionary<string, int>>();
				// Auto-start mills show the count of their final recipe, matching the full-chain
				// countdown; subcount is the current recipe's peeked count.
				var currentRecipe = IsAutoStartMill() ? ProtoData.recipeList.Last() : recipe;
				var currentLootForActiveRecipe = LootTableManager.Instance.GetPotentialRewards(
					new LootArgs(currentRecipe.lootTableId), potentialBoosts);
				int itemCount = 0;
				currentLootForActiveRecipe.TryGetValue(currentRecipe.lootItem, out itemCount);
				replace["count"] = WellezoConvert.ToStringInvariant(itemCount);
				// A zero count passes int.MinValue to the name token instead of 0.
				replace["itemName"] = item.GetItemNameToken(itemCount > 0 ? itemCount : int.MinValue);
				replace["silentItem"] = item.GetItemNameToken(itemCount > 0 ? itemCount : int.MinValue);

				// If a tooltip string exists for this item, it replaces the generic item name.
				if (ZLoc.Exists("Dialogs", "AnimalFeed_Tooltip_" + item.id))
				{
					replace["itemName"] = ZLoc.T2("Dialogs", "AnimalFeed_Tooltip_" + item.id, new object[0]);
				}
				
				if (IsAutoStartMill())
				{
					currentLootForActiveRecipe = LootTableManager.Instance.PeekDoobers(recipe.lootTableId, potentialBoosts);
					currentLootForActiveRecipe.TryGetValue(currentRecipe.lootItem, out itemCount);
					replace["subcount"] = WellezoConvert.ToStringInvariant(itemCount);
				}
				
				// Both lookups above fill potentialBoosts, so a boost found by either one can set
				// IsTitleBoosted.
				var combinedBoost = LootTableManager.GetCombinedBoostLoot(potentialBoosts);
				int boostedItemCount = 0;
				combinedBoost.TryGetValue(recipe.lootItem, out boostedItemCount);
				if (boostedItemCount != 0)
				{
					parms.IsTitleBoosted = true;
				}
			}
			
			parms.BodyTextLocKey = "FastFinish_ReadyCount";
			parms.BodyTextReplacements = replace;
			
			parms.ItemDescription = itemName;
			
			// Visitors and speed-seed stages both use the speed-seed text, but only the owner's
			// prompt gets the helping friend's picture.
			if(Visit)
			{
				parms.BodyTextLocKey = "FastFinish_SpeedSeed";
			}
			else if(useSpeedSeed)
			{
				parms.BodyTextLocKey = "FastFinish_SpeedSeed";
				parms.PicURL = _friendPicURL;
			}

			return parms;
		}
	}

	public string GetFastFinishPrefabPath
	{
		get
		{
			// Order of choice: the visit window first; then, with speed seeds, the more-animals
			// upsell, the neighbor-help window when helped and boosted, the no-seed window below
			// the gifting level gate, and otherwise the speed-seed window; without speed seeds,
			// only the upsell, else null.
			string prefabPath = null;
			
			// We need to get our params
			FastFinishParams ffParams = GetFastFinishParams;
			
			if(Visit)
			{
				prefabPath = "UI-Prefabs-F2M/SpeedSeed/PickWindowVisitSpeedSeed";
			}
			else if(useSpeedSeed)
			{
				if(EnableShowMoreAnimals())
				{
					prefabPath = "UIPrefabFolder/PickWindowMoreAnimals";
				}
				else if(!string.IsNullOrEmpty(_neighborId) && ffParams.IsTitleBoosted)
				{
					prefabPath = "UI-Prefabs-F2M/HUD/PickWindowNeighborHelp";
				}
				else if(SVLevelManager.Instance.Level < FacebookGiftingManager.LevelGate) // If we dont have enough for a speed seed
				{
					prefabPath = "UI-Prefabs-F2M/SpeedSeed/PickWindowNoSpeedSeed";
				}
				else
				{
					prefabPath = "UI-Prefabs-F2M/SpeedSeed/PickWindowSpeedSeed";
				}
			}
			else
			{
				if(EnableShowMoreAnimals())
				{
					prefabPath = "UIPrefabFolder/PickWindowMoreAnimalsNoSeed";
				}
			}
			
			return prefabPath;
		}
	}

	public string GetNoFastFinishPrefabPath
	{
		get
		{
			return "UIPrefabFolder/PickWindowNoFastFinish";
		}
	}

	private bool EnableShowMoreAnimals()
	{
		// The upsell applies only to prized-animal mills that have a group and a ruin, and only
		// while the player lacks some of the group's animals or the ruin.
		ProtoMill protomill = SVProtoDatabase.GetDataByTypeAndId<ProtoMill>(_dataScript.ProtoInstanceName);
		if(protomill == null)
		{
			return false;
		}
		
		if(protomill.marketCategory != (int)MarketCategory.PrizedAnimal)
		{
			return false;
		}
		
		if(string.IsNullOrEmpty(protomill.groupName) || string.IsNullOrEmpty(protomill.ruinId))
		{
			return false;
		}
		
		//check if the player has what they need already and if so return
		List<ProtoMill> AnimalsInGroup = GetAnimalsInGroup(protomill);
		// Placed entities of the group are counted against every mill proto that shares the group
		// name; for example, with 3 protos in the group and 2 placed, hasAnimal is false.
		bool hasAnimal = SVEntitiesManager.GetWorldEntitiesByGroupName(protomill.groupName).Count >= AnimalsInGroup.Count ? true : false;
		bool hasRuin = SVEntitiesManager.GetWorldEntitiesByProtoId(protomill.ruinId).Count >= 1 ? true : false;
		// hasRuin becomes false whenever animals are missing, so the method returns true unless
		// the player owns both.
		hasRuin = hasAnimal && hasRuin;
		
		return !hasAnimal || !hasRuin;
	}
	
	void OnPayToRush(int remainingSeconds, int totalSeconds, int finishCost)
	{
		string currency;
		// A zero finish cost means a speed seed paid for the rush, which is reported as one unit;
		// otherwise the hard-cost currency is reported with the cached cost.
		if(finishCost == 0)
		{
			currency = "speedseed";
			SpeedSeedActivate();
		}
		else
		{
			currency = GameProtoDatabase.GetHardCostCurrencyName();
		}

		int cost = finishCost == 0 ? 1 : _fastFinishCompletionCost;
		// For example, a wait of 300 started 200 seconds ago reports 100 remaining seconds.
		RaiseObjectWaitFastFinish(currency, cost, _dataScript.ProtoInstanceName, (int)(GetWaitTime() - (SVTime.CurrentUnix() - _startTime)));
			
		_fastFinished = true;

		// Move ahead to the final cycle since that is what will be harvested after a fast finish. This will be done
		// in finish.
		if (IsAutoStartMill())
		{
			_activeRecipe = ProtoData.recipeList.Length - 1;
		}
		// FinishStage saves and announces completion; canCollect now holds through _fastFinished.
		FinishStage();
	}
	
	private void SpeedSeedActivate()
	{
		// Spawns the optional effect under speedSeedParent, or under this object, at the local
		// origin with unit scale and no rotation.
		if(speedSeedVFX != null)
		{
			GameObject speedseed = GameObject.Instantiate(speedSeedVFX) as GameObject;
			Transform speedseedTransform = speedseed.transform;
			speedseedTransform.parent = (speedSeedParent != null) ? speedSeedParent : gameObject.transform;
			speedseedTransform.localScale = Vector3.one;
			speedseedTransform.localPosition = Vector3.zero;
			speedseedTransform.localRotation = Quaternion.identity;
		}
	}
	private void OnOpenMarket()
	{
		// Opens the market on the middle animal of the group while some are missing (for example,
		// index 2 of 5), otherwise on the ruin, otherwise on the prized-animal category.
		ProtoMill protomill = SVProtoDatabase.GetDataByTypeAndId<ProtoMill>(_dataScript.ProtoInstanceName);
		List<ProtoMill> AnimalsInGroup = GetAnimalsInGroup(protomill);
		if(AnimalsInGroup != null && AnimalsInGroup.Count > 0)
		{
			//We open the market based off the animal and have it center around the next animal in the chain
			if(SVEntitiesManager.GetWorldEntitiesByGroupName(protomill.groupName).Count < AnimalsInGroup.Count)
			{
				Market.OpenDialog(AnimalsInGroup[AnimalsInGroup.Count/2].id);
			}
			else if(!string.IsNullOrEmpty (protomill.ruinId))
			{
				ProtoRuin Ruin = SVProtoDatabase.GetDataByTypeAndId<ProtoRuin>(protomill.ruinId);
				if(Ruin != null)
				{
					Market.OpenDialog(Ruin.id);
				}
				else
				{
					Market.OpenDialog(MarketCategory.PrizedAnimal);
				}
			}
			else
			{
				Market.OpenDialog(MarketCategory.PrizedAnimal);
			}
		}//end if AnimalsInGroup != null && AnimalsInGroup.Count > 0
		// The action is tracked even when the group list is empty and no market opened.
		StatManager.Instance.TrackCount("game_actions", "mills", protomill.id, "more_animals", 1);
	} // end OnOpenMarket
	
	private List<ProtoMill> GetAnimalsInGroup(ProtoMill protomill)
	{
		// Scans every ProtoMill in the database and keeps those whose groupName matches, the given
		// mill included; the list is never null.
		Dictionary<string, ProtoMill>.ValueCollection AnimalIdList = 
			SVProtoDatabase.GetDataByType<ProtoMill>(true).Values;
		List<ProtoMill> AnimalProtoList = new List<ProtoMill>(0);
		foreach (ProtoMill animal in AnimalIdList) 
		{
			if(animal.groupName == protomill.groupName)
			{
				AnimalProtoList.Add(animal);
			}
		}
		return AnimalProtoList;
	}

	private void FinishStage()
	{
		// Removes the pending ready notification, announces completion, and sets _millCompleted so
		// CustomUpdate calls this only once per cycle.
		ResetLocalNotification(false);
		RaiseObjectWaitComplete(ProtoData);
		_millCompleted = true;
		SVGameManager.RequestSaveUserBlob();
	}

	private void ResetLocalNotification(bool addNew)
	{
		// Visits never change the owner's notifications.
		if (ProtoData == null || Visit)
		{
			return;
		}
		LocalNotificationManager locNotMan = LocalNotificationManager.Instance;
		if (locNotMan == null)
		{
			return;
		}
		
		var recipe = ProtoData.recipeList[_activeRecipe];
		// With addNew, the batched notification is scheduled for start plus wait and keyed by
		// uniqueId; otherwise it is removed, except while the stage is idle and an idle reminder
		// key is set.
		if (addNew && !string.IsNullOrEmpty(recipe.lootItem))
		{
			locNotMan.AddBatchedNotification(LocalNotifBatch.NotifBatchId.resource_ready, (int) LocalNotificationIDs.MILLSTAGE_DONE,
				uniqueId, recipe.lootItem, _startTime + GetWaitTime());
		}
		else if (string.IsNullOrEmpty(remindUserWhenIdleLocKey) || !Interact)
		{
			locNotMan.RemoveBatchedNotification(LocalNotifBatch.NotifBatchId.resource_ready, (int) LocalNotificationIDs.MILLSTAGE_DONE, uniqueId);
		}
	}

	public void Complete()
	{
		Harvest();
	}

	public void SilentlyHarvestAsMuchLootAsPossible()
	{
		// Spawns doobers for everything still owed, without the storage dialog; entries that would
		// overflow storage are left out. The owed loot is then cleared and the doober window
		// opened.
		if (lootToCollect != null)
		{
			int boostCount = 0;
			for(int index = 0; index < lootToCollect.Length; ++index)
			{
				KeyValuePair<string, int> pair = lootToCollect[index];
					
				// don't instantiate doober for 0 amount
				if(pair.Value == 0)
				{
					continue;
				}
					
				// Each entry is checked on its own, so one full item does not block the rest.
				StorageCheckResult result = FarmStorageManager.Instance.CheckForOverflow(pair.Key, pair.Value);
				if(result.success)
				{
					var amountAfterBoost = 0;
					// Each boost group's share of this item gets its own doober, shown with the
					// upgrade style for the social boost group; these shares add up in
					// amountAfterBoost.
					if (boostGroupsToLootToCollect != null)
					{
						foreach (var kvp in boostGroupsToLootToCollect)
						{
							
							foreach (var loot in kvp.Value)
							{
								if (loot.Key == pair.Key)
								{
									amountAfterBoost += loot.Value;
									if (kvp.Key == WellezoConvert.ToStringInvariant(ProtoBoostConfig.Group.SOCIAL_BOOST))
									{
										SVUIManager.Instance.CreateDooberForResource(pair.Key, loot.Value, transform.position + (_collider != null? new Vector3(0,_collider.bounds.size.y) : Vector3.zero), 0, index + boostCount, true, "UI-Prefabs-F2M/Misc/UpgradeDoober");
									}
									else
									{
										SVUIManager.Instance.CreateDooberForResource (pair.Key, loot.Value, transform.position + (_collider != null? new Vector3(0,_collider.bounds.size.y) : Vector3.zero), 0, index + boostCount, true);
									}
									boostCount++;
								}
							}
						}
					}
					
					// The base doober carries the rest; for example, 5 owed with 2 from boosts
					// gives boost doobers totaling 2 and a base doober of 3.
					if (pair.Value - amountAfterBoost >= 0)
					{
						SVUIManager.Instance.CreateDooberForResource (pair.Key, pair.Value - amountAfterBoost, transform.position + (_collider != null? new Vector3(0,_collider.bounds.size.y) : Vector3.zero), 0, index + boostCount);
					}
				}
			}

			_fastFinished = false;
			_isInstaFinished = false;

			_dooberTime = SVTime.CurrentUnix();
			lootToCollect = null;
			boostGroupsToLootToCollect = null;
		}
	}
	
	private void UpdateLootToHarvest()
	{
		// An existing roll, such as one restored from a save, is kept and only the pick is
		// refreshed, so the reward does not change on reload.
		if (lootToCollect != null)
		{
			UpdateLootPick();
			return;
		}
		
		bool friendFertilizerBonus = !string.IsNullOrEmpty (_neighborId);
		
		ProtoMill protoMill = ProtoData;
		if (protoMill == null)
		{
			return;
		}

		// Reaching the last recipe marks the stage fully grown for the auto-start harvest.
		if (_activeRecipe >= ProtoData.recipeList.Length - 1)
		{
			_fullyGrown = true;
		}
		ProtoMillRecipe recipe = getActiveRecipe();
		if (recipe == null)
		{
			return;
		}
		
		LootArgs args = new LootArgs(recipe.lootTableId);
		var activeBoosts = new Dictionary<Boost, Dictionary<string, int>>();
		// RollDoobers returns the rolled loot and fills activeBoosts with each boost's share; the
		// shares are merged per boost group id.
		Dictionary<string, int> loot = LootTableManager.Instance.RollDoobers(recipe.lootTableId, activeBoosts);
		
		if(activeBoosts != null && activeBoosts.Count > 0)
		{
			if (boostGroupsToLootToCollect != null)
			{
				boostGroupsToLootToCollect.Clear();
			}
			else
			{
				boostGroupsToLootToCollect = new Dictionary<string, Dictionary<string, int>>();
			}
			foreach(var kvp in activeBoosts)
			{
				Dictionary<string, int> lootToCollectForBoostGroup;
				if (!boostGroupsToLootToCollect.TryGetValue(kvp.Key.Data.groupId, out lootToCollectForBoostGroup))
				{
					lootToCollectForBoostGroup = new Dictionary<string, int>();
					boostGroupsToLootToCollect[kvp.Key.Data.groupId] = lootToCollectForBoostGroup;
				}
				foreach(var lootKVP in kvp.Value)
				{
					lootToCollectForBoostGroup.AddWith(lootKVP.Key, lootKVP.Value);
				}
			}
		}

		lootToCollect = loot.ToArray();
		// A fresh roll resets the count of partial harvests.
		PartialHarvests = 0;
		
		// Finally, sneak the fertilizer into the Loot to be harvested if the mill's group matches the building's fertilizer reward group.
		if (friendFertilizerBonus)
		{
			// A helping neighbor adds 2 to the recipe's own loot item; if the roll lacks that
			// item, the bonus is only logged.
			bool confirmFriendFertilizerApplied = false;
			
			for (int i = 0; i < lootToCollect.Length; i++)
			{
				KeyValuePair<string, int> pair = lootToCollect[i];
				if (pair.Key == recipe.lootItem)
				{
					KeyValuePair<string, int> newPair = new KeyValuePair<string, int>(pair.Key, pair.Value + 2);
					lootToCollect[i] = newPair;
					confirmFriendFertilizerApplied = true;
					break;
				}
			}
			if (!confirmFriendFertilizerApplied)
			{
				SVDebugLog.SplunkLog("MillStage.UpdateLootToHarvest friendFertilizerBonus=true" +
					" activeRecipe.lootTableId=" + recipe.lootTableId + " doesn't contain" +
					" activeRecipe.lootItem=" + recipe.lootItem, string.Empty, string.Empty, false);
			}
		}
		
		UpdateLootPick();
	}
	
	private KeyValuePair<string, int>[] GetPartialLootToHarvest(out LootTable lootTable)
	{
		// Returns what one tap pays out, not the whole roll; when nothing is owed, it returns null
		// with no table.
		if(lootToCollect == null || lootToCollect.Length == 0)
		{
			// nothing to loot
			lootTable = null;
			return null;
		}
		
		ProtoMillRecipe recipe = getActiveRecipe();
		ProtoLootTable table = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTable>(recipe.lootTableId);
		// The loot table copy lets Harvest look up the overflow rule of each drop.
		LootTable lootTableCopy = new LootTable (table);
		lootTable = lootTableCopy;
		if(IsAutoStartMill())
		{
			// Use the diff of loot tables between the current stage and previous stage to get the doobers
			// from the current stage only
			List<KeyValuePair<string, int>> accumulatedLoot = new List<KeyValuePair<string, int>>();
			if(_activeRecipe > 0)
			{
				ProtoMillRecipe prevRecipe = ProtoData.recipeList[_activeRecipe - 1];
				LootArgs args = new LootArgs(recipe.lootTableId);
				Dictionary<string, int> activeLootArgs = LootTableManager.Instance.PeekDoobers(args);
				args = new LootArgs(prevRecipe.lootTableId);
				Dictionary<string, int> previousLootArgs = LootTableManager.Instance.PeekDoobers(args);
				
				foreach(string lootItemName in activeLootArgs.Keys)
				{
					int value = 0;
					previousLootArgs.TryGetValue(lootItemName, out value);
					
					int count = activeLootArgs[lootItemName] - value;
					if(count > 0)
					{
						accumulatedLoot.Add(new KeyValuePair<string, int>(lootItemName, count));
					}
					else if (count < 0)
					{
						SVDebugLog.SplunkLog("MillStage.GetPartialLootToHarvest" +
							" itemName=" + lootItemName +
							" activeRecipe.lootTableId=" + recipe.lootTableId +
							" prevRecipe.lootTableId=" + prevRecipe.lootTableId +
							" diff=" + count + "<0",
							string.Empty, string.Empty, false);
					}
				}
			}
			else
			{
				bool fertilizerBonusApplied = false;
				//loop through list checking for recipe which is actually filled really get fertilizer
				foreach(KeyValuePair<string, int> pair in lootToCollect)
				{
					bool isFertilizerBonus = string.Compare(recipe.lootItem, pair.Key) == 0 && 
						!string.IsNullOrEmpty(_neighborId);
					if (isFertilizerBonus)
					{
						if (pair.Value >= 3)
						{
							accumulatedLoot.Add(new KeyValuePair<string, int>(recipe.lootItem, pair.Value - 2));
							fertilizerBonusApplied = true;
						}
						else
						{
							SVDebugLog.SplunkLog("MillStage.GetPartialLootToHarvest" +
								" activeRecipe.lootItem=" + recipe.lootItem + 
								" activeRecipe.lootTableId=" + recipe.lootTableId + 
								" loot.Value=" + pair.Value + "<3" +
								" but should be fertilized" +
								" _neighborId=" + _neighborId,
								string.Empty, string.Empty, false);
						}
					}
					else
					{
						accumulatedLoot.Add(new KeyValuePair<string, int>(pair.Key, pair.Value));
					}
				}
				
				if(fertilizerBonusApplied)
				{
					accumulatedLoot.Add(new KeyValuePair<string, int>(recipe.lootItem, 2));
				}
			}
		}
		
		// Scan of the owed loot: xp and weekly challenge points are set aside, every other
		// positive count adds to itemCount, and the first such key becomes the item paid on this
		// tap.
		int xp = 0;
		int itemCount = 0;
		int itemRecipeCount = 0;
		int weeklyChallengePoints = 0;
		string itemName = null;
		
		// compute lootCount, xp count and base item count to loot
		foreach(KeyValuePair<string, int> pair in lootToCollect)
		{
			// we only want to do this for positive item counts
			if(pair.Value <= 0)
			{
				continue;
			}
			
			if(string.Compare("xp", pair.Key) == 0)
			{
				xp = pair.Value;
			}
			else if(string.Compare("Weekly_Challenge_Points", pair.Key) == 0)
			{
				weeklyChallengePoints = pair.Value;
			}
			else
			{
				if(string.Compare(recipe.lootItem, pair.Key) == 0)
				{
					itemRecipeCount = pair.Value;
				}
				
				itemCount += pair.Value;

				if(itemName == null)
				{
					itemName = pair.Key;
				}
			}
		}
		
		// When no regular item is owed, the full remaining loot is returned unchanged.
		if(string.IsNullOrEmpty(itemName))
		{
			SVDebugLog.SplunkLogError("No loot item found! This is never supposed to happen.  NOT BOOSTING", string.Empty, string.Empty);
			return lootToCollect;
		}
		
		// Slot count: one item, plus an xp slot, or three slots when a neighbor bonus shows
		// exactly 3 of the recipe item owed, plus one for weekly points only when this is the last
		// item.
		int modifyLootCount = xp > 0 ? 2 : 1;
		// we need to make sure that we get 3 items if this is a fertilizer bonus
		bool fertilizerBonus = string.Compare(recipe.lootItem, itemName) == 0 && itemRecipeCount == 3 && !string.IsNullOrEmpty(_neighborId);
		if(fertilizerBonus)
		{
			modifyLootCount = 3;
		}
		
		// remove the friend bonus for counting animal boosts
		int animalBoostCount = !string.IsNullOrEmpty(_neighborId) ? itemCount - 2 : itemCount;
		if(weeklyChallengePoints > 0 && animalBoostCount== 1)
		{
			modifyLootCount += 1;
		}
		
		KeyValuePair<string, int>[] returnedLootToCollect = new KeyValuePair<string, int>[modifyLootCount];
		
		returnedLootToCollect[0] = new KeyValuePair<string, int>(itemName, 1);
		if(xp > 0)
		{
			// xp is spread evenly over the items still owed; for example, 30 xp with 3 items owed
			// pays 10 now, or pays 30 when a neighbor bonus leaves a single counted item.
			returnedLootToCollect[1] = new KeyValuePair<string, int>("xp", (int)(xp/animalBoostCount));
		}
		if(fertilizerBonus)
		{
			// With the neighbor bonus, the two extra items come together with the final one.
			returnedLootToCollect[2] = new KeyValuePair<string, int>(itemName, 2);
		}
		if(weeklyChallengePoints > 0 && animalBoostCount== 1)
		{
			// Weekly points take the last slot and are paid only together with the final item.
			returnedLootToCollect[modifyLootCount-1] = new KeyValuePair<string, int>("Weekly_Challenge_Points", weeklyChallengePoints);
		}
		
		return returnedLootToCollect;
	}
	
	public void Harvest()
	{	
		if(visitDisabled && Visit)
		{
			return;
		}

		ProtoMill data = ProtoData;
		if (data == null)
		{
			return;
		}

		LootTable lootTable = null;
		KeyValuePair<string, int>[] lootToHarvest = GetPartialLootToHarvest(out lootTable);

		// The payout is copied so the boosts apply to the copy, while lootToHarvest keeps the base
		// amounts used for splitting doobers and for the subtraction below.
		KeyValuePair<string, int>[] returnedLootToHarvest = new KeyValuePair<string, int>[lootToHarvest.Length];
		System.Array.Copy(lootToHarvest, returnedLootToHarvest, lootToHarvest.Length);

		// Recalculation here.
		returnedLootToHarvest = (KeyValuePair<string, int>[])BoostManager.ApplyBoostOverride(
			returnedLootToHarvest, BoostModifierType.Doobers, ProtoData.groupName);

		// The whole boosted payout has to fit in storage; otherwise the upgrade dialog opens and
		// nothing changes, unless the first-time tutorial is running.
		StorageCheckResult storageResult = FarmStorageManager.Instance.CheckForOverflow(returnedLootToHarvest);

		// FTUE forces animals to doop and mill to collect in the right order so we want to skip the checkForOverflow here 
		if(!storageResult.success && !FTUEManager.IsFTUEActive())
		{
			// show insufficient storage dialog
			FarmStorageManager.ShowUpgradeDialog(storageResult, FarmStorageType.Barn);
			return;
		}

		Dictionary<string, int> lootItems = new Dictionary<string, int>();
		int boostCount = 0;

		// boosted doobers list
		for(int index = 0; index < returnedLootToHarvest.Length; ++index)
		{
			KeyValuePair<string, int> pair = returnedLootToHarvest[index];
			
			// don't instantiate doober for 0 amount
			if(pair.Value == 0)
			{
				continue;
			}
			
			bool allowOverflow = false;
			ProtoFixedLootInfo fixedLootInfo = null;
			if(lootTable != null)
			{
				// Drops with allowMaxOverflow may exceed the storage maximum when collected.
				fixedLootInfo = lootTable.FindDrop(pair.Key, false);
				if(fixedLootInfo != null)
				{
					allowOverflow = fixedLootInfo.allowMaxOverflow;
				}
			}
			
			// When a boost raised an amount, two doobers are made: one for the base and one for
			// the extra, flagged as boosted. For example, base 2 boosted to 5 gives doobers of 2
			// and 3. Entries past the base array are all boost.
			if(index >= lootToHarvest.Length || pair.Value > lootToHarvest[index].Value)
			{
				int pairValue = pair.Value;
				// the boosted amount is higher so create 2 doobers
				// 1 for the pure reward amount and 1 for the rest of the loot
				if(index < lootToHarvest.Length)
				{
					SVUIManager.Instance.CreateDooberForResource(lootToHarvest[index].Key, lootToHarvest[index].Value, 
						transform.position + (_collider != null? new Vector3(0, _collider.bounds.size.y) : Vector3.zero), 0, 
						true, index + boostCount, allowOverflow);
					
					++boostCount;
					pairValue -= lootToHarvest[index].Value;
				}
				
				SVUIManager.Instance.CreateDooberForResource(pair.Key, pairValue, 
					transform.position + (_collider != null? new Vector3(0, _collider.bounds.size.y) : Vector3.zero), 0, 
					true, index + boostCount, allowOverflow, 0, 0, true);
				
				++boostCount;
			}
			else
			{
				SVUIManager.Instance.CreateDooberForResource(pair.Key, pair.Value, 
					transform.position + (_collider != null? new Vector3(0, _collider.bounds.size.y) : Vector3.zero), 0, 
					true, index + boostCount, allowOverflow);
				++boostCount;
			}
			
			// lootItems records the full boosted amounts for the Collect event.
			if(lootItems.ContainsKey(pair.Key))
			{	
				lootItems[pair.Key] += pair.Value;
			}
			else
			{
				lootItems.Add(pair.Key, pair.Value);
			}
			
			// Currency payouts are reported as economy inflow, with source cruise when the proto
			// id contains that word and mill otherwise.
			if(pair.Key == GameProtoDatabase.GetHardCostCurrencyName() || 
				pair.Key == GameProtoDatabase.GetSoftCostCurrencyName() || 
				GameProtoDatabase.IsSpecialCurrency(pair.Key))
			{
				string sourceType = "mill";
				if(ProtoId.Contains("cruise"))
				{
					sourceType = "cruise";
				}
				StatManager.Instance.TrackEconomy(pair.Value, pair.Key, 
					"inflow", sourceType, ProtoId, null, null);
			}
		}

		PartialHarvests++;

		// remove the harvested loot from the lootToCollect
		for(int index = 0; index < lootToHarvest.Length; ++index)
		{
			// Only base amounts are subtracted from lootToCollect, so boosts never reduce what is
			// still owed.
			KeyValuePair<string, int> lootPair = lootToHarvest[index];
			
			for(int i = 0; i < lootToCollect.Length; ++i)
			{
				KeyValuePair<string, int> pair = lootToCollect[i];
				if(string.Compare(lootPair.Key, pair.Key) == 0)
				{
					lootToCollect[i] = new KeyValuePair<string, int>(pair.Key, pair.Value - lootPair.Value);
				}
			}
		}

		// Rewinds the clock so the chain continues: the index steps back one recipe, and
		// _startTime is set so that recipe's wait is already met, plus a share of any overtime.
		if (IsAutoStartMill())
		{
			// Get a few states ready.
			bool wasMillCompleted = _millCompleted;
			// _millCompleted is cleared so GetWaitTime gives the real wait instead of 0; it is
			// restored at the end of this block.
			_millCompleted = false;
			_waitTimeBoostCalculated = false;
			_waitTimeBoost = -1;
			// Because our state has been set to "COLLECTED", reset it as if it were still running to
			// allow our fast finish to work correctly again allowing us to collect again.
			var originalWaitTimeInSeconds = GetWaitTime();
			float remainingTime = 0f;

			// Baseline, but assume there will be a next recipe.
			if (_activeRecipe < ProtoData.recipeList.Length - 1)
			{
				// remainingTime is the overtime past this recipe's wait, as a fraction of the gap
				// to the next recipe; for example, waits 60 and 120 with 90 seconds elapsed give
				// (90 - 60) / (120 - 60) = 0.5.
				_activeRecipe++;
				_waitTimeBoostCalculated = false;
				_waitTimeBoost = -1;
				var nextRecipeWaitTime = GetWaitTime();
				_activeRecipe--;
				_waitTimeBoostCalculated = false;
				_waitTimeBoost = -1;
				var syntheticWaitTime = nextRecipeWaitTime - originalWaitTimeInSeconds;
				var timePassedInSeconds = SVTime.CurrentUnix() - _startTime;
				var delayInSeconds = timePassedInSeconds - originalWaitTimeInSeconds;
				remainingTime = delayInSeconds / (float) syntheticWaitTime;
			}
			
			// The fully grown loot is paid only on this harvest; boost shares become separate
			// doobers, with the upgrade style for the social group.
			if (_activeRecipe == 0 && _fullyGrown)
			{
				// Get fully grown doobers.
				LootArgs args = new LootArgs(ProtoData.GetFullyGrownHarvestedLootTableId());
				var activeBoosts = new Dictionary<Boost, Dictionary<string, int>>();
				Dictionary<string, int> loot = LootTableManager.Instance.RollDoobers(args, activeBoosts);
				var boostedLoot = LootTableManager.GetCombinedBoostLoot(activeBoosts);
				var fullyGrownBoostCount = 0;
				foreach (KeyValuePair<string, int> pair in loot)
				{
					
					// The base doober leaves out the boost portion, which the loop below pays out
					// separately.
					int pairValue = boostedLoot.ContainsKey(pair.Key) ? pair.Value - boostedLoot[pair.Key] : pair.Value;
					if (pairValue == 0)
					{
						continue;
					}
					GameObject go = SVUIManager.Instance.CreateDooberForResource(pair.Key, pairValue, 
						transform.position + (_collider != null? new Vector3(0, _collider.bounds.size.y) : Vector3.zero), 0, 
						fullyGrownBoostCount + lootToHarvest.Length);
					lootItems.AddWith(pair.Key, pair.Value);
					++fullyGrownBoostCount;
				}

				foreach (KeyValuePair<Boost, Dictionary<string, int>> kvp in activeBoosts)
				{
					Dictionary<string, int> groupLoot = kvp.Value;
					Boost activeBoost = kvp.Key;
					foreach(KeyValuePair<string, int> pair in groupLoot)
					{
						if(activeBoost.Data.groupId == WellezoConvert.ToStringInvariant(ProtoBoostConfig.Group.SOCIAL_BOOST))
						{
							GameObject go = SVUIManager.Instance.CreateDooberForResource(pair.Key, pair.Value, 
								transform.position + (_collider != null? new Vector3(0, _collider.bounds.size.y) : Vector3.zero), 0, 
								fullyGrownBoostCount + lootToHarvest.Length, true, "UI-Prefabs-F2M/Misc/UpgradeDoober");
						}
						else
						{
							GameObject go = SVUIManager.Instance.CreateDooberForResource(pair.Key, pair.Value, 
								transform.position + (_collider != null? new Vector3(0, _collider.bounds.size.y) : Vector3.zero), 0, 
								fullyGrownBoostCount + lootToHarvest.Length, true);
						}
						lootItems.AddWith(pair.Key, pair.Value);
						++fullyGrownBoostCount;
					}
				}
				
				_fullyGrown = false;
			}
			
			// Switch between waiting states to allow us to collect again.
			var recipeWaitTimeInSeconds = 0;
			// For example, harvesting recipe 1 (wait 120), where recipe 0 waits 60 and
			// remainingTime is 0.5, sets the start to now - (60 + 60 × 0.5) = now - 90.
			if (_activeRecipe > 0)
			{
				_activeRecipe--;
				_waitTimeBoostCalculated = false;
				_waitTimeBoost = -1;
				recipeWaitTimeInSeconds = GetWaitTime();
				int overflow = originalWaitTimeInSeconds - recipeWaitTimeInSeconds;
				if (overflow < 0)
				{
					overflow = 0;
				}
				_startTime = SVTime.CurrentUnix() - (long)(recipeWaitTimeInSeconds + (overflow * remainingTime));
			}
			else
			{
				// On recipe 0, the chain restarts from now.
				_startTime = SVTime.CurrentUnix();
			}

			var timeSinceStart = SVTime.CurrentUnix() - _startTime;
			// The ready notification is scheduled again while the rewound stage is still waiting.
			if (timeSinceStart < GetWaitTime())
			{
				ResetLocalNotification(true);
			}
			NotifyPropertyChanged(ACTIVE_RECIPE_INDEX_PROPERTY_NAME);
			_millCompleted = wasMillCompleted;
		}

		RaiseCollect(data.id, lootItems);
		RaiseObjectCollected(this, data.id);
		
		// Any count above zero keeps the stage Done for more taps; the cycle closes only once
		// everything is paid.
		foreach(KeyValuePair<string, int> pair in lootToCollect)
		{
			// if we find anything more then 0 loot then we stay in this state
			if(pair.Value > 0)
			{
				UpdateLootPick();
				SVGameManager.RequestSaveUserBlob();
				return;
			}
		}
		// Final harvest: records progress and the group collection flag, drops the neighbor bonus
		// and removes the help card.
		InventoryHelper.AddProgress(1);
		
		InventoryHelper.Flags.Add("CollectFrom_" + data.groupName, 1, "Achievements", false, null, true);
		
		fastFinishComponent.HideGuitarPick = false;
		_neighborId = string.Empty;
		ClearHelpCard();

		// Multiplemills functionality
		if(!IsAutoStartMill())
		{
			// Regular mills return to idle; auto-start mills keep their rewound _startTime and may
			// get an instant finish for the next cycle.
			_startTime = 0;
			_isInstaFinished = false;
		}
		else
		{
			// activeRecipe is incremented in the state machine when we switch from
			// (COLLECTED)inactive to active and if we reach the end of the 
			// recipe list we need to reset the activeRecipe to the beginning
			var recipe = getActiveRecipe();
			_isInstaFinished = BoostManager.ApplyBoost(-1, BoostModifierType.InstantFinish,
					new string[]{ recipe.lootItem }) == 1;
			if (_isInstaFinished)
			{
				_activeRecipe = ProtoData.recipeList.Length - 1;
				NotifyPropertyChanged(ACTIVE_RECIPE_INDEX_PROPERTY_NAME);
				SpeedSeedActivate();
			}
		}
		
		_millCompleted = false;
		_fastFinished = false;
		
		// Opens the doober window and clears the owed loot, so the next Done rolls afresh.
		_dooberTime = SVTime.CurrentUnix();
		lootToCollect = null;
		boostGroupsToLootToCollect = null;
		SVGameManager.RequestSaveUserBlob();
	}
	
	private void UpdateLootPick()
	{
		// Update the pickName with the new loot in it.
		ItemManager itemMan = ItemManager.Instance;
		// One icon per owed unit of each regular item, with xp and weekly points left out; the
		// first becomes the main pick and the rest the extra list. For example, 3 units give a
		// main icon and 2 extras.
		string[] lootPickNames = new string[100];
		int itemPickCount = 0;
		string pickName = null;
		foreach(KeyValuePair<string, int> pair in lootToCollect)
		{
			if(string.Compare(pair.Key, "xp") != 0 && string.Compare(pair.Key, "Weekly_Challenge_Points") != 0)
			{
				if(pair.Value > 0)
				{
					ProtoInventoryItem item = itemMan.GetItem(pair.Key);
					if(item != null)
					{
						for(int index = 0; index < pair.Value; ++index)
						{
							if(itemPickCount++ > 0)
							{
								lootPickNames[itemPickCount-2] = item.Icon;
							}
							else
							{
								pickName = item.Icon;
							}
						}
					}
				}
			}
		}
		
		if(itemPickCount > 0)
		{
			// Trims the buffer to the extra icons only; with no icons, the list becomes null.
			System.Array.Resize(ref lootPickNames, itemPickCount - 1);
		}
		else
		{
			lootPickNames = null;
		}
		
		// Visitors see only the visit icon, with no extras.
		if(SVGameManager.VisitMode)
		{
			System.Array.Resize(ref lootPickNames, 0);
			pickName = "visitDoinker-001";
		}

		fastFinishComponent.SetupPick(transform, pickName, lootPickNames, true, false, FastFinish.FastFinishType.DEFAULT);
		fastFinishComponent.RefreshPick();
	}

	private void SpawnFlyOffText(int bonusMult = 1)
	{
		// Shows one floating line per item of the peeked loot, multiplied by bonusMult, above the
		// collider near the pick; any missing dependency skips it.
		if (LootTableManager.Instance == null 
			|| fastFinishComponent == null
			|| fastFinishComponent.Pick == null
			|| _flyOffTextPrefab == null)
		{
			return;
		}

		ProtoMill data = ProtoData;
		if (data == null)
		{
			return;
		}

		ProtoMillRecipe recipe = getActiveRecipe();
		if(recipe == null)
		{
			return;
		}
		
		var screenPos = SVUIFollowTarget.WorldToUITransform(transform.position + new Vector3(0, _collider != null? _collider.bounds.size.y : 0, 0));
		// Raises the text 64 units above the object's top.
		screenPos.y += 64f;
		
		LootArgs args = new LootArgs(recipe.lootTableId);
		args.Multiple = bonusMult;
		Dictionary<string, int> loot = LootTableManager.Instance.PeekDoobers(args);
		
		foreach(KeyValuePair<string, int> pair in loot)
		{
			GameObject go = GameObject.Instantiate(_flyOffTextPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			if(go == null)
			{
				continue;
			}
			string flyOffText = ZLoc.T2("App", "doober_positive", 
				new object[]{"count", pair.Value, "thing", ZLoc.TK("Item", pair.Key + "_name", string.Empty, pair.Value)});
			SVFlyOffTextManager.Instance.SpawnText(flyOffText, screenPos, 
				2.5f, 0, fastFinishComponent.Pick.transform.parent);
		}
	}

	#region Visit Override
	[Unbindable]
	public void FastFinishFromVisit(long playerId)
	{
		// Only a working or done stage accepts help, and only the first helper counts: _neighborId
		// stays set until the final harvest clears it.
		if (!Wait && !Tap)
		{
			return;
		}

		if (_neighborId == string.Empty)
		{
			_neighborId = playerId.ToString();
			// If the loot is already rolled, the 2 extra items are added now; otherwise
			// UpdateLootToHarvest adds them when it rolls.
			if (lootToCollect != null)
			{
				bool confirmFriendFertilizerApplied = false;
				
				var recipe = getActiveRecipe();
				for (int i = 0; i < lootToCollect.Length; i++)
				{
					KeyValuePair<string, int> pair = lootToCollect[i];
					if (pair.Key == recipe.lootItem)
					{
						KeyValuePair<string, int> newPair = new KeyValuePair<string, int>(pair.Key, pair.Value + 2);
						lootToCollect[i] = newPair;
						UpdateLootPick();
						confirmFriendFertilizerApplied = true;
						break;
					}
				}
				if (!confirmFriendFertilizerApplied)
				{
					SVDebugLog.SplunkLog("MillStage.FastFinishFromVisit" +
						" friendFertilizerBonus=true" +
						" activeRecipe.lootTableId=" + recipe.lootTableId + " doesn't contain" +
						" activeRecipe.lootItem=" + recipe.lootItem, string.Empty, string.Empty, false);
				}
			}
			SVGameManager.RequestSaveUserBlob();
		}
	}
	#endregion

	#region RUX
	[Unbindable]
	public void ReadyForRUX()
	{
		// Forces this stage to completion during the RUX flow; before Start has created the
		// fast-finish component, the request is queued and Start replays it.
		if (!RUXManager.IsInRUXFlow)
		{
			return;
		}
		if (fastFinishComponent == null)
		{
			_queueRUXReady = true;
			return;
		}
		_queueRUXReady = false;
		// Complete it.
		if (IsAutoStartMill())
		{
			// Auto-start mills jump to their last recipe, and a Done one drops its roll and rolls
			// again for that recipe.
			_activeRecipe = ProtoData.recipeList.Length - 1;
			// Reset the doobering state since all we want is a direct harvest.
			if (_currentState == MillStageState.Done)
			{
				PartialHarvests = 0;
				lootToCollect = null;
				NotifyPropertyChanged(CURRENT_STATE_PROPERTY_NAME);
				NotifyPropertyChanged(ACTIVE_RECIPE_INDEX_PROPERTY_NAME);
				UpdateLootToHarvest();
			}
		}
		else if (_currentState == MillStageState.Idle || _startTime == 0)
		{
			// An idle regular mill starts on recipe 0 for prized animals and on the last recipe
			// otherwise.
			int index = 0;
			if (ProtoData != null)
			{
				index = ProtoData.marketCategory == (int)MarketCategory.PrizedAnimal ?
					0 : ProtoData.recipeList.Length - 1;
			}
			StartMill(index);
		}
		// Force to be completed.
		_fastFinished = true;
		// _fastFinished makes the stage collectable at once, and FinishStage announces it.
		FinishStage();
	}

	#endregion

	#region Friend Interaction
	private void ShowFriendHelp()
	{
		if (Visit)
		{
			return;
		}

		if (_neighborId == string.Empty)
		{
			return;
		}

		// NeighborVisitManager caps how many help cards exist: once its count reaches the maximum,
		// no new card is created, but an existing card keeps updating.
		if (NeighborVisitManager.CurrentFriendshipFertilizerCount >= NeighborVisitManager.MaxFriendshipFertilizerToShow
			&& _helpCard == null)
		{
			return;
		}

		if (_helpCard == null)
		{
			_helpCard = FriendGiftingHUDCard.CreateInstance();
			
			// Each new card raises the shared count, which ClearHelpCard lowers.
			NeighborVisitManager.CurrentFriendshipFertilizerCount++;
			
			if (_helpCard != null)
			{
				SVUIFollowTarget target = _helpCard.GetComponent<SVUIFollowTarget>();
				target.Target = gameObject.transform;
				target.MinScale = 0.35f;
				target.MaxScale = 0.85f;
			}
		}


		if (_helpCard != null)
		{
			List<Friend> list = new List<Friend>(0);
			
			// Try to get the current data for the friend from the Social Manager
			SocialManager socialMan = SocialManager.Instance;
			if(socialMan != null)
			{
				// A known friend supplies the picture for the speed-seed prompt; an unknown one
				// gets a placeholder with only the player id, and a single server request, guarded
				// by the in-flight flag, fetches the data.
				Friend friend = socialMan.GetFriendByPID(_neighborId, false);
				if(friend != null)
				{
					list.Add( friend );
					_friendPicURL = friend.Picture;
				}
				else if(!_getFriendHelpDataInFlight)
				{
					// Friend does not exist in the Social Manager
					//  Create an empty friend and populate as much as possible so that we can
					//  display a pick.
					friend = new Friend(null);
					friend.PlayerID = _neighborId;
					list.Add (friend);
					// When we don't have the data that we need for this friend, we should get
					//  it from the server.
					_getFriendHelpDataInFlight = true;
					socialMan.GetGameDataForFriends(new List<string> { _neighborId }, HandleGetGameDataForFriends, HandleGetGameDataForFriends, true);
				}
			}

			_helpCard.GetComponent<FriendGiftingHUDCard>().Setup(list, false);
			// The card is not shown while a pick window is open; a later refresh shows it.
			if (!_helpCard.gameObject.activeSelf && !PickWindowManager.Instance.IsPickWindowOpen())
			{
				_helpCard.gameObject.SetActive(true);
			}
		}
	}

	private bool _getFriendHelpDataInFlight = false;
	/// <summary>
	/// Used as both the success and the failure callback, so the flag is cleared either way.
	/// </summary>
	private void HandleGetGameDataForFriends()
	{
		_getFriendHelpDataInFlight = false;
	}

	private void ClearHelpCard()
	{
		if (_helpCard != null)
		{
			Destroy(_helpCard);
			_helpCard = null;
			// The count is clamped so it never drops below zero.
			NeighborVisitManager.CurrentFriendshipFertilizerCount--;
			if (NeighborVisitManager.CurrentFriendshipFertilizerCount <= 0)
			{
				NeighborVisitManager.CurrentFriendshipFertilizerCount = 0;
			}
		}
	}
	#endregion
	
	#region ArtSchedule
	public void ArtScheduleActivate(ArtSchedule artSchedule, params object[] parameters)
	{
		// Turns hold-to-edit off for good, since the flag is saved in the blob, and hands the
		// object to the entities manager to move.
		_holdToEditEnabled = false;
		DestroyHoldToEdit();
		SVEntitiesManager.Instance.MoveEntity(gameObject);
	}

	public void ArtScheduleCleanup()
	{
	}
	#endregion
}
