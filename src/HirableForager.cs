/*
 * Runs a hirable helper as a timed state machine saved in the user blob. A hire unlocks searching;
 * the first hire is a free trial and later ones are paid options. The player picks an item to
 * search for, and loot quantities are rolled from the prototype's ranges. The player then buys one
 * quantity, gathers it, collects it into storage and waits out a cooldown before searching again.
 * Four TimestampTimer callbacks drive the transitions, and SetState applies each state's side
 * effects to timestamps, picks and loot quantities before raising NewState. long.MaxValue is used
 * as the timestamp for no deadline.
 */
using UnityEngine;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Zdk.LocalNotifications;
using Legacy.Wellezo.Zdk.ZLocalization;

[RequireComponent(typeof(HirableForagerViewModel))]
[RequireComponent(typeof(SVDataScript))]
public partial class HirableForager : MonoBehaviour,
IUserBlobCallbacks2 {
	/*
	 * Constants
	 */
	public const long SEARCH_DURATION_SECONDS = 10;
	public const long GATHER_DURATION_SECONDS = 10;
	public const long COOLDOWN_DURATION_SECONDS = 2 * 60 * 60; // 2 Hrs
	public const long REHIRE_DISCOUNT_DURATION_SECONDS = 15 * 60; // 15 minutes
	/// <summary>
	/// Joined with the prototype id to give one local notification id per forager prototype, so
	/// UpdateCooldownDoneLocalNotification schedules and removes under the same id.
	/// </summary>
	public const string COOLDOWN_DONE_NOTIF_PREFIX = "Hirable_Forager_Cooldown_Done_";

    /// <summary>
    /// Separates the integer percentages in the rehire discount setting, e.g. "0,10,25".
    /// </summary>
    public const string REHIRE_DISCOUNTS_DELIMITER = ",";
	/// <summary>
	/// Localization key handed to the generic locked dialog that HandleTap opens while
	/// IsLevelLocked holds.
	/// </summary>
	public const string UNLOCK_AT_LEVEL_KEY = "Hirable_Forager_Locked_UnlockLevel";
    
	/*
	 * GameEvents
	 */
	public delegate void NewStateHandler(HirableForagerState newState, HirableForagerState lastState);
	public event NewStateHandler NewState;
	/// <summary>
	/// Called by SetState only after the new state's timestamps, picks and quantities are updated,
	/// so handlers see the finished state.
	/// </summary>
	public void RaiseNewState(HirableForagerState newState, HirableForagerState lastState) {
		if (NewState != null) {
			NewState(newState, lastState);
		}
	}
    
	public delegate void RehireDiscountExpiredHandler();
	public event RehireDiscountExpiredHandler RehireDiscountExpired;
	/// <summary>
	/// Called from the rehire discount timer callback so listeners can rebuild prices that
	/// GetHireOptions discounted.
	/// </summary>
	public void RaiseRehireDiscountExpired() {
		if (RehireDiscountExpired != null) {
			RehireDiscountExpired();
		}
	}
    
	#region MonoBehaviour
	public void Awake() {
		// Registers with the game manager so GetBlobDataToSave and RestoreFromBlobData take part
		// in user blob saves and loads.
		SVGameManager.Instance.RegisterComponentForUserBlob(this, null, false);
	}

	public void Start() {
		HirableForagerViewModel viewModel = GetComponent<HirableForagerViewModel>();
		// The view model is initialized only once, whichever component gets to it first.
		if (!viewModel.IsInitialized) {
			viewModel.Initialize(null, this);
			viewModel.NotifyAllPropertiesChanged();
		}
		// SetState, the timestamp setters and both blob methods dereference these timers, so they
		// rely on Start having created them; each timer fires its bound handler when its timestamp
		// is reached.
		_hireEndTimestampTimer = new TimestampTimer();
		_hireEndTimestampTimer.SetCallback(OnHireEnd);
		_stateEndTimestampTimer = new TimestampTimer();
		_stateEndTimestampTimer.SetCallback(OnStateEnd);
		_rehireDiscountEndTimestampTimer = new TimestampTimer();
		_rehireDiscountEndTimestampTimer.SetCallback(OnRehireDiscountEnd);
		_cooldownEndTimestampTimer = new TimestampTimer();
		_cooldownEndTimestampTimer.SetCallback(OnCooldownEnd);
	}
	#endregion
    
	#region Database
	protected ProtoHirableForager _protoData;
	public ProtoHirableForager ProtoData {
		get {
			// Cast once from the sibling SVDataScript and cached for every later read.
			if (_protoData == null) {
				_protoData = (ProtoHirableForager) GetComponent<SVDataScript>().Data;
			}
			return _protoData;
		}
	}

	public long GetTrialDuration() {
		// Trial length in seconds, read from the game setting named by the prototype.
		return (int)SVProtoDatabase.GetSetting(ProtoData.trialDurationsGameSettingsKey);         
	}
    
	/// <summary>
	/// Parses the comma-separated rehire discount percentages, e.g. "0,10,25" gives [0,10,25]. If
	/// the live value has text but fails to parse, it logs and retries with originalStringValue,
	/// returning an empty array when that fails too.
	/// </summary>
	public int[] GetRehireDiscounts() {
        ProtoSetting rehireDiscountsSetting = SVProtoDatabase.GetSetting(ProtoData.rehireDiscountGameSettingsKey); 
        string[] rehireDiscountTokenStrings = rehireDiscountsSetting.stringValue.Split(REHIRE_DISCOUNTS_DELIMITER.ToCharArray());

        int[] rehireDiscounts = new int[rehireDiscountTokenStrings.Length];
        for (int i = 0; i < rehireDiscounts.Length; i++)
        {
             // One bad token discards the whole list, e.g. "10,x,20" yields an empty array rather
             // than partial values.
             if (!int.TryParse(rehireDiscountTokenStrings[i], out rehireDiscounts[i]))
             {
                 rehireDiscounts = new int[0];
                 break;
             }
        }
         
        if (rehireDiscounts == null || rehireDiscounts.Length == 0) {
            // The fallback runs only when the live value has text; whatever the fallback produces
            // is returned, even if empty.
            if (!string.IsNullOrEmpty(rehireDiscountsSetting.stringValue)) 
            {
                SVDebugLog.SplunkLog("HirableForager.GetRehireDiscounts GameSettings key="+ProtoData.rehireDiscountGameSettingsKey+" stringValue='"+rehireDiscountsSetting.stringValue+"' invalid", string.Empty, string.Empty, false);
                
                rehireDiscountTokenStrings = rehireDiscountsSetting.originalStringValue.Split(REHIRE_DISCOUNTS_DELIMITER.ToCharArray());
                rehireDiscounts = new int[rehireDiscountTokenStrings.Length];
                for (int i = 0; i < rehireDiscounts.Length; i++)
                {
                    if (!int.TryParse(rehireDiscountTokenStrings[i], out rehireDiscounts[i]))
                    {
                        rehireDiscounts = new int[0];
                        SVDebugLog.SplunkLog("HirableForager.GetRehireDiscounts GameSettings key="+ProtoData.rehireDiscountGameSettingsKey+" originalStringValue='"+rehireDiscountsSetting.originalStringValue+"' invalid", string.Empty, string.Empty, false);
                        break;
                    }
                }
            }
        }       
        return rehireDiscounts;     
	}
    
	/// <summary>
	/// Before the trial is used, returns only the free trial option. After that, it parses the paid
	/// options from settings (falling back to originalStringValue), sorts them by duration and
	/// applies rehire discounts while the discount window is active. Hire(int) indexes into this
	/// result, so indices are only meaningful against a list built under the same trial and
	/// discount conditions.
	/// </summary>
	public HirableForagerHireOption[] GetHireOptions() {
		if (!UsedTrialHire) {
			HirableForagerHireOption[] result = new HirableForagerHireOption[1];
			// The trial costs nothing and has no old cost or discount.
			result[0] = new HirableForagerHireOption((int)GetTrialDuration(),
			                                         0, 0, 0,
			                                         HirableForagerHireOptionState.TrialHire);
			return result;
		} else {
			ProtoSetting rehireTimerOptionsSetting = SVProtoDatabase.GetSetting(ProtoData.hireOptionsGameSettingsKey);
			HirableForagerHireOption[] result = HirableForagerHireOption.ParseMultiple(rehireTimerOptionsSetting.stringValue);
			// An empty setting is not logged; only text that parses to no options triggers the log
			// and the fallback.
			if (!string.IsNullOrEmpty(rehireTimerOptionsSetting.stringValue) && result.Length == 0) {
				SVDebugLog.SplunkLog("HirableForager.GetHireOptions GameSettings key="+ProtoData.hireOptionsGameSettingsKey+" stringValue='"+rehireTimerOptionsSetting.stringValue+"' invalid", string.Empty, string.Empty, false);
				result = HirableForagerHireOption.ParseMultiple(rehireTimerOptionsSetting.originalStringValue);
				
				if (!string.IsNullOrEmpty(rehireTimerOptionsSetting.originalStringValue) && result.Length == 0) {
					SVDebugLog.SplunkLog("HirableForager.GetHireOptions GameSettings key="+ProtoData.hireOptionsGameSettingsKey+" originalStringValue='"+rehireTimerOptionsSetting.originalStringValue+"' invalid", string.Empty, string.Empty, false);
				}
			}
			// Ascending duration order, so the discount list below lines up with the longest
			// options.
			System.Array.Sort(result, delegate(HirableForagerHireOption a, HirableForagerHireOption b) {
				return a.DurationSeconds - b.DurationSeconds;
			});
			if (RehireDiscountActive) {
                int[] rehireDiscounts = GetRehireDiscounts();
                // Discounts align to the end of the list, e.g. 4 options and discounts [0,10,25]
                // give startIndex 1: option 1 gets 0 and is skipped, option 2 gets 10% and option
                // 3 gets 25%. With more discounts than options, startIndex clamps to 0 and only
                // the first result.Length discounts are used.
                int startIndex = result.Length - rehireDiscounts.Length;
                      
                if (startIndex < 0) {
                    startIndex = 0;               
                }

                for (int i = startIndex; i < result.Length; i++)
                {
                    // A zero or negative percentage leaves the option at full price and in its
                    // normal state.
                    if (rehireDiscounts[i - startIndex] > 0)                   
                    {
                        HirableForagerHireOption realHireOption = result[i];
                        realHireOption.State = HirableForagerHireOptionState.DiscountRehire;
                        realHireOption.OldCost = realHireOption.Cost;
    
                        // Rounded up, e.g. cost 45 with a 10% discount gives 45 * 0.9 = 40.5,
                        // which becomes 41; OldCost keeps 45 for display.
                        realHireOption.Cost = Mathf.CeilToInt (realHireOption.Cost * (1 - (rehireDiscounts[i - startIndex] / 100f)));
                        realHireOption.Discount = rehireDiscounts[i - startIndex];                       
                    }  
                }
			}
			return result;
		}
	}

	public HirableForagerGatherOption[] GetGatherOptions() {
		// Quantities exist only from SearchComplete until leaving GatherComplete, so outside that
		// window there are no options.
		if (_searchItemQuantities == null) {
			SVDebugLog.SplunkLog("HirableForager.GetCollectOptions _searchItemQuantities=null");
			return null;
		}
		ProtoInventoryItem searchItem = GetSearchItem();
		HirableForagerGatherOption[] result = new HirableForagerGatherOption[_searchItemQuantities.Length];
		for (int i = 0; i < result.Length; i++) {
			int quantity = _searchItemQuantities[i];
			int buffedsoftprice = BoostManager.ApplyBoost(searchItem.maxSeafaringPrice,
			                                              BoostModifierType.BonusSellCoins, searchItem.id);
			// Truncated toward zero, e.g. quantity 5, boosted price 12 and a 20% loot discount
			// give 5 * 12 * 0.8 = 48. Gather(int) repeats this formula and must stay in step with
			// it.
			int cost = (int)(quantity * buffedsoftprice * (1f-(ProtoData.lootPriceDiscountPct/100f)));
            result[i] = new HirableForagerGatherOption(_searchItemQuantities[i], cost, searchItem.id);
		}
		return result;
	}

	/// <summary>
	/// Lists every inventory item the player can search for: unlocked at the current level, shown
	/// in storage, with a positive max price and not blacklisted by the prototype. Each entry
	/// carries the player's current stored count. Returns null when no level manager exists.
	/// </summary>
	public HirableForagerSearchOption[] GetSearchOptions() {
		SVLevelManager levelManager = SVLevelManager.Instance;
		if (levelManager == null) {
			return null;
		}
		List<HirableForagerSearchOption> result = new List<HirableForagerSearchOption>();

		Dictionary<string, ProtoInventoryItem> protoItems = SVProtoDatabase.GetDataByType<ProtoInventoryItem>(true);
		foreach (KeyValuePair<string, ProtoInventoryItem> idProtoPair in protoItems) {
			if (idProtoPair.Value.levelUnlock <= levelManager.Level &&
			    idProtoPair.Value.showInStorage &&
			    idProtoPair.Value.maxSeafaringPrice > 0 &&
			    System.Array.IndexOf(ProtoData.blacklistedParts, idProtoPair.Key) < 0) {
				int quantity = FarmStorageManager.Instance.GetItemCount(FarmStorageType.All, idProtoPair.Key);
				result.Add(new HirableForagerSearchOption(quantity, false, idProtoPair.Key));
			}
		}
		// Sorted by ascending stored count, so items the player holds fewest of come first.
		result.Sort(delegate(HirableForagerSearchOption a, HirableForagerSearchOption b) {
			return a.Quantity - b.Quantity;
		});
		return result.ToArray();
	}

	public Range<int>[] GetLootOptions() {
		// Returns the prototype's own array; GenerateSearchItemQuantities rolls one quantity per
		// range.
		return ProtoData.lootOptions;
	}

	public int[] GetSearchItemQuantities() {
		return _searchItemQuantities;
	}
    
	public long GetSearchDurationSeconds() {
		return SEARCH_DURATION_SECONDS;
	}

	public long GetGatherDurationSeconds() {
		return GATHER_DURATION_SECONDS;
	}

	public long GetCooldownDurationSeconds() {
		return ProtoData.cooldownDuration;
	}

	public long GetRehireDiscountDurationSeconds() {
		return REHIRE_DISCOUNT_DURATION_SECONDS;
	}
	 
	public ProtoInventoryItem GetSearchItem() {
		// Resolves the current _searchItem id to its prototype.
		return SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_searchItem);
	}
    
    
	#endregion
    
	#region Serialization
	protected const string STATE_NAME = "State";
	protected const string HIRE_END_TIMESTAMP_NAME = "HireEndTimestamp";
	protected const string SEARCH_ITEM_NAME = "SearchItem";
	protected const string SEARCH_ITEM_QUANTITIES_NAME = "SearchItemQuantities";
	protected const string STATE_END_TIMESTAMP_NAME = "StateEndTimestamp";
	protected const string USED_TRIAL_NAME = "UsedTrial";
	protected const string REHIRE_DISCOUNT_SHOWN = "RehireDiscountShown";
	protected const string REHIRE_DISCOUNT_END_TIMESTAMP = "RehireDiscountEndTimestamp";
	protected const string PERFORMED_REAL_HIRE = "PerformedRealHire";
	protected const string COLLECT_ITEM_QUANTITY = "CollectItemQuantity";
	protected const string COOLDOWN_END_TIMESTAMP_NAME = "CooldownEndTimestamp";

	/// <summary>
	/// The state is written as a uint, and the timestamps are written raw, so long.MaxValue
	/// persists as no deadline. Quantities are written only when they exist, so a load without that
	/// key keeps the in-memory value.
	/// </summary>
	public BlobSaveDictionary GetBlobDataToSave() {
		BlobSaveDictionary blobData = new BlobSaveDictionary();
		blobData.Add(SEARCH_ITEM_NAME, _searchItem);
		if (_searchItemQuantities != null) {
			blobData.Add(SEARCH_ITEM_QUANTITIES_NAME, new BlobSaveList(_searchItemQuantities.GetEnumerator(), true));
		}
		blobData.Add(USED_TRIAL_NAME, _usedTrialHire);
		blobData.Add(REHIRE_DISCOUNT_SHOWN, _rehireDiscountShown);
		blobData.Add(PERFORMED_REAL_HIRE, _performedRealHire);
		blobData.Add(REHIRE_DISCOUNT_END_TIMESTAMP, _rehireDiscountEndTimestampTimer.GetTimestamp());
		blobData.Add(COLLECT_ITEM_QUANTITY, _collectItemQuantity);
		blobData.Add(STATE_NAME, (uint) State);
		blobData.Add(STATE_END_TIMESTAMP_NAME, _stateEndTimestampTimer.GetTimestamp());
		blobData.Add(COOLDOWN_END_TIMESTAMP_NAME, _cooldownEndTimestampTimer.GetTimestamp());
		blobData.Add(HIRE_END_TIMESTAMP_NAME, _hireEndTimestampTimer.GetTimestamp());
		return blobData;
	}

	public void RestoreFromBlobData(Dictionary<string, object> blobData) {
		// Each key falls back to the current value when missing, so a partial blob changes only
		// what it contains.
		_searchItem = WellezoUtil.GetOrDefault(blobData, SEARCH_ITEM_NAME, _searchItem);
		List<int> searchItemQuantities = WellezoUtil.GetList<int>(blobData, SEARCH_ITEM_QUANTITIES_NAME);
		if (searchItemQuantities != null) {
			_searchItemQuantities = new int[searchItemQuantities.Count];
			searchItemQuantities.CopyTo(_searchItemQuantities);
		}
		// Uses the setter, which also requests another save.
		SetUsedTrialHire(WellezoUtil.GetOrDefault(blobData, USED_TRIAL_NAME, _usedTrialHire));
		_rehireDiscountShown = WellezoUtil.GetOrDefault(blobData, REHIRE_DISCOUNT_SHOWN, _rehireDiscountShown);
		_performedRealHire = WellezoUtil.GetOrDefault(blobData, PERFORMED_REAL_HIRE, _performedRealHire);
		SetRehireDiscountEndTimestamp(WellezoUtil.GetOrDefault(blobData, REHIRE_DISCOUNT_END_TIMESTAMP, _rehireDiscountEndTimestampTimer.GetTimestamp()));
		_collectItemQuantity = WellezoUtil.GetOrDefault(blobData, COLLECT_ITEM_QUANTITY, _collectItemQuantity);
		HirableForagerState blobState = (HirableForagerState) WellezoUtil.GetOrDefault(blobData, STATE_NAME, (uint) _state);
		// A saved search item that no longer resolves cannot continue a search or gather, so those
		// four states fall back to ReadyToSearch; other states keep their saved value and only
		// log.
		if (!string.IsNullOrEmpty(_searchItem)) {
			ProtoInventoryItem searchItem = ItemManager.Instance.GetItem(_searchItem);
			if (searchItem == null) {
				switch (blobState) {
				case HirableForagerState.Searching:
				case HirableForagerState.SearchComplete:
				case HirableForagerState.Gathering:
				case HirableForagerState.GatherComplete:
					SVDebugLog.SplunkLog("HirableForager.RestoreFromBlobData _searchItem="+_searchItem+" doesn't exist.  blobState="+blobState+" NewState="+HirableForagerState.ReadyToSearch);
					blobState = HirableForagerState.ReadyToSearch;
					break;
				default:
					SVDebugLog.SplunkLog("HirableForager.RestoreFromBlobData _searchItem="+_searchItem+" doesn't exist.  State="+State+" NOT CHANGING STATE");
					break;
				}
			}
		}
		// The state must be set before the timestamps, because SetState overwrites them (entering
		// Searching sets both state and cooldown ends to now plus a duration); the saved
		// timestamps then replace those values. Passing false stops a restored Cooldown from
		// ending at once on the pre-restore cooldown timer. Quantities were restored earlier, so
		// entering SearchComplete keeps the saved roll instead of generating a new one.
		SetState(blobState, false);
		SetStateEndTimestamp(WellezoUtil.GetOrDefault(blobData, STATE_END_TIMESTAMP_NAME, _stateEndTimestampTimer.GetTimestamp()));
		SetCooldownEndTimestamp(WellezoUtil.GetOrDefault(blobData, COOLDOWN_END_TIMESTAMP_NAME, _cooldownEndTimestampTimer.GetTimestamp()));
		SetHireEndTimestamp(WellezoUtil.GetOrDefault(blobData, HIRE_END_TIMESTAMP_NAME, _hireEndTimestampTimer.GetTimestamp()));
	}
	#endregion
    
	#region User Variables
	protected HirableForagerState _state;
	protected TimestampTimer _hireEndTimestampTimer;
    
	protected string _searchItem;
	/// <summary>
	/// Set on entering SearchComplete when null, and cleared on entering ReadyToHire,
	/// ReadyToSearch, Searching or Cooldown.
	/// </summary>
	protected int[] _searchItemQuantities;
	/// <summary>
	/// Drives OnStateEnd, which advances Searching and Gathering to their completed states.
	/// </summary>
	protected TimestampTimer _stateEndTimestampTimer; // When state is Searching or Gather
	protected bool _usedTrialHire;
	/// <summary>
	/// Lets the rehire discount window open at most once per paid hire; PerformHire resets it.
	/// </summary>
	protected bool _rehireDiscountShown;
	protected TimestampTimer _rehireDiscountEndTimestampTimer;
	/// <summary>
	/// Set by the first paid hire; rehire discounts are never offered after only the trial.
	/// </summary>
	protected bool _performedRealHire = false;
	/// <summary>
	/// Quantity bought in Gather and granted to storage by Collect.
	/// </summary>
	protected int _collectItemQuantity;
	/// <summary>
	/// Started when Searching begins, so it also runs through gathering and collecting.
	/// </summary>
	protected TimestampTimer _cooldownEndTimestampTimer; // When state is Cooldown
	#endregion
    
	#region Gameplay
	/*
     * Unity Objecs
     */
	public GameObject HeadPickPrefab;
	public Transform HeadPickTarget;
	public GameObject ShellPickPrefab;
	public Transform ShellPickTarget;
	/// <summary>
	/// At most one pick exists, since both Create methods destroy the previous one first.
	/// </summary>
	protected SVGuitarPick _pick;
    
	public HirableForagerState State { get { return _state; } }
	public long HireEndTimestamp { get { return _hireEndTimestampTimer.GetTimestamp(); } }
	public long StateEndTimestamp { get { return _stateEndTimestampTimer.GetTimestamp(); } }
	public long CooldownEndTimestap { get { return _cooldownEndTimestampTimer.GetTimestamp(); } }
	public long RehireDiscountEndTimestamp { get { return _rehireDiscountEndTimestampTimer.GetTimestamp(); } }
	public bool UsedTrialHire { get { return _usedTrialHire; } }
	public bool RehireDiscountActive { get {
			// True while the discount timer is running; GetHireOptions applies discounts only
			// then.
			if (_rehireDiscountEndTimestampTimer.IsActive()) {
				return true;
			} else {
				return false;
			}
		} }
	public bool IsLevelLocked { get {
			// Locked while the player's level is below the prototype's levelLock; HandleTap shows
			// the lock dialog instead of acting.
			if (SVLevelManager.Instance.Level < ProtoData.levelLock) {
				return true;
			} else {
				return false;
			}
		} }


	/*
     * Hiring
     */
	public void HireTrial() {
		// Allowed only once, from ReadyToHire; the trial flag is set before PerformHire, which
		// saves it.
		if (_state != HirableForagerState.ReadyToHire) {
			SVDebugLog.SplunkLog("HirableForager.HireTrial _state="+_state+"!="+HirableForagerState.ReadyToHire);
			return;
		}
		if (_usedTrialHire != false) {
			SVDebugLog.SplunkLog("HirableForager.HireTrial _usedTrialHire="+_usedTrialHire+"!="+false);
			return;
		}
		StatManager.Instance.TrackCount("game_actions", "premium_help", "free_trial", "accept", 1);
		_usedTrialHire = true;
		PerformHire(GetTrialDuration(), true);
	}

	public void Hire(int optionIndex) {
		// Rebuilds the option list, so optionIndex must come from a list built under the same
		// trial and discount conditions.
		HirableForagerHireOption[] hireOptions = GetHireOptions();
		HirableForagerHireOption option = hireOptions[optionIndex];
		Hire(option);
	}

	/// <summary>
	/// Charges option.Cost in the hard currency and starts the hire only in the purchase success
	/// callback. Nothing happens when there is no player instance.
	/// </summary>
	public void Hire(HirableForagerHireOption option) {
		if (_state != HirableForagerState.ReadyToHire) {
			SVDebugLog.SplunkLog("HirableForager.Hire _state="+_state+"!="+HirableForagerState.ReadyToHire);
			return;
		}
		if (option == null) {
			SVDebugLog.SplunkLog("HirableForager.Hire option=null");
			return;
		}
		if (SVPlayer.Instance != null) {
			InventoryHelper.BuyFlow((string) SVProtoDatabase.GetSetting("HardCostCurrency"), 
			                        option.Cost, 
			                        InventoryHelper.Currency,
                                    delegate() {
                StatManager.Instance.TrackCount("game_actions", "premium_help", "buy", option.DurationSeconds.ToString(), option.Cost.ToString(), 1);
                StatManager.Instance.TrackEconomy(
                    option.Cost,
                    (string) SVProtoDatabase.GetSetting("HardCostCurrency"),
                    "outflow",
                    "premium_help",
                    option.DurationSeconds.ToString(),
                    null, null);
                // Tracking runs before the hire so the recorded cost and duration are those of the
                // purchased option.
                PerformHire(option.DurationSeconds, false);
            },"HirableForager.Hire","HirableForager.Hire");
		}
	}

	/// <summary>
	/// Sets the hire end to now plus the duration and moves to ReadyToSearch; when that timer
	/// fires, OnHireEnd returns the forager to ReadyToHire from any state.
	/// </summary>
	protected void PerformHire(long durationSeconds, bool trial) {
		// A paid hire re-arms the rehire discount so it can be offered once after this hire ends;
		// a trial leaves both flags untouched.
		if (!trial) {
			_performedRealHire = true;
			_rehireDiscountShown = false;
		}
		SetHireEndTimestamp(SVTime.CurrentUnix() + durationSeconds);
		SetState(HirableForagerState.ReadyToSearch);
		SVGameManager.RequestSaveUserBlob();
	}
    
    public void TryStartRehireTimer() {
        // Same conditions as StartRehireTimer but returns silently, for callers that probe without
        // wanting a log entry.
        if (_state != HirableForagerState.ReadyToHire || _performedRealHire == false || _rehireDiscountShown == true) {
            return;
        }
        StartRehireTimer();
    }

	/// <summary>
	/// Opens the 15 minute (900 second) discount window once per paid hire, only while waiting to
	/// be hired again.
	/// </summary>
	public void StartRehireTimer() {
		if (_state != HirableForagerState.ReadyToHire) {
			SVDebugLog.SplunkLog("HirableForagerState.StartRehireTimer _state="+_state+"!="+HirableForagerState.ReadyToHire);
			return;
		}
		if (_performedRealHire == false) {
			SVDebugLog.SplunkLog("HirableForagerState.StartRehireTimer _performedRealHire=false");
			return;
		}
		if (_rehireDiscountShown != false) {
			SVDebugLog.SplunkLog("HirableForagerState.StartRehireTimer _rehireDiscountShown=true");
			return;
		}
		// Marked before the timer starts so a second call cannot restart the window.
		_rehireDiscountShown = true;
		SetRehireDiscountEndTimestamp(SVTime.CurrentUnix() + GetRehireDiscountDurationSeconds());
		SVGameManager.RequestSaveUserBlob();
	}

	public void SearchFor(string newSearchItem) {
		if (_state != HirableForagerState.ReadyToSearch) {
			SVDebugLog.SplunkLog("HirableForager.SearchFor _state="+_state+"!="+HirableForagerState.ReadyToSearch);
			return;
		}
		// The id is stored without validation; RestoreFromBlobData handles ids that later fail to
		// resolve.
		_searchItem = newSearchItem;
		// Entering Searching starts both the search timer and the cooldown clock.
		SetState(HirableForagerState.Searching);
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// Rolls one quantity per loot range, bounds included, e.g. ranges 1..3 and 4..6 could give
	/// [2,5]. Only runs in SearchComplete.
	/// </summary>
	protected void GenerateSearchItemQuantities() {
		if (_state != HirableForagerState.SearchComplete) {
			SVDebugLog.SplunkLog("HirableForager.GenerateSearchItemQuantities _state="+_state+"!="+HirableForagerState.SearchComplete);
			return;
		}

		Range<int>[] lootOptions = GetLootOptions();
		_searchItemQuantities = new int[lootOptions.Length];
		for (int i = 0; i < _searchItemQuantities.Length; i++) {
			Range<int> lootOption = lootOptions[i];
			_searchItemQuantities[i] = RangeUtil.GetRandomInclusive (lootOption);
		}
		SVGameManager.RequestSaveUserBlob();
	}

	protected void ClearSearchItemQuantities() {
		_searchItemQuantities = null;
		SVGameManager.RequestSaveUserBlob();
	}
	
	protected void UpdateCooldownDoneLocalNotification() {
		// A long.MaxValue cooldown end means no cooldown, so the notification is removed;
		// otherwise it is scheduled for the cooldown end timestamp.
		if (_cooldownEndTimestampTimer.GetTimestamp() == long.MaxValue) {
			LocalNotificationManager.Instance.RemoveLocalNotification(COOLDOWN_DONE_NOTIF_PREFIX + ProtoData.id);
		} else {
			string message =  ZLoc.T("App", ProtoData.cooldownDoneLocalNotifKey, null);
			LocalNotif local = new LocalNotif(
				COOLDOWN_DONE_NOTIF_PREFIX + ProtoData.id,
				Zstd.LocalNotificationType.NOTIFY_TYPE_TIMER_FEATURE_READY,
				message,
				_cooldownEndTimestampTimer.GetTimestamp(),
				"timer_feature_ready",
				"shelly",
				null,
				null,
				null
                ); 
			LocalNotificationManager.Instance.SetLocalNotification(local);
		}
	}

	/*
     * Picks
     */
	public void CreateHeadPick() {
		// Replaces any existing pick with a head pick showing the search item's icon; tapping it
		// routes to HandleTap.
		DestroyPick();
		ProtoInventoryItem searchItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_searchItem);
		_pick = SVGuitarPickManager.Instance.SpawnPick(0, 0L, HeadPickTarget, 0f, searchItem.icon, HeadPickPrefab);
		_pick.ClickHandler += HandleTap;
	}

	public void CreateShellPick() {
		// Same as the head pick but anchored at the shell target, used once gathering completes.
		DestroyPick();
		ProtoInventoryItem searchItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_searchItem);
		_pick = SVGuitarPickManager.Instance.SpawnPick(0, 0L, ShellPickTarget, 0f, searchItem.icon, ShellPickPrefab);
		_pick.ClickHandler += HandleTap;
	}

	public void DestroyPick() {
		if (_pick != null) {
			Destroy(_pick.gameObject);
			_pick = null;
		}
	}

	/*
     * State
     */
	public void SetState(HirableForagerState newState, bool performEndCooldownCheck = true) {
		// Re-entering the current state does nothing, not even the NewState event, so per-state
		// side effects run only on real changes.
		if (_state == newState) {
			return;
		}
		HirableForagerState lastState = _state;
		_state = newState;
		switch (_state) {
		// Hire ended, so every deadline is cleared and the pick and quantities are dropped.
		case HirableForagerState.ReadyToHire:
			SetHireEndTimestamp(long.MaxValue);
			SetCooldownEndTimestamp(long.MaxValue);
			SetStateEndTimestamp(long.MaxValue);
			DestroyPick();
			ClearSearchItemQuantities();
			break;
		case HirableForagerState.ReadyToSearch:
			// Leaves the hire end timestamp alone, since the hire is still running.
			SetCooldownEndTimestamp(long.MaxValue);
			SetStateEndTimestamp(long.MaxValue);
			DestroyPick();
			ClearSearchItemQuantities();
			break;
		case HirableForagerState.Searching:
			// The cooldown is measured from the start of the search, e.g. a 7200 second cooldown
			// starting at time t ends at t + 7200, however long gathering and collecting take.
			SetCooldownEndTimestamp(SVTime.CurrentUnix() + GetCooldownDurationSeconds());
			SetStateEndTimestamp(SVTime.CurrentUnix() + GetSearchDurationSeconds());
			DestroyPick();
			ClearSearchItemQuantities();
			break;
		case HirableForagerState.SearchComplete:
			SetStateEndTimestamp(long.MaxValue);
			// Keeps existing quantities, so a restored SearchComplete shows the saved roll rather
			// than a new one.
			if (_searchItemQuantities == null) {
				GenerateSearchItemQuantities();
			}
			CreateHeadPick();
			break;
		case HirableForagerState.Gathering:
			SetStateEndTimestamp(SVTime.CurrentUnix() + GetGatherDurationSeconds());
			DestroyPick();
			break;
		case HirableForagerState.GatherComplete:
			SetStateEndTimestamp(long.MaxValue);
			CreateShellPick();
			break;
		// The cooldown timestamp is not reset here; it keeps the deadline set when searching
		// began.
		case HirableForagerState.Cooldown:
			DestroyPick();
			ClearSearchItemQuantities();
			break;
		}
		RaiseNewState(_state, lastState);
		// When the cooldown has already run out by the time Collect enters Cooldown, the forager
		// moves straight on to ReadyToSearch instead of waiting for a timer.
		if (performEndCooldownCheck && _state == HirableForagerState.Cooldown && !_cooldownEndTimestampTimer.IsActive()) {
			OnCooldownEnd(_cooldownEndTimestampTimer);
		}
	}

	public void SetUsedTrialHire(bool newUsedTrialHire) {
		// Also requests a save so the trial flag persists.
		_usedTrialHire = newUsedTrialHire;
		SVGameManager.RequestSaveUserBlob();
	}

	public void SetRehireDiscountShown(bool newRehireDiscountShown) {
		_rehireDiscountShown = newRehireDiscountShown;
		SVGameManager.RequestSaveUserBlob();
	}

	public void SetHireEndTimestamp(long newHireEndTimestamp) {
		_hireEndTimestampTimer.SetTimestamp(newHireEndTimestamp);
	}

	public void SetStateEndTimestamp(long newStateEndTimestamp) {
		_stateEndTimestampTimer.SetTimestamp(newStateEndTimestamp);
	}

	public void SetCooldownEndTimestamp(long newCooldownEndTimestamp) {
		// Every cooldown change reschedules or removes the local notification to match.
		_cooldownEndTimestampTimer.SetTimestamp(newCooldownEndTimestamp);
		UpdateCooldownDoneLocalNotification();
	}

	public void SetRehireDiscountEndTimestamp(long newRehireDiscountEndTimestamp) {
		_rehireDiscountEndTimestampTimer.SetTimestamp(newRehireDiscountEndTimestamp);
	}

	/*
     * Timers
     */
	private void OnHireEnd(TimestampTimer timestampTimer) {
		// The hire has ended, so the forager returns to ReadyToHire whatever it was doing.
		SetState(HirableForagerState.ReadyToHire);
	}

	private void OnStateEnd(TimestampTimer timestampTimer) {
		// Advances timed states to their completed states; states without a state timer are
		// ignored.
		switch (_state) {
		case HirableForagerState.Searching:
			SetState(HirableForagerState.SearchComplete);
			break;
		case HirableForagerState.Gathering:
			SetState(HirableForagerState.GatherComplete);
			break;
		case HirableForagerState.Cooldown:
			SetState(HirableForagerState.ReadyToSearch);
			break;
		}
	}

	private void OnRehireDiscountEnd(TimestampTimer timestampTimer) {
		RaiseRehireDiscountExpired();
	}

	private void OnCooldownEnd(TimestampTimer timestampTimer) {
		// Only leaves Cooldown; in other states it refreshes the notification.
		if (_state == HirableForagerState.Cooldown) {
			SetState(HirableForagerState.ReadyToSearch);
		}
		UpdateCooldownDoneLocalNotification();
	}

	/*
     * Input
     */
	public void HandleTap() {
		// Every tap on the forager or its picks comes here. The level lock comes first, timed
		// states ignore taps, a finished gather is collected directly, and every other state opens
		// the forager dialog.
		if (IsLevelLocked) {
			GenericLockedPanel.SpawnGenericLockedDialog(ProtoData.levelLock,
			                                            ProtoData.levelLockedTitleKey,
			                                            UNLOCK_AT_LEVEL_KEY,
			                                            ProtoData.levelLockedDescriptionKey,
			                                            ProtoData.levelLockedIconType,
			                                            false, false, string.Empty, -1L, false);
			return;
		}
		if (State == HirableForagerState.Searching || State == HirableForagerState.Gathering) {
			return;
		}
		if (State == HirableForagerState.GatherComplete) {
			Collect();
			return;
		}
		HirableForagerDialog dialog = SVUIManager.Instance.OpenCustomDialog<HirableForagerDialog>();
		dialog.Initialize(null, this);
	}
	#endregion
}
