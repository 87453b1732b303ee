/*
 * Shows the end-of-stage reward once the stage's final score is synced. Entering refreshes the
 * stage data and subscribes GetFinalRewards to the three-second tick. Each tick either forces a
 * score sync or, once synced with a valid rank, asks for the leaderboard size and opens the reward
 * dialog. Closing the dialog, or failing to open it, fires EndLeaderboard. On exit, a stage that
 * is not yet rewarded spawns its rewards and records completion stats before the tick is
 * unsubscribed.
 */
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.LeaderboardsV2Model;
using UnityEngine;

public class LeaderboardEventV2RewardState : EventV2State<LeaderboardEventV2Manager.Trigger, LeaderboardEventV2Manager.EventContext>
{
    /// <summary>
    /// Reset to false on each entry and set after a dialog attempt, so later ticks and pending
    /// cardinality callbacks do nothing.
    /// </summary>
    private bool _isDialogOpen;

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

    protected override void DoEnteringFromStorage()
    {
        Log("DoEnteringFromStorage()\tChallengeIndex = " + _context.StageIndex);

        if (_context != null && _context.CurrentStageData != null)
        {
            _context.CurrentStageData.UpdateNow();
        }

        SVGameNotifications.PeriodicUpdate3Sec += GetFinalRewards;
        _isDialogOpen = false;
    }

    protected override void DoEntering()
    {
        Log("DoEntering()\tChallengeIndex = " + _context.StageIndex);
        if (_context != null && _context.CurrentStageData != null)
        {
            _context.CurrentStageData.UpdateNow();
        }

        SVGameNotifications.PeriodicUpdate3Sec += GetFinalRewards;
        _isDialogOpen = false;
    }

    protected void GetFinalRewards()
    {
        if (_isDialogOpen)
        {
            return;
        }

        if (_context != null && _context.CurrentStageData != null)
        {
            // check on loop as well to wind in new data that wasn't ready at start
            if (!_context.CurrentStageData.finalScoreSynced)
            {
                // Without a leaderboard object there is nothing to sync, so this tick only logs
                // and the next tick tries again.
                if (_context.CurrentStageData.HasLeaderboardObject())
                {
                    _context.CurrentStageData.ExpireCachedData();
                    _context.CurrentStageData.SyncScore(true, null, true);
                }
                else
                {
                    SVDebugLog.SplunkLogError("LeaderboardEventV2RewardState.GetFinalRewards finalScoreSynced=false leaderboardObject=null NOT SHOWING REWARDS (will keep retrying)");
                }
            }
            else
            {
                // try to show reward dialog if score had been finalized and rank is not -1
                int rank = _context.CurrentStageData.rank;
                // A negative rank means the synced data is not usable. Clearing finalScoreSynced
                // sends the next tick back through the sync branch instead of opening the dialog.
                if (rank < 0)
                {
                    // set this back to zero so we will resync
                    _context.CurrentStageData.finalScoreSynced = false;
                    SVDebugLog.SplunkLogError("LeaderboardEventV2RewardState.GetFinalRewards finalScoreSynced=true rank=" + rank + " < 0 NOT SHOWING REWARDS (will keep retrying)");
                    return;
                }

                // so rank passed down to dialog shows the highest the player *would have achieved*...
                if (rank > 0)
                {
                    LeaderboardStage stage = _context.CurrentStageData;

                    ProtoLeaderboardRewardTier playerRewardTier = stage.GetRewardTierByRank(rank);
                    ProtoLeaderboardRewardTier lastPlayerRewardTier = stage.GetRewardTierByRank(rank - 1);

                    // if the player went up in rank to the last player in a given tier, count went up the promotion to that tier...
                    if (stage.HasLeaderboardObject() && playerRewardTier != null && lastPlayerRewardTier != null && lastPlayerRewardTier != playerRewardTier)
                    {
                        LeaderboardPlayerData playerData = stage.GetPlayerData();
                        if (playerData != null)
                        {
                            // Example: rank 11 is in one tier and rank 10 is in another. The
                            // player data becomes rank 10, so the dialog shows the better tier,
                            // while the local rank stays 11.
                            playerData.Rank--;
                        }
                    }
                }

                // The dialog opens only after a successful lookup that reports at least one entry.
                // A failed or empty result waits for the next tick.
                _context.CurrentStageData.GetCardinality((bool success, int count) =>
                {
                    if (success && count > 0 && !_isDialogOpen)
                    {
                        OpenRewardDialog();
                    }
                });
            }
        }
    }

    protected void OpenRewardDialog()
    {
        if (_context != null && _context.ProtoEventV2 != null)
        {
            // set finalRank/finalCardinality in case we don't have any rewards and exit right away
            if (_context.CurrentStageData.finalRank < 0 || _context.CurrentStageData.finalCardinality <= 0)
            {
                _context.CurrentStageData.finalRank = _context.CurrentStageData.rank;
                _context.CurrentStageData.finalCardinality = _context.CurrentStageData.cardinality;
                SVDebugLog.SplunkLogError("LeaderboardEventV2RewardState.OpenRewardDialog set finalRank=" + _context.CurrentStageData.finalRank + " finalCardinality=" + _context.CurrentStageData.finalCardinality);
            }

            string dialog = _context.ProtoEventV2.RewardDialog;

            GameObject dialogGO = SVUIManager.Instance.OpenDialogByName(dialog);
            // A missing dialog or view model falls through to an immediate EndLeaderboard, so the
            // event does not stall.
            LeaderboardEventV2_RewardDialogViewModel vm = (dialogGO != null) ? dialogGO.GetComponent<LeaderboardEventV2_RewardDialogViewModel>() : null;
            if (vm != null)
            {
                vm.Setup(_context.CurrentStageData, () =>
                {
                    _machine.Trigger(LeaderboardEventV2Manager.Trigger.EndLeaderboard);
                });
            }
            else
            {
                // move on to enter next stage..
                _machine.Trigger(LeaderboardEventV2Manager.Trigger.EndLeaderboard);
            }

            _isDialogOpen = true;
        }
        else
        {
            // if for some reason dialog prefab is not set properly, move on
            _machine.Trigger(LeaderboardEventV2Manager.Trigger.EndLeaderboard);
        }
    }

    protected override void DoExiting()
    {
        Log("DoExiting()\tChallengeIndex = " + _context.StageIndex);

        // Spawn reward and send to socialAgent
        if (_context != null && _context.CurrentStageData != null && _context.ProtoEventV2 is ProtoLeaderboardEventV2)
        {
            // only if we have not rewardid...
            if (_context.CurrentStageData.isRewarded == false)
            {
                Vector3 worldPoints = UICamera.mainCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 10f));
                List<BaseReward> rewardSpawned = _context.CurrentStageData.SpawnReward(worldPoints, string.Empty);
                LeaderboardEventV2StatsManager.UpdateStageCompletionStats(_context);
            }
        }

        SVGameNotifications.PeriodicUpdate3Sec -= GetFinalRewards;
    }
}
