/*
 * Builds and holds a timed pool of event-board items. SetData wraps the proto pool and its items
 * and works out the pool's start and stop times. SortPoolItemSchedule then fills PoolSchedule with
 * weighted random picks, filtered by player level, until the drawn durations cover the pool's
 * active seconds, using a queue of the last three picked indexes to steer away from repeats.
 * PoolItemStartTimestamp and PoolItemStopTimestamp hold the window of the first scheduled item.
 * The schedule is saved and restored as indexes into PoolItems, so SetData must have built
 * PoolItems before a restore.
 */
using System;
using System.Collections.Generic;

public class EventBoardEventPool 
{
  //-----------------------------------------------------------------------------------------------------------------
  //
  protected                   ProtoEventBoardEventPool            _data;

  /// <summary>
  /// Pool window start, evaluated from the proto start timestamp with 0 as fallback, and left
  /// unchanged when that timestamp is missing.
  /// </summary>
  protected                   long                                _poolStartTimestampEvaluated;
  /// <summary>
  /// Pool window end, the start plus secondsActive, left unchanged when secondsActive is 0.
  /// </summary>
  protected                   long                                _poolStopTimestampEvaluated;

  public const                string                              POOL_ITEM_START_TIMESTAMP_KEY = "PoolItemStartTimestamp";
  /// <summary>
  /// Window of the current pool item, set by SortPoolItemSchedule and saved and restored under the
  /// key above; the start-time sorter orders pools by this start.
  /// </summary>
  protected                   long                                _poolItemStartTimestamp;
  public const                string                              POOL_ITEM_STOP_TIMESTAMP_KEY = "PoolItemStopTimestamp";
  protected                   long                                _poolItemStopTimestamp;

  protected                   string                              _poolItemId;

  protected                   List<EventBoardEventPoolItem>       _poolItems;

  public const                string                              POOL_SCHEDULE_KEY = "PoolSchedule";
  /// <summary>
  /// Ordered items picked for the pool window; null until sorted, or when a restore finds no saved
  /// schedule.
  /// </summary>
  protected                   List<EventBoardEventPoolItem>       _poolSchedule;

  /// <summary>
  /// Indexes into the eligible list of the most recent picks, at most three, reset on each sort.
  /// </summary>
  protected                   Queue<int>                          _cachedItems;

  //-----------------------------------------------------------------------------------------------------------------
  //
  public EventBoardEventPool(ProtoEventBoardEventPool inData)
  {
    SetData(inData);
  }

  //-----------------------------------------------------------------------------------------------------------------
  //
  public ProtoEventBoardEventPool Data
  { 
    get         { return _data; } 
    protected set { _data = value; } 
  }

  public long PoolStartTimestampEvaluated
  { 
    get         { return _poolStartTimestampEvaluated; } 
    protected set { _poolStartTimestampEvaluated = value; } 
  }

  public long PoolStopTimestampEvaluated
  { 
    get         { return _poolStopTimestampEvaluated; } 
    protected set { _poolStopTimestampEvaluated = value; } 
  }

  public long PoolItemStartTimestamp
  { 
    get         { return _poolItemStartTimestamp; } 
    set         { _poolItemStartTimestamp = value; } 
  }

  public long PoolItemStopTimestamp
  { 
    get         { return _poolItemStopTimestamp; } 
    set         { _poolItemStopTimestamp = value; } 
  }

  public string PoolItemId
  { 
    get         { return _poolItemId; } 
    protected set { _poolItemId = value; } 
  }

  public List<EventBoardEventPoolItem> PoolItems
  { 
    get         { return _poolItems; } 
    protected set { _poolItems = value; } 
  }

  public List<EventBoardEventPoolItem> PoolSchedule
  { 
    get         { return _poolSchedule; } 
    protected set { _poolSchedule = value; } 
  }

  public Queue<int> CachedItems
  { 
    get { return _cachedItems; } 
    protected set { _cachedItems = value; } 
  }

