/*
 * Drives the order tab of a leaderboard event. Initialize takes the event context, captures its
 * current stage, makes sure the manager's orderboard is initialized, and then hands that
 * orderboard id to OrderboardViewModel. Bindable properties report event and stage countdowns,
 * stage score, rank and goals, the trophy icon, and the strongest active event-points boost keyed
 * by the event id. Start subscribes to resource, boost, UI-timer and world-leaderboard events, and
 * each handler re-raises the properties it can change; OnDestroy unsubscribes. The stage is
 * captured once, while the stage countdown and trophy icon re-read CurrentStageData from the
 * context.
 */
using System;
using System.Collections.Generic;
using Wellezo.Zdk;

public class LeaderboardEventV2_OrderTabViewModel : OrderboardViewModel
{
  private const int REQUIRED_ARGUMENT_COUNT = 1;
  private LeaderboardEventV2Manager.EventContext _eventContext;
  private LeaderboardStage _currentStage;
  private string orderboardId;

  public override void Initialize(ViewModelBase parent, params object[] models)
  {
    // Anything other than exactly one EventContext only logs an error. In that case
    // base.Initialize is not called, so the base view model receives no orderboard id.
    if (models.Length != 1 || !(models[0] is LeaderboardEventV2Manager.EventContext))
    {
      this.LogError(string.Format("Expecting {0} arguments: [IEventTypeV2Context]", (object) 1));
    }
    else
    {
      this._eventContext = models[0] as LeaderboardEventV2Manager.EventContext;
      this._currentStage = this._eventContext.CurrentStageData;
      // The manager is cast to LeaderboardEventV2Manager to read its OrderboardId.
      LeaderboardEventV2Manager manager = this._eventContext.manager as LeaderboardEventV2Manager;
      Orderboard orderboard = OrderboardManager.Instance.GetOrderboard(manager.OrderboardId) as Orderboard;
      // The orderboard is initialized here, before base.Initialize receives its id, so the base
      // class starts from an initialized board.
      if (!orderboard.IsInitialized)
        orderboard.Initialize();
      // The base class gets only the orderboard id, not the event context.
      base.Initialize(parent, (object) manager.OrderboardId);
    }
  }

  public void Start()
  {
    this.SubscribeToEvents();
  }

  public override void SubscribeToEvents()
  {
    SVEngineNotifications.ResourceChanged += new SVEngineNotifications.ResourceChangedHandler(this.OnResourceChanged);
    BoostManager.OnBoostActivated += new System.Action<Boost>(this.OnBoostActivated);
    BoostManager.OnBoostExpired += new System.Action<Boost>(this.OnBoostExpired);
    SVGameNotifications.UITimerUpdate += new System.Action(this.OnUITimerUpdated);
    // The static handlers attach even without a stage; only the world leaderboard handler needs
    // one.
    if (this._currentStage == null)
      return;
    this._currentStage.OnWorldLeaderboardInitialized += new LeaderboardStage.WorldLeaderboardInitialized(this.OnWorldLeaderboardInitialized);
  }

  public override void UnsubscribeFromEvents()
  {
    SVEngineNotifications.ResourceChanged -= new SVEngineNotifications.ResourceChangedHandler(this.OnResourceChanged);
    BoostManager.OnBoostActivated -= new System.Action<Boost>(this.OnBoostActivated);
    BoostManager.OnBoostExpired -= new System.Action<Boost>(this.OnBoostExpired);
    SVGameNotifications.UITimerUpdate -= new System.Action(this.OnUITimerUpdated);
    // Mirrors SubscribeToEvents, so the static handlers are removed even when there is no stage.
    if (this._currentStage == null)
      return;
    this._currentStage.OnWorldLeaderboardInitialized -= new LeaderboardStage.WorldLeaderboardInitialized(this.OnWorldLeaderboardInitialized);
  }

  public override void OnDestroy()
  {
    base.OnDestroy();
    this.UnsubscribeFromEvents();
  }

  /// <summary>
  /// getSecondsLeftInCooldown is not raised here.
  /// </summary>
  private void OnUITimerUpdated()
  {
    this.NotifyPropertyChanged("getEventSecondsLeft");
    this.NotifyPropertyChanged("getChallengeSecondsLeft");
    this.NotifyPropertyChanged("getBoostLeftSeconds");
  }

