/*
 * Tracks one login reward series: the player's per-date claim progress, the final reward, and
 * whether the series is running, expired or still owes something. The constructor subscribes
 * UpdateState to a three-second periodic notification and Dispose removes it; each tick refreshes
 * every date's state and, once the series has ended with a reward unclaimed, opens a cleanup
 * dialog guarded by isCleaningUp until that dialog closes. Claim progress is held in
 * dateIdsReadyToReward, dateIdsRewarded and collectedFinalReward, which GetBlobDataToSave and
 * RestoreFromBlobData write to and read from the user blob, and the claim methods request a blob
 * save after changing it. Time queries expect data.Dates to be non-empty and sorted by start time,
 * as RefreshDataFromXML leaves it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LoginSeriesReward_Series : IDisposable
{
    public ProtoLoginSeriesReward_Series data;

    /// <summary>
    /// Set while the cleanup dialog opened by UpdateState is showing, so later ticks do not open
    /// another; OnCleanupClose clears it.
    /// </summary>
    public bool isCleaningUp;
    /// <summary>
    /// When true, IsActive skips the series requirements expression.
    /// </summary>
    public bool fromEos;
    public bool disposed;

    /// <summary>
    /// Date ids marked claimable but not yet collected; MarkReadyCollect checks before adding, so
    /// no id appears twice.
    /// </summary>
    public List<string> dateIdsReadyToReward;
    /// <summary>
    /// Collected date ids mapped to the server time of collection; ids restored from the
    /// list-shaped blob form get 0.
    /// </summary>
    public Dictionary<string, long> dateIdsRewarded;
    public bool collectedFinalReward;

    public LoginSeriesReward_Series(ProtoLoginSeriesReward_Series inData)
    {
        this.dateIdsRewarded = new Dictionary<string, long>();
        this.dateIdsReadyToReward = new List<string>();

        this.data = inData;

        SVGameNotifications.PeriodicUpdate3Sec += UpdateState;
    }

    ~LoginSeriesReward_Series()
    {
        Dispose();
    }

    /// <summary>
    /// The disposed flag makes repeated calls, including the one from the finalizer, unsubscribe
    /// only once.
    /// </summary>
    public void Dispose()
    {
        if (disposed)
            return;
            
        SVGameNotifications.PeriodicUpdate3Sec -= UpdateState;

        disposed = true;
    }
    
    public void UpdateState()
    {
        foreach (ProtoLoginSeriesReward_Date dateData in data.Dates)
        {
            dateData.UpdateState();
        }

        // Cleanup is offered only after the end time with something still owed, when a UI manager
        // exists and no cleanup dialog is already open.
        if (IsExpired() && HasUnclaimedReward() && SVUIManager.Instance != null && !isCleaningUp)
        {
            LoginSeriesReward_Cleanup_ViewModel cleanupView = SVUIManager.Instance.OpenCustomDialog<LoginSeriesReward_Cleanup_ViewModel>();

            if (cleanupView == null)
            {
                SVDebugLog.SplunkLogError("LoginSeriesReward_Series.UpdateState LoginSeriesReward_Cleanup_ViewModel dialog not found!");
            }
            else
            {
                cleanupView.Initialize(null, this);
                // Set only once the dialog has opened, so a missing dialog is tried again on the
                // next tick.
                isCleaningUp = true;

                SVDialog cleanupDlg = cleanupView.GetComponent<SVDialog>();
                cleanupDlg.CloseDelegate += OnCleanupClose;
            }
        }
    }

    public void RefreshDataFromXML()
    {
        // Rebuilds the list from scratch: every date whose seriesId equals this series id is
        // refreshed and added, then sorted by start time so Dates[0] and the last entry give the
        // series start and end.
        this.data.Dates = new List<ProtoLoginSeriesReward_Date>();

        var allDateData = SVProtoDatabase.GetDataByType<ProtoLoginSeriesReward_Date>();
        
        foreach (ProtoLoginSeriesReward_Date dateData in allDateData.Values)
        {
            if (dateData.seriesId == data.id)
            {
                dateData.Refresh();
                this.data.Dates.Add(dateData);
            }
        }

        this.data.Dates.Sort(ProtoLoginSeriesReward_Date.CompareStartTime);
    }

    public BlobSaveDictionary GetBlobDataToSave()
    {
        return new BlobSaveDictionary
        {
            { "dateIdsReadyToReward", new BlobSaveList(dateIdsReadyToReward.GetEnumerator(), true) },
            { "dateIdsRewarded", new BlobSaveDictionary(dateIdsRewarded.GetEnumerator(), true) },            
            { "collectedFinalReward", collectedFinalReward }
        };
    }

    public void RestoreFromBlobData(Dictionary<string, object> blobData)
    {
        this.dateIdsReadyToReward = blobData.GetList<string>("dateIdsReadyToReward") ?? new List<string>();

        // dateIdsRewarded may be stored as a plain list of ids or as an id-to-time dictionary; the
        // list read is tried first, and any exception from it is swallowed so the dictionary read
        // runs instead.
        List<string> idsFromBlobs = null;
        try
        {
            idsFromBlobs = blobData.GetList<string>("dateIdsRewarded");
        }
        catch(Exception)
        {
        }

        if (idsFromBlobs != null)
        {
            foreach(string id in idsFromBlobs)
            {
                // The list form carries no collection time, so 0 is stored; the id still counts
                // for HasCollectedReward. Entries go into the existing dictionary rather than a
                // new one.
                this.dateIdsRewarded[id] = 0;
            }
        }
        else
        {
            this.dateIdsRewarded = blobData.GetDictionary<string, long>("dateIdsRewarded") ?? new Dictionary<string, long>();
        }        

        this.collectedFinalReward = blobData.GetOrDefault("collectedFinalReward", false);
    }

    public void MarkReadyCollect(string dateId)
    {
        if (!dateIdsReadyToReward.Contains(dateId))
        {
            dateIdsReadyToReward.Add(dateId);
            SVGameManager.RequestSaveUserBlob();
        }
    }

    public bool HasCollectedReward(string dateId)
    {
        return dateIdsRewarded.ContainsKey(dateId);
    }

    /// <summary>
    /// Grants one date's reward once: finds the date by id, records the server time, removes it
    /// from the ready list, sprays ITEM doobers at dooberPosition (the origin by default) and
    /// saves. Already-collected or unknown ids are logged and ignored.
    /// </summary>
    public void CollectRewards(string dateId, Vector3 dooberPosition = new Vector3())
    {
        if (HasCollectedReward(dateId))
        {
            SVDebugLog.SplunkLogError("LoginSeriesReward_Series.CollectRewards already granted series=" + data.id + " date=" + dateId);
            return;
        }

        ProtoLoginSeriesReward_Date dateData = null;
        foreach (ProtoLoginSeriesReward_Date date in data.Dates)
        {
            if (date.id == dateId)
            {
                dateData = date;
                break;
            }
        }

        if (dateData == null)
        {
            SVDebugLog.SplunkLogError("LoginSeriesReward_Series.CollectRewards DATE NOT FOUND series=" + data.id + " date=" + dateId);
            return;
        }
        
        // Recorded before the reward is checked, so a date whose reward record is missing is still
        // marked collected.
        dateIdsRewarded[dateId] = NetStatus.ServerTime;

        dateIdsReadyToReward.Remove(dateId);

        if (dateData.reward == null)
        {
            SVDebugLog.SplunkLogError("LoginSeriesReward_Series.CollectRewards REWARD NOT FOUND series=" + data.id + " date=" + dateId + " reward=" + dateData.rewardId);
        }
        else
        {
            // Only ITEM rewards are granted here; other types skip the switch and reach only the
            // IAP step below.
            switch(dateData.reward.type)
            {
                case ProtoLoginSeriesReward_Reward.Type.ITEM:
                    SVUIManager.Instance.SprayUIDoobersForResource(dateData.reward.rewardId, dateData.reward.count, 1, dooberPosition);
                    break;
            }
        }

        dateData.UpdateState();

        // A reward carrying an IAP id is also passed to the date's own CollectReward.
        var hasIAP = dateData.reward != null && !string.IsNullOrEmpty(dateData.reward.iapId);
        if (hasIAP)
            dateData.CollectReward();
        
        SVGameManager.RequestSaveUserBlob();
    }

    public void CollectFinalReward()
    {
        if (collectedFinalReward)
        {
            SVDebugLog.SplunkLogError("LoginSeriesReward_Series.CollectFinalReward already collected final reward!");
            return;
        }

        // Set before the reward lookup, so a missing or non-decoration reward is logged but still
        // counts as collected.
        collectedFinalReward = true;

        ProtoData reward = SVProtoDatabase.GetDataByID(data.rewardId);
        if (reward != null)
        {
            if (reward is ProtoDecoration)
            {
                // Decoration rewards go into back-porch storage, after which market unlocks are
                // rechecked.
                BackPorchManager.Instance.StoreItem(data.rewardId);
                ItemManager.Instance.CheckForAndNotifyOfMarketUnlocks();
            }
            else
            {
                SVDebugLog.SplunkLogError("LoginSeriesReward_Series.CollectFinalReward reward=" + data.rewardId + " NOT ProtoDecoration!");
            }
        }
        else
        {
            SVDebugLog.SplunkLogError("LoginSeriesReward_Series.CollectFinalReward reward=" + data.rewardId + " NOT ProtoData!");
        }

        SVGameManager.RequestSaveUserBlob();
    }

    public void OnCleanupClose()
    {
        isCleaningUp = false;
    }

    public long GetStartTime()
    {
        // An empty Dates list makes this index throw; sorting by start time makes the first entry
        // the earliest.
        var dateData = data.Dates[0];
        return dateData.startTimeEvaluated;
    }

    public long GetEndTime()
    {
        var dateData = data.Dates[data.Dates.Count-1];
        return dateData.endTimeEvaluated;
    }

    /// <summary>
    /// Negative once the series has ended: end 1000 and now 1200 give -200.
    /// </summary>
    public long GetTimeLeft()
    {
        long now = NetStatus.ServerTime;
        long end = GetEndTime();
        return end - now;
    }

    /// <summary>
    /// Positive before the first date starts, zero or negative after.
    /// </summary>
    public long GetTimeToStart()
    {
        long now = NetStatus.ServerTime;
        long end = GetStartTime();
        return end - now;
    }

    /// <summary>
    /// A collected IAP date whose BOOST is still running keeps the series active even outside its
    /// date window; otherwise it needs connectivity, a server time within the start and end times,
    /// and, unless fromEos is set, a requirements expression that evaluates true, defaulting to
    /// false.
    /// </summary>
    public bool IsActive()
    {
        // Cannot get a time without internet so it stays inactive while there's no connectivity
        if (!SocialManager.FastConnectivityCheck())
            return false;
        
        foreach(var dateData in data.Dates)
        {
            // A date without a reward record counts as having no IAP id.
            var hasIAP = dateData.reward != null && !string.IsNullOrEmpty(dateData.reward.iapId);
            if (hasIAP
                && dateIdsRewarded.ContainsKey(dateData.id))
            {
                var rewardData = dateData.reward;
                if (rewardData != null && rewardData.type == ProtoLoginSeriesReward_Reward.Type.BOOST)
                {
                    Boost data = BoostManager.GetActiveBoostById(rewardData.rewardId);
                    if (data != null && data.GetRemainingDuration() > 0)
                    {
                        return true;
                    }
                }
            }
        }

        // Both bounds are inclusive: a server time equal to the start or end still counts as
        // inside.
        if (NetStatus.ServerTime < GetStartTime()
            || NetStatus.ServerTime > GetEndTime())
        {
            return false;
        }

        if (!fromEos && !data.requirementsExpression.EvaluateOrDefault(false))
        {
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// True once any claim progress exists; NeedsSave uses it to skip series the player never
    /// touched.
    /// </summary>
    public bool hasData()
    {
        return dateIdsReadyToReward.Count > 0
            || dateIdsRewarded.Count > 0
            || collectedFinalReward;
    }

    /// <summary>
    /// Offline, touched series are saved since activity and expiry cannot be judged; online, only
    /// while active or expired with a reward still owed.
    /// </summary>
    public bool NeedsSave()
    {
        if (!hasData())
            return false;

        if (!SocialManager.FastConnectivityCheck())
            return true;

        return IsActive()
            || (IsExpired() && HasUnclaimedReward());
    }

    /// <summary>
    /// Offline this reports not expired, so UpdateState never opens the cleanup dialog without a
    /// connection.
    /// </summary>
    public bool IsExpired()
    {
        if (!SocialManager.FastConnectivityCheck())
            return false;

        if (NetStatus.ServerTime > GetEndTime())
        {
            return true;
        }
    
        return false;
    }

    /// <summary>
    /// The final reward stays reachable only if it is not skipped and no date is Missed; each
    /// date's state is refreshed before it is checked.
    /// </summary>
    public bool CanGetReward()
    {
        if (data.skipFinalReward)
             return false;

        foreach(var dateData in data.Dates)
        {
            dateData.UpdateState();
            if (dateData.state == ProtoLoginSeriesReward_Date.State.Missed)
            {
                return false;
            }
        }
    
        return true;
    }

    /// <summary>
    /// Something is owed when the final reward is reachable and not yet collected, or failing that,
    /// when any currently Active date has an ITEM reward without an IAP id.
    /// </summary>
    public bool HasUnclaimedReward()
    {
        bool hasUnclaimeReward = CanGetReward() && !collectedFinalReward;
        if (!hasUnclaimeReward)
        {
            foreach(var dateData in data.Dates)
            {
                dateData.UpdateState();
                var hasIAP = dateData.reward != null && !string.IsNullOrEmpty(dateData.reward.iapId);
                if (dateData.state == ProtoLoginSeriesReward_Date.State.Active 
                    && dateData.reward != null
                    && dateData.reward.type == ProtoLoginSeriesReward_Reward.Type.ITEM
                    && !hasIAP)
                {
                    hasUnclaimeReward = true;
                    break;
                }
            }            
        }

        return hasUnclaimeReward;
    }
}