  //-----------------------------------------------------------------------------------------------------------------
  //
  public List<EventBoardEventPoolItem> GetEligiblePoolItems()
  {
    List<EventBoardEventPoolItem> eligibleItems = new List<EventBoardEventPoolItem>();
    
    // Check if there are any PoolItems
    if(this.PoolItems == null) {
      // Null here differs from an empty result, which means items exist but none qualify.
      return null;
    }
    
    // Copy over the eligible items
    foreach(EventBoardEventPoolItem item in this.PoolItems) {
      // An item qualifies when the player level lies between minLevel and maxLevel, where a
      // maxLevel of 0 means no upper cap, and its weight is positive; e.g. minLevel 5, maxLevel 0
      // and level 20 qualifies.
      if(item.Data.minLevel <= SVLevelManager.Instance.Level &&
         ((SVLevelManager.Instance.Level <= item.Data.maxLevel) || (item.Data.maxLevel == 0)) &&
          item.Weight > 0)
      {
        eligibleItems.Add(item);
      }
    }

    return eligibleItems;
  }

  public EventBoardEventPoolItem GetItemById(string itemId)
  {
    foreach(EventBoardEventPoolItem item in this.PoolItems) {
      // A String.Compare result of 0 means equal, and the first match wins, so a duplicated id
      // only ever finds its first item.
      if(String.Compare(item.PoolItemId, itemId) == 0) return item;
    }

    return null;
  }

  public int RandomItem(List<EventBoardEventPoolItem> items)
  {
    if(items == null || items.Count == 0) return -1;

    if(items.Count == 1) return 0;

    EventBoardEventPoolItem randomItem = items[UnityEngine.Random.Range(0, items.Count-1)];
    // Weighted selection in one pass: each item replaces the current pick with chance weight /
    // (weights so far + weight), so each ends up chosen in proportion to its weight. With weights
    // 1 and 3, the first is always taken because t falls in [0,1), and the second replaces it when
    // t in [0,4) is at least 1, a chance of 3/4.
    int totalWeight = 0;
    foreach(EventBoardEventPoolItem item in items) 
    {
      int t = UnityEngine.Random.Range(0, totalWeight + item.Weight);
      if(t >= totalWeight) randomItem = item;
      totalWeight += item.Weight;
    }

    // The index is into the list passed in, not into PoolItems, so callers must index that same
    // list.
    return items.IndexOf(randomItem);
  }

  public EventBoardEventPoolItem GetNextPoolItem(int currentPoolItemIndex)
  { 
    // Returns the item after the given schedule index; e.g. with three scheduled items, index 1
    // gives the third item, while index 2 or -1 gives null.
    if( this.PoolSchedule == null || 
        currentPoolItemIndex >= this.PoolSchedule.Count-1 || 
        currentPoolItemIndex < 0)  return null;
    
    return this.PoolSchedule[(int)currentPoolItemIndex+1];
  }

  public void SetData(ProtoEventBoardEventPool inData)
  {
    // Data is stored even when null, and the early return then leaves all other fields at their
    // earlier values.
    this.Data = inData;

    if(this.Data == null) {
      SVDebugLog.SplunkLog("EventBoardEventPool.SetData Data=null", string.Empty, string.Empty, false);
      return;
    }
    
    if(this.Data.startTimestamp == null) {
      SVDebugLog.SplunkLog("EventBoardEvent.SetData Data.startTimestamp=null", string.Empty, string.Empty, false);
    } 
    else {
      this.PoolStartTimestampEvaluated = this.Data.startTimestamp.EvaluateOrDefault(0L);
    }
    
    if(this.Data.secondsActive == 0) {
      SVDebugLog.SplunkLog("EventBoardEvent.SetData Data.secondsActive=0", string.Empty, string.Empty, false);
    } 
    else {
      this.PoolStopTimestampEvaluated = this.PoolStartTimestampEvaluated+this.Data.secondsActive;
    }

    if(this.Data.poolItemId == null) {
      SVDebugLog.SplunkLog("EventBoardEvent.SetData Data.poolItemId=null", string.Empty, string.Empty, false);
    } 
    else {
      this.PoolItemId = this.Data.poolItemId;
    }

    // PoolItems is rebuilt from scratch only when the proto has items; otherwise any earlier list
    // stays.
    if(inData.poolItems != null) 
    {
      this.PoolItems = new List<EventBoardEventPoolItem>();
      foreach(ProtoEventBoardEventPoolItem poolItem in inData.poolItems) 
      {
        // Fills a zero duration in the shared proto data itself, using the item timestamps held at
        // this point, or the pool's active seconds when those give no duration.
        if(poolItem.duration == 0) poolItem.duration = (int) (_poolItemStopTimestamp - _poolItemStartTimestamp);
        // When called from the constructor the item timestamps are still 0, so a zero duration
        // falls through to secondsActive; e.g. secondsActive 3600 gives each such item 3600.
        if(poolItem.duration == 0) poolItem.duration = this.Data.secondsActive;
        this.PoolItems.Add(new EventBoardEventPoolItem(poolItem));
      }
    }
  }