  private void OnWorldLeaderboardInitialized()
  {
    this.NotifyPropertyChanged("getStagePoints");
    this.NotifyPropertyChanged("getPointsToNextGoal");
    this.NotifyPropertyChanged("getRanksToNextGoal");
    this.NotifyPropertyChanged("getRank");
    this.NotifyPropertyChanged("getTrophyIcon");
    this.NotifyPropertyChanged("isFirstRank");
  }

  /// <summary>
  /// Every resource change, in any inventory, refreshes the score and rank properties; the
  /// arguments are not examined.
  /// </summary>
  private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
  {
    this.NotifyPropertyChanged("getStagePoints");
    this.NotifyPropertyChanged("getPointsToNextGoal");
    this.NotifyPropertyChanged("getRanksToNextGoal");
    this.NotifyPropertyChanged("getRank");
    this.NotifyPropertyChanged("getTrophyIcon");
    this.NotifyPropertyChanged("isFirstRank");
  }

  private void OnBoostActivated(Boost boost)
  {
    this.NotifyPropertyChanged("isBoostActive");
    this.NotifyPropertyChanged("getActiveBoostId");
    this.NotifyPropertyChanged("getActiveBoostPercent");
    this.NotifyPropertyChanged("getActiveBoostIcon");
  }

  private void OnBoostExpired(Boost boost)
  {
    this.NotifyPropertyChanged("isBoostActive");
  }

  public long getEventSecondsLeft
  {
    get
    {
      // This is not clamped, so after EndTimestamp it goes negative: end 500 with now 530 gives
      // -30.
      if (this._eventContext != null)
        return this._eventContext.EndTimestamp - SVTime.CurrentUnix();
      return 0L;
    }
  }

  public bool isCoolDownStage
  {
    get
    {
      EventTypeV2Manager manager = this._eventContext.manager;
      if (manager == null || !(manager.GetState() is LeaderboardEventV2CoolDownState))
        return false;
      return true;
    }
  }

  public long getChallengeSecondsLeft
  {
    get
    {
      // Counts down only when the proto data is a ProtoLeaderboardEventV2, and clamps at zero, so
      // endTime 200 with now 150 gives 50.
      if (this._eventContext != null && this._eventContext.ProtoEventV2 is ProtoLeaderboardEventV2)
      {
        LeaderboardStage currentStageData = this._eventContext.CurrentStageData;
        if (currentStageData != null)
          return Math.Max(0L, currentStageData.endTime - SVTime.CurrentUnix());
      }
      return 0L;
    }
  }

  [Observe(ObserveFrequency.Second)]
  public long getSecondsLeftInCooldown
  {
    get
    {
      // Returns GetNextStageStartTime unchanged, under the same proto-type check.
      if (this._eventContext != null && this._eventContext.ProtoEventV2 is ProtoLeaderboardEventV2)
        return this._eventContext.GetNextStageStartTime();
      return 0L;
    }
  }

  public IEventTypeV2Context getEventContext
  {
    get
    {
      return (IEventTypeV2Context) this._eventContext;
    }
  }

  public string getEventId
  {
    get
    {
      // A missing context or missing proto data logs an error and yields an empty string. That
      // empty string is then used as the boost type by every boost property.
      if (this._eventContext == null)
      {
        this.LogError("Context is null");
        return string.Empty;
      }
      if (this._eventContext.ProtoEventV2 == null)
      {
        this.LogError("Context does not have proto data");
        return string.Empty;
      }
      return this._eventContext.ProtoEventV2.id;
    }
  }

  public bool isBoostActive
  {
    get
    {
      // Active boosts are looked up with the event id as the boost type, and any active boost
      // counts, whatever its modifiers.
      List<Boost> activeBoostsByType = BoostManager.GetActiveBoostsByType(this.getEventId);
      return activeBoostsByType.Count > 0;
    }
  }

  public int getBoostLeftSeconds
  {
    get
    {
      List<Boost> activeBoostsByType = BoostManager.GetActiveBoostsByType(this.getEventId);
      // The scan starts from now and keeps the latest boost end time. With no boosts, or only
      // boosts that have already ended, this gives SecondsUntil(now). For example, now 100 with
      // ends 130 and 160 gives SecondsUntil(160).
      long latestEndTime = SVTime.CurrentUnix();
      foreach (Boost boost in activeBoostsByType)
      {
        if (latestEndTime < boost.endTime)
          latestEndTime = boost.endTime;
      }
      return (int) SVTime.SecondsUntil(latestEndTime);
    }
  }

