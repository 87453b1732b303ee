using Legacy.Wellezo.Zdk.LeaderboardsV2Model;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// State for active play: polls every three seconds for the end of the current stage's leaderboard
/// and triggers the reward state once server time passes its end time.
/// </summary>
public class LeaderboardEventV2ActiveState : EventV2State<LeaderboardEventV2Manager.Trigger, LeaderboardEventV2Manager.EventContext>
{
    private string _orderboardId;
    private TimedOrderboard _orderboard;

    /// <summary>
    /// Re-reads the id from the manager on every access while a context exists; the cached field is
    /// returned only when the context is null.
    /// </summary>
    public string OrderboardId
    {
        get
        {
            if (_context != null)
            {
                _orderboardId = (_context.manager as LeaderboardEventV2Manager).OrderboardId;
            }
            return _orderboardId;
        }
    }

    /// <summary>
    /// Fetched from the manager once and then cached; if the manager returns null, it is asked
    /// again on the next access.
    /// </summary>
    public TimedOrderboard Orderboard
    {
        get
        {
            if (_context != null && _orderboard == null)
            {
                _orderboard = (_context.manager as LeaderboardEventV2Manager).Orderboard;
            }
            return _orderboard;
        }
    }

    public override bool IsActiveForMeState
    {
        get
        {
            return _context.ActiveForMe;
        }
    }

    public override bool IsActiveForAllState
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Restoring from storage skips the entry bookkeeping: finalRank is not reset, earlier stages
    /// are not back-filled and stats are not tracked. The score sync uses the cached data rather
    /// than expiring it first.
    /// </summary>
    protected override void DoEnteringFromStorage()
    {
        Log("DoEnteringFromStorage()\tChallengeIndex = " + _context.StageIndex);        
        _context.CurrentStageData.SyncScore(true, null, false); 
        SVGameNotifications.PeriodicUpdate3Sec += CheckForEndOfStage;
    }

    protected override void DoEntering()
    {
        if (_context == null || _context.CurrentStageData == null)
        {
            return;
        }

        // Set before any early work so that IsActiveForMeState reports true for the whole active
        // stage.
        _context.ActiveForMe = true;
        Log("DoEntering()\tChallengeIndex = " + _context.StageIndex);

        // check for end of stage with periodic updates
        SVGameNotifications.PeriodicUpdate3Sec += CheckForEndOfStage;

        // set final rank=-1 so reward state doesn't trigger right away
        _context.CurrentStageData.finalRank = -1;

        // force a fresh sync from server, everything needs to be up to date to decide if challenge should be completed
        _context.CurrentStageData.ExpireCachedData();
        _context.CurrentStageData.SyncScore(true, null, false);

        // if we did not finalize a previous stage somehow, finalize it now, it must have been skipped
        for (int stageIndex = 0; stageIndex < _context.StageIndex; ++stageIndex)
        {
            LeaderboardStage stage = _context.StageData(stageIndex);
            if (!stage.finalScoreSynced)
            {
                stage.finalScoreSynced = true;
                stage.finalRank = 999;
                stage.finalCardinality = 1000;
                SVDebugLog.SplunkLogError("LeaderboardEventV2ActiveState MyData=" + _context.MyData.id + " finalized previous stage=" + stageIndex + " (must have lapsed/skipped?)");
            }
        }

        AbstractOrderboard orderboard = OrderboardManager.Instance.GetOrderboard(OrderboardId);
        if (orderboard == null)
        {
            string msg = "LeaderboardEventV2ActiveState.DoEntering (Abstract)orderboard=null orderboardId=" + (_context.manager as LeaderboardEventV2Manager).OrderboardId;
            SVDebugLog.SplunkLog(msg);
        }
        else
        {
            orderboard.ReplaceAllOrders();
        }

        TrackEnteringStats();
    }

    protected override void DoExiting()
    {
        SVGameNotifications.PeriodicUpdate3Sec -= CheckForEndOfStage;

        if (_context == null)
        {
            return;
        }

        Log("DoExiting()\tChallengeIndex = " + _context.StageIndex);
        
        // if this quest was still going, complete it when players leave
        if (SVQuestManager.Instance != null && _context.CurrentBonusQuest != null)
        {
            SVQuestManager.Instance.CompleteQuest(_context.CurrentBonusQuest, false);
        }
    }

    private void CheckForEndOfStage()
    {
        ProtoLeaderboardEventV2 eventV2 = _context.ProtoEventV2 as ProtoLeaderboardEventV2;
        if (eventV2 == null)
        {
            return;
        }

        long serverTime = _context.ServerTime;

        // when active leaderboard gets to the end, trigger end of stage
        ProtoLeaderboard activeLeaderboard = _context.GetCurrentLeaderboard();
        if (activeLeaderboard != null)
        {
            long endTime = activeLeaderboard.endTime.EvaluateOrDefault(0);
            // Strictly greater, so a server time equal to endTime still counts as active play.
            if (serverTime > endTime)
            {
                _machine.Trigger(LeaderboardEventV2Manager.Trigger.RewardLeaderboard);
            }
            else
            {
                // see if we need to force a sync of the final score
                if (_context.CurrentStageData != null && !_context.CurrentStageData.finalScoreSynced && _context.CurrentStageData.HasLeaderboardObject())
                {
                    // A setting of zero or below disables the forced final sync entirely. For
                    // example, with an offset of 30 and endTime 1000, syncing is forced on each
                    // poll once server time passes 970.
                    int forceSyncTimeOffset = (int)SVProtoDatabase.GetSetting("leaderboardV2_forceSyncTimeOffset");
                    if (forceSyncTimeOffset > 0 && serverTime > endTime - forceSyncTimeOffset)
                    {
                        _context.CurrentStageData.ExpireCachedData();
                        // Repeats on every three-second poll until finalScoreSynced becomes true.
                        _context.CurrentStageData.SyncScore(true, null, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Records the stage-start milestone and, when the player has friends, one message event
    /// addressed to all of them.
    /// </summary>
    private void TrackEnteringStats()
    {
        if (_context == null)
        {
            return;
        }

        LeaderboardStage stage = _context.CurrentStageData;
        if (stage == null) { return; }
        StatManager.Instance.TrackMilestone("event_started_" + stage.id, "1");

        // get the current time
        long unixTime = SVTime.CurrentUnix();

        // create the list of the friends to include in the leaderboard
        List<long> friendsIds = new List<long>(0);
        if (SocialManager.Instance.SocialFriends != null && SocialManager.Instance.SocialFriends.Values != null)
        {
            // Convert.ToInt64 throws if any friend's ZID is not numeric, which stops the friend
            // message from being tracked.
            friendsIds = SocialManager.Instance.SocialFriends.Values.Select(person => System.Convert.ToInt64(person.ZID)).ToList();
        }

        // if any friends are playing, we will track a message event for each friend
        if (friendsIds.Count > 0)
        {
            StatManager.Instance.TrackMessage(friendsIds,   // To
                                               "push_notif",        // MessageType
                                               "sent",              // Action
                                               "friend_started_event",    // ContentType
                                               string.Empty,             // ContentId
                                               string.Empty,             // Revision
                                               WellezoConvert.ToStringInvariant(unixTime),
                                               null
                                               );
        }
    }
}
