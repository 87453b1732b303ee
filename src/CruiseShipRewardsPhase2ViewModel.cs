/*
 * Second rewards screen. It reports whether the guild's score reached the first milestone and the
 * player's one-based rank. It closes itself once it has counted one RewardDoobered for each entry
 * in CruiseShipManager.Instance.RewardsEarned. The subscription is added in Awake and is removed
 * only when that count is reached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Zdk.LeaderboardsV2Model;

public class CruiseShipRewardsPhase2ViewModel : CruiseShipViewModelBase
{
    public static event Action OnDialogClosed;
    
    public CruiseShipRewardsPhase2ViewModel() : base()
    {
    }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);
    }

    public void Awake()
    {
        Initialize(null, null);
        CruiseShipRewardCellViewModel.RewardDoobered += CheckIfClose;
    }

    public void OnDialogClosing()
    {
        if (OnDialogClosed != null)
        {
            OnDialogClosed();
        }
    }
    

    #region Properties

    public bool GoalAchieved
    {
        get { return (_context.CurrentCruise.GuildScore >= FirstMilestone); }
    }

    private int FirstMilestone
    {
        // Multiplies the goal by the first milestone percentage and rounds down. Example: a goal
        // of 1000 with a value of 0.5 gives 500.
        get { return (int)Mathf.FloorToInt(_context.CurrentCruise.Goal * CruiseShipManager.Instance.MilestoneGoalPercents[0]); }
    }

    public int AmountGoalMissed
    {
        get
        {
            int amountMissed = FirstMilestone - (int)_context.CurrentCruise.GuildScore;
            // Clamped to 0, so a score above the milestone does not report a negative shortfall.
            return (amountMissed > 0) ? amountMissed : 0;
        }
    }

    public void CheckIfClose()
    {
        _rewardsDoobered++;
        // Example: with three earned rewards, the third drop unsubscribes the handler and closes
        // the dialog.
        if (_rewardsDoobered >= CruiseShipManager.Instance.RewardsEarned.Count)
        {
            CruiseShipRewardCellViewModel.RewardDoobered -= CheckIfClose;
            SVUIManager.Instance.CloseDialog(gameObject, false);
        }
    }

    private int _rewardsDoobered;

    public List<LeaderboardPlayerData> PlayerStats
    {
        get
        {
            return _context.PlayerStats;
        }
    }

    public int Rank
    {
        get
        {
            if (PlayerStats == null)
            {
                return 1;
            }
            
            foreach (LeaderboardPlayerData data in PlayerStats)
            {
                if (data.PlayerId == SVGameManager.PlayerIDString)
                {
                    // Leaderboard ranks start at zero, so 1 is added for display. 1 is also the
                    // result when there are no stats or the player has no row.
                    return (int)data.Rank + 1;
                }
            }
            return 1;
        }
    }

    #endregion
}