  public void SortPoolItemSchedule()
  {
    if(this.PoolItems == null) {
      SVDebugLog.SplunkLogError("EventBoardEvent.SortPoolItemSchedule PoolItems=null", string.Empty, string.Empty);
      return;
    }
    
    // Reset the cache
    this.CachedItems = new Queue<int>();

    // Create a new PoolSchedule
    this.PoolSchedule = new List<EventBoardEventPoolItem>();
    
    // A single item covers the whole pool window without any level or weight check.
    if(this.PoolItems.Count == 1) 
    {
      this.PoolItemStartTimestamp = this.PoolStartTimestampEvaluated;
      this.PoolItemStopTimestamp = this.PoolStopTimestampEvaluated;
      this.PoolSchedule.Add(this.PoolItems[0]);
    }
    else
    {
      // remainingTimeLeft counts the pool's active seconds down by each drawn item's duration,
      // while scheduleTimestamp tracks where the next appended item would start.
      int remainingTimeLeft = this.Data.secondsActive;

      int scheduleTimestamp = (int) _poolStartTimestampEvaluated;
      // itemLeftover is the smallest overrun found so far when an item doesn't fit; it starts at
      // the full active seconds, so any smaller overrun wins.
      int itemLeftover = remainingTimeLeft;

      List<EventBoardEventPoolItem> eligibleItems = GetEligiblePoolItems();
      // PoolItems was checked non-null above, so the list is never null here; with no eligible
      // items, the first pool item covers the whole window.
      if(eligibleItems.Count == 0) {
        this.PoolItemStartTimestamp = this.PoolStartTimestampEvaluated;
        this.PoolItemStopTimestamp = this.PoolStopTimestampEvaluated;
        this.PoolSchedule.Add(this.PoolItems[0]);
        return;
      }

      while(remainingTimeLeft > 0) 
      {
        int bestItem = RandomItem(eligibleItems);
        EventBoardEventPoolItem randomItem = eligibleItems[bestItem];

        // Redraws while the pick is among the recent ones, stopping once the cache holds as many
        // entries as the eligible list has items.
        while(this.CachedItems.Contains(bestItem) && eligibleItems.Count > this.CachedItems.Count)
        {
          bestItem = RandomItem(eligibleItems);
          randomItem = eligibleItems[bestItem];
        }

        // Check to see if the duration of this item fits in the remaining eventboard time
        if(scheduleTimestamp + randomItem.Data.duration <= _poolStopTimestampEvaluated)
        {
          this.PoolSchedule.Add(randomItem);
          scheduleTimestamp += randomItem.Data.duration;
        }
        else
        {
          // This item doesn't fit. Find a recent or chache item that fits the best!
          bestItem = -1;
          int itemIndex = 0;

          // Look for items not used recently
          foreach(EventBoardEventPoolItem poolItem in eligibleItems) 
          {
            // overTime is how far this item would run past the pool's stop; e.g. a schedule at
            // 5000, a duration of 600 and a stop at 5400 give 200.
            int overTime = scheduleTimestamp + poolItem.Data.duration - (int) _poolStopTimestampEvaluated;
            // Keeps the not-recently-used item with the smallest overrun, its position counted by
            // itemIndex.
            if(!this.CachedItems.Contains(eligibleItems.IndexOf(poolItem)) && 
                overTime < itemLeftover) {
              itemLeftover = overTime;
              bestItem = itemIndex;
            }
            itemIndex++;
          }

          // Still didn't find an item, pick the best in the cache!
          if(bestItem == -1) 
          {
            foreach(int cachedItem in this.CachedItems) 
            {
              EventBoardEventPoolItem poolItem = eligibleItems[cachedItem];
              int overTime = scheduleTimestamp + poolItem.Data.duration - (int) _poolStopTimestampEvaluated;
              if(!this.CachedItems.Contains(eligibleItems.IndexOf(poolItem)) && 
                  overTime < itemLeftover) {
                itemLeftover = overTime;
                bestItem = cachedItem;
              }
            }
          }

          // Found a cache item!
          if(bestItem != -1) 
          {
            this.PoolSchedule.Add(eligibleItems[bestItem]);
          }
        }

        // Manage the cache item
        if(this.CachedItems.Count == 3) this.CachedItems.Dequeue();
        // The oldest entry is dropped first, so three indexes stay; the value stored is the final
        // bestItem, which may be the substitute from the overrun search.
        this.CachedItems.Enqueue(bestItem);

        // The drawn item's duration is subtracted even when a substitute or nothing was appended,
        // so the loop runs until drawn durations sum to at least the active seconds; e.g. 3600
        // seconds of 1800-second items takes two rounds.
        remainingTimeLeft -= randomItem.Data.duration;
      }

      // Update the local time stamps
      this.PoolItemStartTimestamp = this.PoolStartTimestampEvaluated;
      // The item window is the first scheduled item's span; e.g. a start of 1000 with a 600-second
      // first item gives a stop of 1600.
      this.PoolItemStopTimestamp = (this.PoolSchedule.Count > 0) ? this.PoolItemStartTimestamp + this.PoolSchedule[0].Data.duration : this.PoolStopTimestampEvaluated;
    }
  }

