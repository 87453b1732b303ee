/*
 * One dated entry in a login reward series. The serialized part names the series, the reward, and
 * start and end time expressions. Refresh resolves the series and reward, evaluates the times and
 * calls UpdateState, which sets the date's state and may call CollectReward. CollectReward keeps a
 * BOOST reward's boost active or inactive to match the time window or its remaining duration. For
 * an Active date it marks the date ready and collects boosts at once. Refresh must run first,
 * since the other methods read series, reward and the evaluated times.
 */
using System;
using System.Collections.Generic;

using ProtoBuf;

[ProtoContract()]
[ProtoDerivedFromData(282, typeof(ProtoData))]
public class ProtoLoginSeriesReward_Date : ProtoData
{
    [ProtoMember(2, IsRequired = true)]
    [ProtoIdReferenceValidator(typeof(ProtoLoginSeriesReward_Series))]
    public string seriesId;
    [ProtoMember(3, IsRequired = false)]
    public ProtoExpression startTimeExpression;
    [ProtoMember(4, IsRequired = false)]
    public ProtoExpression endTimeExpression;
    [ProtoMember(5, IsRequired = false)]
    [ProtoIdReferenceValidator(typeof(ProtoLoginSeriesReward_Reward))]
    public string rewardId;

    // Calculated values.
    public LoginSeriesReward_Series series;
    /// <summary>
    /// These fields have no ProtoMember tag and are filled by Refresh, UpdateState and
    /// CollectReward at runtime.
    /// </summary>
    public ProtoLoginSeriesReward_Reward reward;
    public long startTimeEvaluated;
    public long endTimeEvaluated;
    public State state;
    public Boost activeBoost;

    public ProtoLoginSeriesReward_Date()
    {
    }
    
    public void Refresh(bool evaluateTime = false)
    {
        series = LoginSeriesRewardManager.Instance.GetSeries(seriesId);
        reward = SVProtoDatabase.GetDataByTypeAndId<ProtoLoginSeriesReward_Reward>(rewardId);
        // Passing true keeps the previously evaluated times. Expressions fall back to 0, and an
        // end time of 0 puts the date outside its time window.
        if (!evaluateTime)
        {
            startTimeEvaluated = this.startTimeExpression.EvaluateOrDefault(0);
            endTimeEvaluated = this.endTimeExpression.EvaluateOrDefault(0);
        }
        UpdateState();
    }

    public void Refresh(ProtoLoginSeriesReward_Reward eosReward, bool evaluateTime = false)
    {
        series = LoginSeriesRewardManager.Instance.GetSeries(seriesId);
        // This overload uses the given reward instead of looking rewardId up in the database.
        reward = eosReward;
        if(!evaluateTime)
        {
            startTimeEvaluated = this.startTimeExpression.EvaluateOrDefault(0);
            endTimeEvaluated = this.endTimeExpression.EvaluateOrDefault(0);
        }
        UpdateState();
    }

    public bool IsInTimeRange()
    {
        // The window includes the start time and excludes the end time.
        return (NetStatus.ServerTime >= startTimeEvaluated && NetStatus.ServerTime < endTimeEvaluated);
    }

    public void UpdateState()
    {
        // The checks run in priority order: a rewarded record, then the ready list, then
        // connectivity, then the time window.
        if (series.dateIdsRewarded.ContainsKey(id))
        {
            state = State.Collected;
        }
        else if (series.dateIdsReadyToReward.Contains(id))
        {
            state = State.Active;
        }
        else if (!SocialManager.FastConnectivityCheck()) // Always mark today as inactive when the cloud is not connected.
        {
            state = State.Inactive;
        }
        else if (NetStatus.ServerTime < startTimeEvaluated)
        {
            state = State.Inactive;
        }
        else if (NetStatus.ServerTime < endTimeEvaluated)
        {
            state = State.Active;
        }
        else
        {
            state = State.Missed;
        }

        // If the app started while the boost is already active, activate immediately.
        bool isIap = !string.IsNullOrEmpty(reward.iapId);
        // Non-IAP rewards go through CollectReward on every update, while IAP rewards do so only
        // once collected.
        if (!isIap || state == State.Collected)
        {
            CollectReward();
        }
    }

    public void CollectReward()
    {
        // Non-timely boosts may be granted for a limited time.
        if (reward.type == ProtoLoginSeriesReward_Reward.Type.BOOST)
        {
            int duration = reward.duration;
            // A duration of -1 skips this step. Otherwise it becomes the time left from the last
            // reward, or from now. For example, rewarded at 1000 with duration 3600 and now 2000
            // leaves 4600 - 2000 = 2600, and negative results clamp to 0.
            if (duration != -1)
            {
                long lastRewardedTimestamp = NetStatus.ServerTime;
                if (series.dateIdsRewarded.ContainsKey(id))
                {
                    lastRewardedTimestamp = series.dateIdsRewarded[id];
                }

                long expirationTimestamp = lastRewardedTimestamp + duration;
                duration = (int)(expirationTimestamp - NetStatus.ServerTime);
                duration = (duration >= 0) ? duration : 0;
            }

            // The boost should not be active if the cloud is not connected.
            if (SocialManager.FastConnectivityCheck() && ((NetStatus.ServerTime >= startTimeEvaluated && NetStatus.ServerTime < endTimeEvaluated) || duration > 0))
            {
                // The persistent boost creation loop should take over from here.
                if (activeBoost == null)
                {
                    BoostManager.ActivateBoost(reward.rewardId, NetStatus.ServerTime, duration);
                    activeBoost = BoostManager.GetActiveBoostById(reward.rewardId);
                }
            }
            else if (activeBoost != null)
            {
                BoostManager.Instance.DeactivateBoost(reward.rewardId);
                activeBoost = null;
            }
        }

        // Finally, "collect" daily rewards that we're eligble for and queue them for the user
        // to collect.
        if (state == State.Active)
        {
            // A ready date is queued in the series. Only BOOST rewards are collected here at once,
            // and other reward types stay queued for the user.
            series.MarkReadyCollect(id);

            if (reward.type == ProtoLoginSeriesReward_Reward.Type.BOOST)
            {
                series.CollectRewards(id, UnityEngine.Vector3.zero);
            }
        }

    }

    // IComparer functionality.
    public static int CompareStartTime(ProtoLoginSeriesReward_Date a, ProtoLoginSeriesReward_Date b)
    {
        // The result orders dates by ascending start time, in the form List<T>.Sort accepts as a
        // Comparison.
        if (a.startTimeEvaluated == b.startTimeEvaluated)
        {
            return 0;
        }
        return ((a.startTimeEvaluated < b.startTimeEvaluated) ? -1 : 1);
    }

    // ENUMERATIONS
    // -----------------------------------------------------------------------------------
    public enum State
    {
        Inactive,
        Active,
        Missed,
        Collected
    }

}
