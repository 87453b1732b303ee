/*
 * Combined rewards screen for the cruise held in _cruiseToShow. It shows goal and milestone
 * progress, the top contributors, the player's rank, and the earned rewards keyed by item id. Most
 * getters return false, 0 or null when _cruiseToShow is null. Awake initializes the view model and
 * subscribes CheckIfClose to the static RewardDoobered action. OnDialogClosing also removes that
 * subscription before raising OnDialogClosed, so closing early leaves no handler behind.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Core.Util;
using Legacy.Wellezo.Zdk.LeaderboardsV2Model;

public class CruiseShipRewardsViewModel : CruiseShipViewModelBase
{
    private bool _startSlider;
    private bool _startSlideOut;
    private int _rewardsDoobered;
    
    public static event Action OnDialogClosed;
    
    public void Awake()
    {
        Initialize(null, null);
        CruiseShipRewardCellViewModel.RewardDoobered += CheckIfClose;
    }
    
    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent,models);
    }

    #region Properties

    public bool GoalAchieved
    {
        get {
            if (_cruiseToShow == null)
            {
                return false;
            }
            return (_cruiseToShow.GuildScore >= _cruiseToShow.Goal);
        }
    }

    public bool True
    {
        get { return true; }
    }

    public bool StartSlideOut
    {
        get { return _startSlideOut; }
    }
    
    public float GuildRewardProgress
    {
        get
        {
            // A goal of zero returns 0 instead of dividing. Example: a score of 300 against a goal
            // of 1200 gives 0.25.
            if (_cruiseToShow == null || _cruiseToShow.Goal == 0)
            {
                return 0f;
            }

            return (float)_cruiseToShow.GuildScore / _cruiseToShow.Goal;
        }
    }

    public int PreviousGuildGoal
    {
        get
        {
            if (_cruiseToShow == null)
            {
                return 0;
            }
            return _cruiseToShow.Goal;
        }
    }

    public List<LeaderboardPlayerData> Contributors
    {
        get
        {
            if (_cruiseToShow == null)
            {
                return null;
            }
            
            return _cruiseToShow.AllTopContributors;
        }
    }
    
    public List<LeaderboardPlayerData> PlayerStats
    {
        get
        {
            return _context.PlayerStats;
        }
    }

    private int FirstMilestone
    {
        // The goal times the first milestone percentage, rounded down. It is 0 when there is no
        // cruise.
        get { return _cruiseToShow == null ? 0 : (int)Mathf.FloorToInt(_cruiseToShow.Goal * CruiseShipManager.Instance.MilestoneGoalPercents[0]); }
    }

    public bool FirstMilestoneReached
    {
        get
        {
            if (_cruiseToShow == null)
            {
                return false;
            }
            return (_cruiseToShow.GuildScore >= FirstMilestone);
        }
    }

    public int AmountGoalMissed
    {
        get
        {
            // With no cruise, both the milestone and the score count as 0, so the result is 0.
            int amountMissed = FirstMilestone - (_cruiseToShow == null ? 0 : (int)_cruiseToShow.GuildScore);
            return (amountMissed > 0) ? amountMissed : 0;
        }
    }

    public bool MetContributionMinimum
    {
        get
        {
            return _context.MinOrdersRequirementMet;
        }
    }
    
    public int Rank
    {
        get
        {
            // Ranks in the data start at zero, so the player's row returns Rank + 1. The result is
            // 1 when there are no stats or the player is not listed.
            if (PlayerStats == null)
            {
                return (int)1;
            }
            
            foreach (LeaderboardPlayerData data in PlayerStats)
            {
                if (data.PlayerId == SVGameManager.PlayerIDString)
                {
                    return (int)data.Rank + 1;
                }
            }
            
            return (int)1;
        }
    }

    public Dictionary<string, int> RewardsDict
    {
        get
        {
            List<IGrantableReward> rewards = CruiseShipManager.Instance.RewardsEarned;
            // Dictionary.Add throws on a repeated ItemId, so earned rewards need distinct item
            // ids. A null reward list gives an empty dictionary.
            Dictionary<string, int> dict = new Dictionary<string, int>(0);
            if (rewards != null)
            {
                foreach (IGrantableReward reward in rewards)
                {
                    dict.Add(reward.ItemId, reward.Quantity);
                }
            }
            return dict;
        }
    }

    public void CheckIfClose()
    {
        _rewardsDoobered++;
        // Counts one drop per call. The dialog closes after as many drops as there are earned
        // rewards: with four rewards, the fourth drop unsubscribes the handler and closes it.
        if (_rewardsDoobered >= CruiseShipManager.Instance.RewardsEarned.Count)
        {
            CruiseShipRewardCellViewModel.RewardDoobered -= CheckIfClose;
            SVUIManager.Instance.CloseDialog(gameObject, false);
        }
    }

    public void OnDialogClosing()
    {
        // Removing a handler that is not subscribed does nothing, so this is harmless after
        // CheckIfClose has already unsubscribed.
        CruiseShipRewardCellViewModel.RewardDoobered -= CheckIfClose;
        if (OnDialogClosed != null)
        {
            OnDialogClosed();
        }
    }

    #endregion
}
