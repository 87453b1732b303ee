/*
 * Backs the leaderboard tab of a leaderboard event by reading the current stage from the event
 * context given to Initialize. It exposes world and friend standings, member count, rank,
 * countdowns and stage labels as bindable properties. Initialize expires the stage's cached data,
 * then UpdateCachedMembers asks SocialManager for game data on listed players that have no Friend
 * record, and runs once more when that request completes. Start subscribes to stage events and the
 * UI timer, and each handler raises notifications for the properties it affects; OnDestroy
 * unsubscribes. The stage is captured once in Initialize, while the stage countdown re-reads
 * CurrentStageData each time.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.LeaderboardsV2Model;
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;
using Wellezo.Zdk;
using Math = System.Math;

public class LeaderboardEventV2_LeaderboardTabViewModel : ViewModelBase
{
  private LeaderboardEventV2Manager.EventContext _eventContext;
  private LeaderboardStage stage;

  public override void Initialize(ViewModelBase parent, params object[] models)
  {
    base.Initialize(parent, models);
    // The check accepts any IEventTypeV2Context, but the cast below keeps the model only if it is
    // a LeaderboardEventV2Manager.EventContext. Any other context leaves both _eventContext and
    // stage null, and the stage-based properties that check for null return their empty values.
    if (models.Length != 1 || !(models[0] is IEventTypeV2Context))
    {
      this.LogError("Wrong argument types");
    }
    else
    {
      this._eventContext = models[0] as LeaderboardEventV2Manager.EventContext;
      if (this._eventContext != null)
      {
        this.stage = this._eventContext.CurrentStageData;
        if (this.stage != null)
          this.stage.ExpireCachedData();
      }
      // Passing true lets this first pass request missing player data. The completion callback
      // passes false, so the second pass only refreshes bindings and cannot start another request.
      this.UpdateCachedMembers(true);
    }
  }

  /// <summary>
  /// Collects, without duplicates, the ids of players on the world and friend lists that
  /// SocialManager has no Friend for. For example, world [A,B] and friends [B,C], with only C
  /// known, gives [A,B]. A request is made only when addMissing is set and the list is non-empty,
  /// but all properties are notified either way.
  /// </summary>
  private void UpdateCachedMembers(bool addMissing)
  {
    if (this.stage == null)
      return;
    List<string> stringList = new List<string>();
    if (this.stage.worldLeaderboard != null)
    {
      foreach (LeaderboardPlayerData playerData in this.stage.worldLeaderboard)
      {
        Friend friendByPid = SocialManager.Instance.GetFriendByPID(playerData.PlayerId, false);
        if (friendByPid == null && !stringList.Contains(playerData.PlayerId))
          stringList.Add(playerData.PlayerId);
      }
    }
    if (this.stage.friendLeaderboard != null)
    {
      foreach (LeaderboardPlayerData playerData in this.stage.friendLeaderboard)
      {
        Friend friendByPid = SocialManager.Instance.GetFriendByPID(playerData.PlayerId, false);
        if (friendByPid == null && !stringList.Contains(playerData.PlayerId))
          stringList.Add(playerData.PlayerId);
      }
    }
    if (addMissing && stringList.Count > 0)
      SocialManager.Instance.GetGameDataForFriends(stringList, (Action) (() => this.UpdateCachedMembers(false)), (Action) null, true);
    this.NotifyAllPropertiesChanged();
  }

  /// <summary>
  /// Subscription uses the stage captured by Initialize, so Initialize must run first or nothing is
  /// attached.
  /// </summary>
  public void Start()
  {
    this.SubscribeToEvents();
  }

  public override void SubscribeToEvents()
  {
    // Without a stage, not even the UI timer handler is attached, so the stage countdown gets no
    // per-tick notification.
    if (this.stage == null)
      return;
    this.stage.OnWorldLeaderboardInitialized += new LeaderboardStage.WorldLeaderboardInitialized(this.OnWorldLeaderboardInitialized);
    this.stage.OnFriendLeaderboardInitialized += new LeaderboardStage.FriendLeaderboardInitialized(this.OnFriendLeaderboardInitialized);
    this.stage.OnLeaderboardDataUpdated += new Action(this.OnLeaderboardDataUpdated);
    // UITimerUpdate is a static event, so it holds this view model as a handler target until
    // UnsubscribeFromEvents removes it.
    SVGameNotifications.UITimerUpdate += new Action(this.OnUITimerUpdated);
  }

  public override void UnsubscribeFromEvents()
  {
    if (this.stage == null)
      return;
    // New delegates over the same method and target compare equal in C#, so these removals detach
    // the handlers that SubscribeToEvents added.
    this.stage.OnWorldLeaderboardInitialized -= new LeaderboardStage.WorldLeaderboardInitialized(this.OnWorldLeaderboardInitialized);
    this.stage.OnFriendLeaderboardInitialized -= new LeaderboardStage.FriendLeaderboardInitialized(this.OnFriendLeaderboardInitialized);
    this.stage.OnLeaderboardDataUpdated -= new Action(this.OnLeaderboardDataUpdated);
    SVGameNotifications.UITimerUpdate -= new Action(this.OnUITimerUpdated);
  }

  /// <summary>
  /// Only the stage countdown is notified per tick; getSecondsLeftTillNextStageStarts is not raised
  /// here.
  /// </summary>
  protected virtual void OnUITimerUpdated()
  {
    this.NotifyPropertyChanged("getSecondsLeftTillStageExpires");
  }

  protected override void OnDestroy()
  {
    base.OnDestroy();
    this.UnsubscribeFromEvents();
  }

  /// <summary>
  /// Raises only the world-derived properties; the friend list is refreshed by
  /// OnFriendLeaderboardInitialized.
  /// </summary>
  private void OnWorldLeaderboardInitialized()
  {
    this.NotifyPropertyChanged("isMemberCountZero");
    this.NotifyPropertyChanged("getWorldleaderboardPlayerDataInfo");
    this.NotifyPropertyChanged("getPlayerPosition");
    this.NotifyPropertyChanged("getMemberCount");
  }

  private void OnFriendLeaderboardInitialized()
  {
    this.NotifyPropertyChanged("getFriendleaderboardPlayerDataInfo");
  }

  /// <summary>
  /// A data update can change both lists, so this raises the combined notifications of both
  /// initialization handlers.
  /// </summary>
  private void OnLeaderboardDataUpdated()
  {
    this.NotifyPropertyChanged("isMemberCountZero");
    this.NotifyPropertyChanged("getWorldleaderboardPlayerDataInfo");
    this.NotifyPropertyChanged("getPlayerPosition");
    this.NotifyPropertyChanged("getMemberCount");
    this.NotifyPropertyChanged("getFriendleaderboardPlayerDataInfo");
  }

  [Observe(ObserveFrequency.Second)]
  public long getSecondsLeftTillStageExpires
  {
    get
    {
      if (this._eventContext != null)
      {
        // Reads CurrentStageData afresh rather than the captured stage. Math.Max clamps at zero:
        // endTime 1000 with now 1010 gives 0, not -10.
        LeaderboardStage currentStageData = this._eventContext.CurrentStageData;
        if (currentStageData != null)
          return Math.Max(0L, currentStageData.endTime - SVTime.CurrentUnix());
      }
      return 0;
    }
  }

  [Observe(ObserveFrequency.Second)]
  public long getSecondsLeftTillNextStageStarts
  {
    get
    {
      // Returns GetNextStageStartTime unchanged, with no subtraction of the current time and no
      // clamping.
      if (this._eventContext != null)
        return this._eventContext.GetNextStageStartTime();
      return 0;
    }
  }

  public bool isCoolDownStage
  {
    get
    {
      // True only when the manager's current state is a LeaderboardEventV2CoolDownState; a null
      // manager gives false.
      EventTypeV2Manager manager = this._eventContext.manager;
      if (manager == null || !(manager.GetState() is LeaderboardEventV2CoolDownState))
        return false;
      return true;
    }
  }

  public IEventTypeV2Context getEventContext
  {
    get
    {
      return (IEventTypeV2Context) this._eventContext;
    }
  }

  public bool isMemberCountZero
  {
    get
    {
      // A cardinality of 0 or below counts as empty, and so does a missing stage.
      if (this.stage != null)
        return this.stage.cardinality <= 0;
      return true;
    }
  }

  public LeaderboardPlayerData[] getFriendleaderboardPlayerDataInfo
  {
    get
    {
      // Returns null when there is no stage or the stage has no friend list yet.
      if (this.stage == null || this.stage.friendLeaderboard == null)
        return (LeaderboardPlayerData[]) null;
      return this.stage.friendLeaderboard.ToArray();
    }
  }

  public LeaderboardPlayerData[] getWorldleaderboardPlayerDataInfo
  {
    get
    {
      if (this.stage == null || this.stage.worldLeaderboard == null)
        return (LeaderboardPlayerData[]) null;
      return this.stage.worldLeaderboard.ToArray();
    }
  }

  public int getMemberCount
  {
    get
    {
      if (this.stage != null)
        return this.stage.cardinality;
      return 0;
    }
  }

  public string getTier
  {
    get
    {
      return this.stage.tier;
    }
  }

  public int getPlayerPosition
  {
    get
    {
      // rank is zero-based, so rank 0 is shown as position 1; a missing stage gives 0.
      if (this.stage != null)
        return this.stage.rank + 1;
      return 0;
    }
  }

  public string getEventPointIcon
  {
    get
    {
      if (this.stage != null)
      {
        // The icon comes from the inventory item whose id is the stage's point key. An empty key
        // or an unresolved item gives an empty string.
        string inventoryPointKey = this.stage.protoData.inventoryPointKey;
        if (!string.IsNullOrEmpty(inventoryPointKey))
        {
          ProtoInventoryItem dataByTypeAndId = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(inventoryPointKey);
          if (dataByTypeAndId != null)
            return dataByTypeAndId.Icon;
        }
      }
      return string.Empty;
    }
  }

  public string getPhaseName
  {
    get
    {
      // The name key is the stage proto id plus "_name" in the Dialogs table, so id stage_a looks
      // up stage_a_name.
      if (this.stage != null)
        return ZLoc.T("Dialogs", this.stage.protoData.id + "_name", (Dictionary<string, object>) null);
      return string.Empty;
    }
  }
}
