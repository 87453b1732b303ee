/*
 * Tracks timed or item-backed boosts and applies their effects to game values in a fixed order.
 * Boosts start from explicit calls, from a remote schedule refreshed about once a minute, from
 * restored saves once loot tables exist, and from consumable items entering the currency
 * inventory. Update removes boosts that ran out of time, items or requirements, then starts
 * scheduled boosts whose window is open. ActivateBoost keeps _activeBoosts free of conflicts and
 * sorted by applyOrder. The ApplyBoost family then feeds a value through that list, one boost
 * after another, optionally recording each boost's contribution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

public class BoostManager : MonoBehaviour, IUserBlobCallbacks2
{
  /// <summary>
  /// Set only by the constructor when the exact type is BoostManager, so a subclass instance never
  /// replaces it; most static helpers return a neutral result while it is null.
  /// </summary>
  public static BoostManager Instance;
  /// <summary>
  /// Raised after a boost is added to the active list, sorted and activated.
  /// </summary>
  public static event Action<Boost> OnBoostActivated;
  /// <summary>
  /// Raised on every removal through CleanupBoost, which includes cancellation by a conflicting
  /// boost and DeactivateBoost, not only running out of time.
  /// </summary>
  public static event Action<Boost> OnBoostExpired;

  /// <summary>
  /// Item ids that back at least one boost, rebuilt in Start; ResourceChangedCallback uses it to
  /// ignore currency changes that cannot start a boost.
  /// </summary>
  protected HashSet<string> consumableItems = new HashSet<string>();

  public delegate void TendAllHandler(string boostId, string itemId);
  public static event TendAllHandler BoostTendAll;

  public const string HAS_ACTIVATED_BOOST_KEY_PREFIX = "HAS_ACTIVATED_BOOST_";
  const char SCHEDULE_DELIMETER = ';';
  /// <summary>
  /// Runtime list whose entries have the form id;start or id;start;minutes, parsed by
  /// RefreshScheduledBoostList.
  /// </summary>
  const string ZRT_SCHEDULED_BOOSTS = "ScheduledBoosts";
  const string BOOST_USAGE_COUNT_FLAG = "UsedBoostCount";
  const int ZRT_UPDATE_INTERVAL_SECONDS = 60;

  Dictionary<string, ProtoBoost> _boostData;

  /// <summary>
  /// Starting at zero makes the first Update refresh the schedule at once.
  /// </summary>
  long _lastZRTUpdateTime = 0L;

  /// <summary>
  /// The first active Weather boost in applyOrder, or null when none is running.
  /// </summary>
  public Boost ActiveBoost
  {
    get
    {
      List<Boost> activeBoosts = GetActiveBoostsByCategory(BoostCategory.Weather);
      return activeBoosts.Count > 0
        ? activeBoosts[0]
        : null;
    }
  }

  public List<Boost> ActiveBoosts
  {
    get
    {
      return _activeBoosts;
    }
  }

  public static void RaiseTendAll(string boostId, string itemId)
  {
    if (BoostTendAll != null)
    {
      BoostTendAll(boostId, itemId);
    }
  }

  public BoostManager()
  {
    // The exact-type check keeps a derived manager from taking over the shared Instance.
    if (GetType() == typeof(BoostManager))
    {
      Instance = this;
    }
  }

  public void Awake()
  {
    // Registers the expression functions before other components can evaluate expressions that
    // call them.
    ProtoExpressionInit();
    SVGameManager.Instance.RegisterComponentForUserBlob(this);
    LootTableManager.LootTablesGenerated += OnLootTablesGenerated;
    SVEngineNotifications.ResourceChanged += this.ResourceChangedCallback;
  }

  public void OnDestroy()
  {
    LootTableManager.LootTablesGenerated -= OnLootTablesGenerated;
    SVEngineNotifications.ResourceChanged -= this.ResourceChangedCallback;
  }

  public void Start()
  {
    // Cleared first so a repeated Start does not keep ids from an earlier proto set.
    consumableItems.Clear();

    _boostData = SVProtoDatabase.GetDataByType<ProtoBoost>(true);
    foreach (KeyValuePair<string, ProtoBoost> boost in _boostData)
    {
      if (string.IsNullOrEmpty(boost.Value.consumableItemId))
      {
        continue;
      }
      consumableItems.Add(boost.Value.consumableItemId);
    }

    // This boost is activated on every Start; since a boost is incompatible with itself, any saved
    // copy already active would be replaced.
    ActivateBoost("AsymPartDrop_boost");
  }

  /// <summary>
  /// Boosts parsed from the remote schedule, sorted by start time; Update starts each one whose
  /// window is open.
  /// </summary>
  List<Boost> scheduledBoosts = new List<Boost>(0);
  List<Boost> _activeBoosts = new List<Boost>(0);
  /// <summary>
  /// Boosts restored from the save, held until loot tables are generated.
  /// </summary>
  List<Boost> _loadedBoosts = new List<Boost>(0);

  public void Update()
  {
    // Boosts neither expire nor start while visiting.
    if (SVGameManager.VisitMode)
    {
      return;
    }

    // Remove expired boosts.
    if (_activeBoosts.Count > 0)
    {
      // Expired boosts are gathered first and removed afterwards, because CleanupBoost removes
      // from _activeBoosts and would shift the indices this loop walks.
      List<Boost> boostsToCleanup = null;

      for (int i = 0; i < _activeBoosts.Count; i++)
      {
        Boost boost = _activeBoosts[i];
        if (boost == null)
        {
          continue;
        }

        // Three ways to end: a timed boost (duration zero or more) whose time is used up; an
        // untimed boost backed by an item whose count has reached zero; or a boost whose
        // requirements no longer hold.
        if (((boost.duration >= 0) && (boost.GetRemainingDuration() <= 0)) ||
            ((boost.duration <= 0)
              && !string.IsNullOrEmpty(boost.Data.consumableItemId)
              && (GetConsumableCount(boost.Data) <= 0)) ||
            (!boost.Data.AreRequirementsMet()))
        {
          // Out of time or lacking consumables.
          if (boostsToCleanup == null)
            boostsToCleanup = new List<Boost>(1);

          boostsToCleanup.Add(boost);
        }
      }

      if (boostsToCleanup != null)
      {
        for (int i = 0; i < boostsToCleanup.Count; i++)
        {
          Boost boost = boostsToCleanup[i];
          CleanupBoost(boost);
        }
      }
    }

    long currentTime = SVTime.CurrentUnix();
    // Throttles the schedule refresh to once every 60 seconds of Unix time.
    if (currentTime > _lastZRTUpdateTime + ZRT_UPDATE_INTERVAL_SECONDS)
    {
      _lastZRTUpdateTime = currentTime;
      RefreshScheduledBoostList();
    }

    foreach (Boost boost in scheduledBoosts)
    {
      bool bConflictFound = false;
      foreach (Boost activeBoost in _activeBoosts)
      {
        // IsCompatible is false for two boosts with the same id, so a scheduled boost that is
        // already running counts as a conflict and is not activated again.
        if (IsCompatible(activeBoost.Data, boost.Data) == false)
        {
          bConflictFound = true;
        }
      }

      if (bConflictFound == true)
      {
        continue;
      }

      // Skips scheduled boosts whose window has not opened yet or has already closed.
      if (boost.IsActive() == false)
      {
        continue;
      }

      ActivateBoost(boost);
    }
  }

  private void OnLootTablesGenerated()
  {
    //add any received boosts from user blob into loot tables now
    foreach (Boost loadedBoost in _loadedBoosts)
    {
      // A restored boost comes back only if its proto is unlimited (negative duration) or it still
      // has time left; the list is cleared either way, so expired ones are dropped.
      if (loadedBoost != null &&
        (loadedBoost.Data.duration < 0 || loadedBoost.GetRemainingDuration() > 0))
      {
        ActivateBoost(loadedBoost);
      }
    }
    _loadedBoosts.Clear();
    // check for any new scheduled boosts
    RefreshScheduledBoostList();
  }

  /// <summary>
  /// Currency gains of boost items are tracked as earned stats and may start the boost through
  /// Boost.Acquire.
  /// </summary>
  void ResourceChangedCallback(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
  {
    // not a consumable != boost
    if (delta <= 0 || amount <= 0 || inventoryName != "currency" || string.IsNullOrEmpty(itemName) ||
        !consumableItems.Contains(itemName))
    {
      return;
    }

    // get all boosts
    List<ProtoBoost> boostsProto = GetAllBoosts();
    // One item can back several boosts; each matching proto is tracked and acquired separately.
    foreach (var protoBoost in boostsProto)
    {
      if (protoBoost.consumableItemId == itemName)
      {
        int duration = protoBoost.duration;

        var item = BoostManager.GetConsumableItem(protoBoost);
        // An item with a self-destruct time reports that lifetime as the duration instead of the
        // proto duration.
        if (item != null && item.selfDestructSeconds > 0)
        {
          // Track the view stat
          StatManager.Instance.TrackCount("hud_clicks", "motd", "power_pin", "view", protoBoost.id, 1);
          // Set the duration to the item duration
          duration = item.selfDestructSeconds;
        }

        // The stat label is the group id and boost id joined by an underscore when a group exists,
        // e.g. group "g" and id "b" give "g_b"; otherwise it is the id alone.
        StatManager.Instance.TrackCount("game_actions",
                                        "power_pin",
                                        (!string.IsNullOrEmpty(protoBoost.groupId) ? protoBoost.groupId + "_" : string.Empty) + protoBoost.id,
                                        "earned",
                                        Convert.ToString(amount),
                                        Convert.ToString(duration),
                                        1);

        // only activate if boost is not already counted
        if (amount >= delta)
        {
          Boost.Acquire(protoBoost);
        }
      }
    }
  }

  static int CompareBoostsApplyOrder(Boost a, Boost b)
  {
    // Ascending applyOrder: with values 3 and 1 the result is 2, so the boost with order 1 sorts
    // first and is applied first.
    return a.Data.applyOrder - b.Data.applyOrder;
  }
  
  public static void ActivateBoost(string id, long startTime = -1, int durationOverride = -1)
  {
    // An unknown id is ignored.
    ProtoBoost protoBoost = SVProtoDatabase.GetDataByTypeAndId<ProtoBoost>(id);
    if (protoBoost == null)
    {
      return;
    }

    ActivateBoost(protoBoost, startTime, durationOverride);
  }

  public static void ActivateBoost(ProtoBoost protoBoost, long startTime = -1, int durationOverride = -1)
  {
    // Without a manager, nothing is activated.
    if (Instance == null)
    {
      return;
    }

    Boost boost = new Boost(
      protoBoost,
      startTime == -1 ? SVTime.CurrentUnix() : startTime,
      false,
      durationOverride);
    // Passing -1 as the start time makes the instance method use the current Unix time.
    Instance.ActivateBoost(protoBoost, startTime, false, durationOverride);
  }

  /// <summary>
  /// Builds the runtime Boost; a start time of -1 means now, and a durationOverride of -1 leaves
  /// the proto duration in force.
  /// </summary>
  void ActivateBoost(ProtoBoost protoBoost, long startTime, bool isScheduled = false, int durationOverride = -1)
  {
    Boost boost = new Boost(
      protoBoost,
      startTime == -1 ? SVTime.CurrentUnix() : startTime,
      isScheduled,
      durationOverride);

    ActivateBoost(boost);
  }

  private void ActivateBoost(Boost boost)
  {
    // Locked boosts are refused before any running boost is cancelled.
    if (boost.Data.IsLocked())
    {
      return;
    }

    List<Boost> incompatibleBoostsToCancel = new List<Boost>(0);
    // Conflicts are collected first and removed afterwards because CleanupBoost changes
    // _activeBoosts. A boost with the same id always conflicts, so activating a boost again
    // replaces the running copy.
    foreach (Boost activeBoost in _activeBoosts)
    {
      if ((activeBoost != null) && (!IsCompatible(boost.Data, activeBoost.Data)))
      {
        // We found new boost that is incompatible, so cancel the old one.
        incompatibleBoostsToCancel.Add(activeBoost);
      }
    }

    foreach (Boost incompatibleBoost in incompatibleBoostsToCancel)
    {
      CleanupBoost(incompatibleBoost);
    }

    _activeBoosts.Add(boost);

    // guarantee proper order
    _activeBoosts.Sort(CompareBoostsApplyOrder);

    boost.Activate();

    // Scheduled boosts do not count as uses and do not use up the first free activation.
    if (!boost.isScheduled)
    {
      if (boost.Data.allowFirstFreeBoost)
      {
        // Counts the use and marks the type as activated, so CanUseForFree will report false for
        // that type from then on.
        InventoryHelper.SetFlag(BOOST_USAGE_COUNT_FLAG, GetUsedBoostCount() + 1);
        InventoryHelper.SetFlag(GetHasActivatedKey(boost.Data.GetTypeId()), 1);
      }
    }

    if (OnBoostActivated != null)
    {
      OnBoostActivated(boost);
    }

    // Any change to the active set is saved.
    SVGameManager.RequestSaveUserBlob();
  }

  public void DeactivateBoost(string id)
  {
    // Gathered first and then removed because CleanupBoost changes _activeBoosts; every active
    // copy with the id is ended.
    List<Boost> boostsToCancel = new List<Boost>(0);
    foreach (Boost activeBoost in _activeBoosts)
    {
      if ((activeBoost != null) && (activeBoost.Data.id == id))
      {
        boostsToCancel.Add(activeBoost);
      }
    }

    foreach (Boost boostToCancel in boostsToCancel)
    {
      CleanupBoost(boostToCancel);
    }
  }

  private void CleanupBoost(Boost boost)
  {
    if (boost == null) return;

    // Deactivates, removes from the active list, notifies listeners, then drops any pending expiry
    // notification.
    boost.Deactivate();
    _activeBoosts.Remove(boost);

    if (OnBoostExpired != null)
    {
      OnBoostExpired(boost);
    }

    CancelLocalNotification(boost);
  }

  private void RefreshScheduledBoostList()
  {
    List<string> newSchedule = SVZRuntime.GetList(ZRT_SCHEDULED_BOOSTS);

    // A missing or empty list returns before clearing, so the previous schedule stays in use.
    if (newSchedule == null || newSchedule.Count == 0)
      return;

    List<string> boostData = newSchedule.Select(x => x.ToString()).ToList();
    scheduledBoosts.Clear();

    if (boostData == null)
      return;

    for (int i = 0; i != boostData.Count; ++i)
    {
      string boost = boostData[i];

      // Discard a trailing empty string -- this can be an artifact of the ZRT API rather
      // than a serious problem.
      if (i == boostData.Count - 1 && string.IsNullOrEmpty(boost))
        continue;

      string[] boostParts = boost.Split(SCHEDULE_DELIMETER);

      //  reject poorly formatted requests
      if (boostParts == null || boostParts.Length < 2)
        continue;

      string boostID = boostParts[0];
      string boostStartString = boostParts[1];

      ProtoBoost boostProto = GetProtoBoostByID(boostID);
      // Reject poorly configured requests
      if (boostProto == null)
        continue;

      long startTime = SVTime.getTimestamp(boostStartString);
      int boostDuration = boostProto.duration;

      // The optional third field is in minutes: "30" becomes 1800 seconds. A value that is zero,
      // negative or fails to parse keeps the proto duration.
      if (boostParts.Length == 3)
      {
        float overrideDurationValue;
        WellezoConvert.TryParseFlexible(boostParts[2], out overrideDurationValue);
        if (overrideDurationValue > 0.0f)
          boostDuration = Mathf.RoundToInt(overrideDurationValue * 60f);
      }

      scheduledBoosts.Add(new Boost(
        boostProto,
        startTime,
        true,
        boostDuration));
    }

    // so we can easily determine when we pop over into a future boost's time block
    scheduledBoosts.Sort(delegate(Boost a, Boost b)
                         {
                           return a.startTime.CompareTo(b.startTime);
                         }
      );
  }

  public BlobSaveDictionary GetBlobDataToSave()
  {
    BlobSaveDictionary membersAndValuesToSave = new BlobSaveDictionary();
    foreach (Boost activeBoost in _activeBoosts)
    {
      // Transient boosts are not saved, so they are lost on reload.
      if (activeBoost.Data.boostCategory == BoostCategory.Transient)
        continue;
      // Keys are read back by RestoreFromBlobData as proto boost ids.
      membersAndValuesToSave.Add(activeBoost.id, activeBoost.GetSaveData());
    }

    return membersAndValuesToSave;
  }

  static private void CancelLocalNotification(Boost boost)
  {
    // Untimed boosts never get a notification, so there is nothing to remove.
    if (boost.duration <= 0 || LocalNotificationManager.Instance == null)
      return;

    string notifKey = "Boost_LocalNotif";
    string notifKeyID = notifKey + "_" + boost.Data.id;
    LocalNotificationManager.Instance.RemoveLocalNotification(notifKeyID);
  }

  /// <summary>
  /// Schedules one warning before a timed boost ends. With two hours left it fires one hour before
  /// the end using the _1h text; with 30 minutes left, 15 minutes before the end using _15m; with
  /// 10 minutes left nothing is scheduled.
  /// </summary>
  static private void ScheduleLocalNotification(Boost boost)
  {
    // do not schedule infinite boosts
    if (boost.duration <= 0)
      return;

    string notifKey = "Boost_LocalNotif";
    string notifKeyID = notifKey + "_" + boost.Data.id;
    // Any earlier notification for this boost is removed first, so at most one stays pending under
    // this key.
    LocalNotificationManager.Instance.RemoveLocalNotification(notifKeyID);

    long notifTime = boost.endTime;
    // finally only check / schedule a notification for boosts with more than 15 minutes remaining
    long oneHourWarning = boost.endTime - (60 * 60);
    long fifteenMinWarning = boost.endTime - (15 * 60);

    long currentTime = SVTime.CurrentUnix();

    if (currentTime < fifteenMinWarning)
    {
      if (currentTime < oneHourWarning)
      {
        notifKey += "_1h";
        notifTime = oneHourWarning;
      }
      else
      {
        notifKey += "_15m";
        notifTime = fifteenMinWarning;
      }

      // A boost-specific text, e.g. the _1h key followed by the boost id, is used when
      // localization defines it; otherwise the generic key is used.
      if (Legacy.Wellezo.Zdk.ZLocalization.ZLoc.Exists("App", notifKey + "_" + boost.Data.id))
      {
        notifKey += "_" + boost.Data.id;
      }

      ProtoInventoryItem item = GetConsumableItem(boost.Data);
      // No notification is set for boosts without a consumable item, because the message needs the
      // item name.
      if (item != null)
      {
        string message = ZLoc.T2("App", notifKey, new object[] { "boostName", item.GetItemName() });

        LocalNotif notif = new LocalNotif(notifKeyID, 1, message, notifTime, "timer_expiring", "boost", boost.Data.id);

        LocalNotificationManager.Instance.SetLocalNotification(notif);
      }
    }
  }

  public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
  {
    if (membersAndValues == null)
      return;

    foreach (KeyValuePair<string, object> kvp in membersAndValues)
    {
      ProtoBoost protoBoost = GetProtoBoostByID(kvp.Key);
      if (protoBoost == null)
        continue;

      // Restored boosts are only staged here; OnLootTablesGenerated decides which ones to
      // activate.
      Boost boost = new Boost(
        protoBoost,
        kvp.Value as Dictionary<string, object>);

      _loadedBoosts.Add(boost);
    }
  }

  public static object ApplyBoostOverride(object valueToBoost, BoostModifierType type, params object[] parameters)
  {
    return ApplyBoostOverrideBreakdown(valueToBoost, type, null, parameters);
  }

  /// <summary>
  /// Passes the value through every active boost in applyOrder. When boostAmounts is given, each
  /// boost gets an entry with only the keys it raised. Example: before {gold:10}, after {gold:15,
  /// xp:2} records {gold:5, xp:2}.
  /// </summary>
  public static object ApplyBoostOverrideBreakdown(
    object valueToBoost,
    BoostModifierType type,
    Dictionary<Boost, Dictionary<string, int>> boostAmounts,
    params object[] parameters
    )
  {
    if (Instance == null)
    {
      return valueToBoost;
    }

    for (int i = 0; i < Instance.ActiveBoosts.Count; ++i)
    {
      Boost activeBoost = Instance.ActiveBoosts[i];

      // Track the valueToBoost before applying the boost so we can remember how
      // much it changed.
      Dictionary<string, int> valueBeforeBoost = null;
      // A snapshot is needed because ApplyBoost may change the dictionary itself rather than
      // return a new one.
      if (boostAmounts != null)
      {
        var inputDict = valueToBoost as Dictionary<string, int>;
        if (inputDict != null)
        {
          valueBeforeBoost = new Dictionary<string, int>(inputDict);
        }
        else
        {
          var inputArr = valueToBoost as KeyValuePair<string, int>[];
          valueBeforeBoost = new Dictionary<string, int>();
          valueBeforeBoost.AddWith(inputArr);
        }
      }

      valueToBoost = activeBoost.ApplyBoost(valueToBoost, type, parameters);

      if (boostAmounts != null)
      {
        // Remember how much this boost affected the value.
        // Only tracks increases.
        var diff = new Dictionary<string, int>();
        var outputDict = valueToBoost as Dictionary<string, int>;
        if (outputDict == null)
        {
          var outputArr = valueToBoost as KeyValuePair<string, int>[];
          outputDict = new Dictionary<string, int>();
          outputDict.AddWith(outputArr);
        }
        if (outputDict != null)
        {
          foreach (var kvp in outputDict)
          {
            int before = 0;
            valueBeforeBoost.TryGetValue(kvp.Key, out before);

            int diffValue = kvp.Value - before;
            if (diffValue > 0)
            {
              diff[kvp.Key] = diffValue;
            }
          }

          // Assignment rather than merge: an earlier entry for the same boost in the caller's
          // dictionary is replaced.
          boostAmounts[activeBoost] = diff;
        }
      }
    }

    return valueToBoost;
  }

  public static int ApplyBoostOverride(List<Boost> boostOverrides, int valueToBoost, BoostModifierType type, params object[] parameters)
  {
    return ApplyBoostOverrideBreakdown(boostOverrides, valueToBoost, type, null, parameters);
  }

  /// <summary>
  /// A null list means the current active boosts. Each boost's net change is passed to AddWith for
  /// that boost, and unchanged steps are skipped. Example: 100 becoming 120 records 20.
  /// </summary>
  public static int ApplyBoostOverrideBreakdown(
    List<Boost> boostOverrides,
    int valueToBoost,
    BoostModifierType type,
    Dictionary<Boost, int> boostAmounts,
    params object[] parameters
    )
  {
    if (Instance == null)
    {
      return valueToBoost;
    }

    if (boostOverrides == null)
    {
      // Falls back to the live list, so the order is the applyOrder sort kept by ActivateBoost.
      boostOverrides = Instance.ActiveBoosts;
    }

    for (int i = 0; i < boostOverrides.Count; ++i)
    {
      Boost boost = boostOverrides[i];
      int preApply = valueToBoost;
      valueToBoost = boost.ApplyBoost(valueToBoost, type, parameters);
      int diff = valueToBoost - preApply;
      if (boostAmounts != null && diff != 0)
        boostAmounts.AddWith(boost, diff);
    }

    return valueToBoost;
  }

  public static float ApplyBoostOverride(List<Boost> boostOverrides, float valueToBoost, BoostModifierType type, params object[] parameters)
  {
    return ApplyBoostOverrideBreakdown(boostOverrides, valueToBoost, type, null, parameters);
  }

  /// <summary>
  /// Same chaining as the int form; only a change that is exactly 0.0 counts as no change.
  /// </summary>
  public static float ApplyBoostOverrideBreakdown(
    List<Boost> boostOverrides,
    float valueToBoost,
    BoostModifierType type,
    Dictionary<Boost, float> boostAmounts,
    params object[] parameters
    )
  {
    if (Instance == null)
    {
      return valueToBoost;
    }

    if (boostOverrides == null)
    {
      boostOverrides = Instance.ActiveBoosts;
    }
    for (int i = 0; i < boostOverrides.Count; ++i)
    {
      Boost boost = boostOverrides[i];
      float preApply = valueToBoost;
      valueToBoost = boost.ApplyBoost(valueToBoost, type, parameters);
      float diff = valueToBoost - preApply;
      if (boostAmounts != null && diff != 0.0f)
        boostAmounts.AddWith(boost, diff);
    }

    return valueToBoost;
  }

  public static string ApplyBoostOverride(List<Boost> boostOverrides, string valueToBoost, BoostModifierType type, params object[] parameters)
  {
    return ApplyBoostOverrideBreakdown(boostOverrides, valueToBoost, type, null, parameters);
  }

  /// <summary>
  /// For strings, the recorded value is the result rather than a difference. If the boost already
  /// has an entry, the new result is appended after an arrow, e.g. "x" then "y" gives "x-&gt;y".
  /// </summary>
  public static string ApplyBoostOverrideBreakdown(List<Boost> boostOverrides, string valueToBoost, BoostModifierType type, Dictionary<Boost, string> boostAmounts, params object[] parameters)
  {
    if (Instance == null)
    {
      return valueToBoost;
    }

    if (boostOverrides == null)
    {
      boostOverrides = Instance.ActiveBoosts;
    }
    for (int i = 0; i < boostOverrides.Count; ++i)
    {
      Boost boost = boostOverrides[i];
      var first = valueToBoost;
      valueToBoost = boost.ApplyBoost(valueToBoost, type, parameters);
      if (boostAmounts != null && first != valueToBoost)
      {
        if (boostAmounts.ContainsKey(boost))
        {
          boostAmounts[boost] = boostAmounts[boost] + "->" + valueToBoost;
        }
        else
        {
          boostAmounts[boost] = valueToBoost;
        }
      }
    }

    return valueToBoost;
  }

  /// <summary>
  /// These wrappers always use the full active list; the Override forms accept a custom list.
  /// </summary>
  public static int ApplyBoost(int valueToBoost, BoostModifierType type, params object[] parameters)
  {
    return ApplyBoostOverride(null, valueToBoost, type, parameters);
  }

  public static int ApplyBoostBreakdown(int valueToBoost, BoostModifierType type, Dictionary<Boost, int> boostAmounts, params object[] parameters)
  {
    return ApplyBoostOverrideBreakdown(null, valueToBoost, type, boostAmounts, parameters);
  }

  public static float ApplyBoost(float valueToBoost, BoostModifierType type, params object[] parameters)
  {
    return ApplyBoostOverride(null, valueToBoost, type, parameters);
  }

  public static float ApplyBoostBreakdown(float valueToBoost, BoostModifierType type, Dictionary<Boost, float> boostAmounts, params object[] parameters)
  {
    return ApplyBoostOverrideBreakdown(null, valueToBoost, type, boostAmounts, parameters);
  }

  public static string ApplyBoost(string valueToBoost, BoostModifierType type, params object[] parameters)
  {
    return ApplyBoostOverride(null, valueToBoost, type, parameters);
  }

  public static string ApplyBoostBreakdown(string valueToBoost, BoostModifierType type, Dictionary<Boost, string> boostAmounts, params object[] parameters)
  {
    return ApplyBoostOverrideBreakdown(null, valueToBoost, type, boostAmounts, parameters);
  }

  /// <summary>
  /// Free only while the type has never been activated through a non-scheduled activation and the
  /// proto allows a first free use.
  /// </summary>
  public static bool CanUseForFree(ProtoBoost protoBoost)
  {
    string typeId = protoBoost.GetTypeId();

    return !HasActivatedType(typeId) &&
            protoBoost.allowFirstFreeBoost;
  }

  public static bool CanActivateBoostWithConsumables(ProtoBoost protoBoost)
  {
    ProtoInventoryItem consumableItem = GetConsumableItem(protoBoost);
    int consumableAmount = GetConsumableAmount(protoBoost);

    // Checks only that an item exists and that a positive amount is configured, not that the
    // player holds enough.
    return consumableItem != null &&
           consumableAmount > 0;
  }

  public static bool HasEnoughConsumablesToActivate(ProtoBoost protoBoost)
  {
    int consumableCount = GetConsumableCount(protoBoost);
    int consumableAmount = GetConsumableAmount(protoBoost);

    // A configured amount of zero never counts as enough, even with items in stock.
    return consumableCount >= consumableAmount && consumableAmount > 0;
  }

  /// <summary>
  /// Matches active boosts whose consumable item id equals the argument and pushes their end time
  /// out by one more duration.
  /// </summary>
  public void AddTimeIfActive(string boostId)
  {
    foreach (Boost b in _activeBoosts)
    {
      if (b.Data.consumableItemId == boostId)
      {
        // duration override
        var duration = b.Data.duration;
        // A negative proto duration means the length comes from the item's self-destruct time, and
        // the item's self-destruct timer is moved to the new end as well.
        if (b.Data.duration < 0)
        {
          ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(b.Data.consumableItemId);
          if (item != null)
          {
            duration = item.selfDestructSeconds;
            SelfDestructingItems.Instance.SetSelfDestructTime(b.Data.consumableItemId, b.endTime + duration);
          }
        }

        b.endTime += duration;

        if (b.Data.mods != null && b.Data.mods.Length > 0)
        {
          foreach (ProtoBoostModifier mod in b.Data.mods)
          {
            // SpawnHero modifiers act on Activate, so the boost is activated again once per such
            // modifier after the extension.
            if (mod.type == BoostModifierType.SpawnHero)
            {
              b.Activate();
            }
          }
        }
      }
    }
  }

  public static int GetConsumableCount(ProtoBoost protoBoost)
  {
    ProtoInventoryItem consumableItem = GetConsumableItem(protoBoost);

    SVInventory inventory = InventoryHelper.Currency;

    // Zero when the currency inventory is missing or the boost has no item, which the Update check
    // treats as out of items.
    if (inventory == null || consumableItem == null)
      return 0;

    return inventory.GetCount(consumableItem.id);
  }

  public static int GetConsumableMaxCount(ProtoBoost protoBoost)
  {
    ProtoInventoryItem consumableItem = GetConsumableItem(protoBoost);

    return consumableItem != null ? consumableItem.maxInventoryCount : 0;
  }

  public static ProtoInventoryItem GetConsumableItem(ProtoBoost protoBoost)
  {
    return string.IsNullOrEmpty(protoBoost.consumableItemId) == false
      ? SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(protoBoost.consumableItemId)
      : null;
  }

  public static int GetConsumableAmount(ProtoBoost protoBoost)
  {
    // Clamps a negative configured amount to zero.
    return protoBoost.consumableAmount <= 0 ? 0 : protoBoost.consumableAmount;
  }

  private static string GetHasActivatedKey(string typeID)
  {
    return HAS_ACTIVATED_BOOST_KEY_PREFIX + typeID;
  }
  
  public static bool HasActivatedType(string typeID)
  {
    return InventoryHelper.GetFlag(GetHasActivatedKey(typeID)) != 0;
  }
  
  /// Activations count every time both free and non-free boosts are activated
  public static int GetUsedBoostCount(string typeID = null)
  {
    // With no type this is the usage counter. With a type it reads the per-type flag, which
    // ActivateBoost sets to 1 instead of incrementing.
    if (string.IsNullOrEmpty(typeID))
    {
      return InventoryHelper.GetFlag(BOOST_USAGE_COUNT_FLAG);
      }
    else
    {
      return InventoryHelper.GetFlag(GetHasActivatedKey(typeID));
    }
  }

  public static ProtoBoost GetProtoBoostByID(string boostID)
  {
    return boostID == null
      ? null
      : SVProtoDatabase.GetDataByTypeAndId<ProtoBoost>(boostID);
  }

  public static List<ProtoBoost> GetAllBoostsByGroup(string groupId)
  {
    List<ProtoBoost> boosts = new List<ProtoBoost>(0);
    foreach (ProtoBoost protoBoost in GetAllBoosts())
    {
      if (protoBoost == null || protoBoost.groupId != groupId)
        continue;

      boosts.Add(protoBoost);
    }

    return boosts;
  }

  public static List<ProtoBoost> GetAllBoosts()
  {
    Dictionary<string, ProtoBoost> boostDict = SVProtoDatabase.GetDataByType<ProtoBoost>(true);
    // A new list is returned each time, so callers may change it freely.
    if (boostDict == null)
      return new List<ProtoBoost>(0);

    return new List<ProtoBoost>(boostDict.Values);
  }

  public static List<ProtoBoost> GetAllBoostsByType(string typeID)
  {
    List<ProtoBoost> boosts = new List<ProtoBoost>(0);
    foreach (ProtoBoost protoBoost in GetAllBoosts())
    {
      if (protoBoost == null || protoBoost.GetTypeId() != typeID)
        continue;

      boosts.Add(protoBoost);
    }

    return boosts;
  }

  /// <summary>
  /// Protos of the type that are either running or affordable. Unlike
  /// HasEnoughConsumablesToActivate, the test needs a positive count, so a proto with an amount of
  /// zero is listed when at least one item is held.
  /// </summary>
  public static List<ProtoBoost> GetAvailableOrActiveBoostsByType(string typeID)
  {
    List<ProtoBoost> boosts = new List<ProtoBoost>(0);
    Dictionary<string, ProtoBoost> allBoosts = SVProtoDatabase.GetDataByType<ProtoBoost>(true);

    HashSet<string> activeBoostIds = new HashSet<string>();
    List<Boost> activeBoostsOfType = GetActiveBoostsByType(typeID);
    foreach (var boost in activeBoostsOfType)
    {
      activeBoostIds.Add(boost.Data.id);
    }

    foreach (var protoBoostPair in allBoosts.Values)
    {
      ProtoBoost protoBoost = protoBoostPair as ProtoBoost;

      if (protoBoost == null || protoBoost.GetTypeId() != typeID)
        continue;

      if (activeBoostIds.Contains(protoBoost.id))
      {
        boosts.Add(protoBoost);
      }
      else
      {
        int consumableCount = GetConsumableCount(protoBoost);
        int consumableAmount = GetConsumableAmount(protoBoost);

        // Example: 2 items held with an amount of 3 fails; 3 held with an amount of 3 passes.
        if (consumableCount >= consumableAmount && consumableCount > 0)
        {
          boosts.Add(protoBoost);
        }
      }
    }

    return boosts;
  }

  public bool IsBoostAvailableOrActive(string id)
  {
    if (Instance == null || !Application.isPlaying)
      return false;

    // Any active entry with the id counts here, without checking IsActive.
    foreach (Boost boost in Instance.ActiveBoosts)
    {
      if (boost != null && boost.Data.id == id)
        return true;
    }

    ProtoBoost protoBoost = SVProtoDatabase.GetDataByTypeAndId<ProtoBoost>(id);

    if (protoBoost == null)
      return false;

    int consumableCount = GetConsumableCount(protoBoost);
    int consumableAmount = GetConsumableAmount(protoBoost);

    return consumableCount >= consumableAmount && consumableCount > 0;
  }

  /// <summary>
  /// Symmetric conflict test. A null or shared id, or two Weather boosts, conflict. When either
  /// side has no incompatibility tags they are compatible. Otherwise any shared tag conflicts, e.g.
  /// ["rain","x"] and ["x"].
  /// </summary>
  static bool IsCompatible(ProtoBoost b1, ProtoBoost b2)
  {
    if (b1 == null || b2 == null)
    {
      return false;
    }

    if (b1.id == b2.id)
    {
      return false;
    }

    // Weather boosts are always incompatible
    if (b1.boostCategory == BoostCategory.Weather &&
        b2.boostCategory == BoostCategory.Weather)
    {
      return false;
    }


    if (b1.incompatibleIds == null || b2.incompatibleIds == null)
      return true;

    foreach (string b1Incompatibility in b1.incompatibleIds)
    {
      foreach (string b2Incompatibility in b2.incompatibleIds)
      {
        if (b1Incompatibility == b2Incompatibility)
        {
          return false;
        }
      }
    }

    return true;
  }

  public static List<Boost> GetIncompatibleActiveBoosts(ProtoBoost boostData, string ignore = null)
  {
    List<Boost> badBoosts = new List<Boost>(0);
    if (Instance == null || !Application.isPlaying)
    {
      return badBoosts;
    }

    foreach (Boost existingBoost in Instance.ActiveBoosts)
    {
      // The ignore id lets a caller leave out a boost it is about to replace; only boosts whose
      // IsActive holds are reported.
      if ((existingBoost != null) && (existingBoost.Data.id != ignore) && (!IsCompatible(existingBoost.Data, boostData)) && existingBoost.IsActive())
      {
        badBoosts.Add(existingBoost);
      }
    }

    return badBoosts;
  }

  [ProtoExpressionMethodTableSetup]
  static private void ProtoExpressionInit()
  {
    // No-argument function; true while any Weather boost is active.
    ProtoExpression.RegisterFunction("isBoostActive", null, isBoostActive);
    ProtoExpression.RegisterFunction("isBoostActiveById", null, isBoostActiveById);
    ProtoExpression.RegisterFunction("isBoostCompatibleWithCurrentActive", null, isBoostCompatibleWithCurrentActive);
  }

  private static List<Boost> GetActiveBoostsByCategory(BoostCategory category)
  {
    List<Boost> boosts = new List<Boost>(0);
    if (Instance == null || !Application.isPlaying)
    {
      return boosts;
    }

    foreach (Boost boost in Instance.ActiveBoosts)
    {
      if (boost != null && boost.Data.boostCategory == category && boost.IsActive())
      {
        boosts.Add(boost);
      }
    }
      
    return boosts;
    }

  public static List<Boost> GetActiveBoostsByType(string typeID)
  {
    List<Boost> boosts = new List<Boost>(0);
    if (Instance == null || !Application.isPlaying)
    {
      return boosts;
    }

    foreach (Boost boost in Instance.ActiveBoosts)
    {
      if (boost != null && boost.Data.GetTypeId() == typeID && boost.IsActive())
      {
        boosts.Add(boost);
      }
    }

    return boosts;
  }

  public static Boost GetActiveBoostById(string id)
  {
    Boost retVal = null;
    if (Instance == null || !Application.isPlaying)
    {
      return retVal;
    }

    // Keeps scanning, so with duplicates the last match in applyOrder is returned.
    foreach (Boost boost in Instance.ActiveBoosts)
    {
      if ((boost != null) && (boost.Data.id == id) && boost.IsActive())
      {
        retVal = boost;
      }
    }

    return retVal;
  }

  public static Boost GetActiveBoostByConsumableItemId(string id)
  {
    Boost retVal = null;
    if (Instance == null || !Application.isPlaying)
    {
      return retVal;
    }

    foreach (Boost boost in Instance.ActiveBoosts)
    {
      if ((boost != null) && (boost.Data.consumableItemId == id) && boost.IsActive())
      {
        retVal = boost;
      }
    }

    return retVal;
  }

  public static Boost GetActiveDropBoostByItemId(string id)
  {
    Boost retVal = null;
    if (Instance == null || !Application.isPlaying)
    {
      return retVal;
    }

    // Returns the first active boost, in applyOrder, that has a drop-amount modifier for the item.
    foreach (Boost boost in Instance.ActiveBoosts)
    {
      if ((boost != null) && boost.IsActive() && boost.Data.mods != null)
      {
        foreach (ProtoBoostModifier mod in boost.Data.mods)
        {
          BoostModLTDropAmount dropMod = mod as BoostModLTDropAmount;
          if (dropMod != null
            && dropMod.itemId == id)
          {
            return boost;
          }
        }
      }
    }

    return retVal;
  }

  public static List<Boost> GetActiveBoostsByGroupId(string groupId)
  {
    List<Boost> boosts = new List<Boost>(0);

    if (Instance == null || !Application.isPlaying)
    {
      return boosts;
    }

    foreach (Boost boost in Instance.ActiveBoosts)
    {
      if ((boost != null) && (boost.Data.groupId == groupId) && boost.IsActive())
      {
        boosts.Add(boost);
      }
    }

    return boosts;
  }

  //========================
  //PROTOCRIPT
  //========================

  public static object isBoostActive(ProtoExpressionEvalContext evalContext, object[] args)
  {
    ProtoExpression.CheckArgCount("isBoostActive", args);
    // Checks Weather boosts only, not every active boost.
    return GetActiveBoostsByCategory(BoostCategory.Weather).Count > 0;
  }

  public static object isBoostActiveById(ProtoExpressionEvalContext evalContext, object[] args)
  {
    ProtoExpression.CheckArgCount("isBoostActiveById", args, "boost_id");
    string boostId = (string)args[0];
    return GetActiveBoostById(boostId) != null;
  }

  public static object isBoostCompatibleWithCurrentActive(ProtoExpressionEvalContext evalContext, object[] args)
  {
    ProtoExpression.CheckArgCount("isBoostCompatibleWithCurrentActive", args, "boost_id");

    if (Instance == null)
      return false;

    string boostID = (string)args[0];
    // An unknown id yields a null proto, which IsCompatible treats as conflicting: the result is
    // false if any boost is active and true when none is.
    ProtoBoost protoBoost = GetProtoBoostByID(boostID);

    foreach (Boost activeBoost in Instance._activeBoosts)
    {
      if ((activeBoost != null) && (!IsCompatible(protoBoost, activeBoost.Data)))
        return false;
    }

    return true;
  }
}