  //-----------------------------------------------------------------------------------------------------------------
  //
  public BlobSaveDictionary AddBlobDataToSave(BlobSaveDictionary blobData)
  {
    // basic data
    blobData.Add(POOL_ITEM_START_TIMESTAMP_KEY, _poolItemStartTimestamp);
    blobData.Add(POOL_ITEM_STOP_TIMESTAMP_KEY, _poolItemStopTimestamp);

    // Pool Items
    if(_poolSchedule != null) 
    {
      // The schedule is saved as indexes into PoolItems under a key suffixed with the pool's id,
      // so a restore needs PoolItems built in the same order.
      List<int> list = new List<int>();
      foreach(EventBoardEventPoolItem item in _poolSchedule) 
      {
        list.Add(this.PoolItems.IndexOf(item));
      }
      blobData.Add(POOL_SCHEDULE_KEY+this.Data.id, new BlobSaveList(list.GetEnumerator(), true));
    }

    // Returns the same dictionary passed in, so calls can be chained.
    return blobData;
  }

  public void RestoreFromBlobData(Dictionary<string, object> blobData)
  {
    // Item timestamps are restored only when a schedule was saved, and GetOrDefault falls back to
    // the current values for missing keys.
    List<int> list = blobData.GetList<int>(POOL_SCHEDULE_KEY+this.Data.id);
    if(list != null)
    {
      _poolSchedule = new List<EventBoardEventPoolItem>();
      foreach(int poolItemIndex in list) {
        _poolSchedule.Add(this.PoolItems[poolItemIndex]);
      }
      _poolItemStartTimestamp = blobData.GetOrDefault(POOL_ITEM_START_TIMESTAMP_KEY, _poolItemStartTimestamp);
      _poolItemStopTimestamp  = blobData.GetOrDefault(POOL_ITEM_STOP_TIMESTAMP_KEY,  _poolItemStopTimestamp);
    } 
    else {
      // No saved schedule clears the schedule but leaves the item timestamps as they were.
      _poolSchedule = null;
    }
  }
}