  public string getActiveBoostId
  {
    get
    {
      int amount;
      // Only the boost is used here; the amount is discarded.
      Boost activeBoost = this.getActiveBoost(out amount);
      if (activeBoost == null)
        return string.Empty;
      return activeBoost.id;
    }
  }

  public string getActiveBoostIcon
  {
    get
    {
      int amount;
      Boost activeBoost = this.getActiveBoost(out amount);
      if (activeBoost == null || activeBoost.Data == null)
        return string.Empty;
      return activeBoost.Data.icon;
    }
  }

  public int getActiveBoostPercent
  {
    get
    {
      int amount;
      // The boost is ignored here. amount is 0 when no active boost carries an EventPoints
      // modifier.
      this.getActiveBoost(out amount);
      return amount;
    }
  }

  public int getStagePoints
  {
    get
    {
      if (this._currentStage == null)
        return 0;
      return this._currentStage.score;
    }
  }

  public string getStagePointsIcon
  {
    get
    {
      if (this._currentStage == null || this._currentStage.protoData == null)
        return string.Empty;
      string inventoryPointKey = this._currentStage.protoData.inventoryPointKey;
      if (!string.IsNullOrEmpty(inventoryPointKey))
      {
        ProtoInventoryItem dataByTypeAndId = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(inventoryPointKey);
        if (dataByTypeAndId != null)
          return dataByTypeAndId.Icon;
      }
      return string.Empty;
    }
  }

  public int getRank
  {
    get
    {
      if (this._currentStage == null)
        return 0;
      // rank is zero-based, so rank 2 is shown as 3; isFirstRank treats any rank at or below 0 as
      // first.
      return this._currentStage.rank + 1;
    }
  }

  public bool isFirstRank
  {
    get
    {
      if (this._currentStage == null)
        return false;
      return this._currentStage.rank <= 0;
    }
  }

  public string getPlayerProfileImageURL
  {
    get
    {
      return Legacy.Wellezo.Zdk.WellezoMiSocial.PictureURL;
    }
  }

  public int getPointsToNextGoal
  {
    get
    {
      if (this._currentStage == null)
        return 0;
      // When pointsToNextTier is exactly 0, the points to first place are shown instead, so values
      // of 0 and 250 give 250.
      int pointsToNextTier = this._currentStage.pointsToNextTier;
      if (pointsToNextTier == 0)
        return this._currentStage.pointsToFirst;
      return pointsToNextTier;
    }
  }

  public int getRanksToNextGoal
  {
    get
    {
      if (this._currentStage == null)
        return 0;
      int rankDifference = this._currentStage.rankDifferenceToNextTier;
      // A value of -1 switches to the zero-based rank itself, so rank 4 gives 4.
      if (rankDifference == -1)
        return this._currentStage.rank;
      return rankDifference;
    }
  }

  public string getTrophyIcon
  {
    get
    {
      if (this._eventContext == null)
        return string.Empty;
      LeaderboardStage currentStageData = this._eventContext.CurrentStageData;
      // Reads the context's current stage rather than the captured one, and returns an empty
      // string when there is no reward tier or its icon name is empty.
      if (currentStageData != null)
      {
        ProtoLeaderboardRewardTier currentRewardTier = currentStageData.currentRewardTier;
        if (currentRewardTier != null && !string.IsNullOrEmpty(currentRewardTier.iconName))
          return currentRewardTier.iconName;
      }
      return string.Empty;
    }
  }

  /// <summary>
  /// Walks every modifier of every active boost for this event and keeps the boost with the largest
  /// EventPoints amount. Because amount starts at 0 and the comparison is strict, only amounts
  /// above 0 can win, and ties keep the first one found. For example, boosts with 10 and 25 return
  /// the second boost with amount 25.
  /// </summary>
  private Boost getActiveBoost(out int amount)
  {
    List<Boost> activeBoostsByType = BoostManager.GetActiveBoostsByType(this.getEventId);
    Boost boost1 = (Boost) null;
    amount = 0;
    foreach (Boost boost2 in activeBoostsByType)
    {
      foreach (ProtoBoostModifier mod in boost2.Data.mods)
      {
        if (mod.type == BoostModifierType.EventPoints && mod.amount > amount)
        {
          boost1 = boost2;
          amount = mod.amount;
        }
      }
    }
    return boost1;
  }
}
