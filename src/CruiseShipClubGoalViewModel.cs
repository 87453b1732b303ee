/*
 * Exposes cruise-ship club goal state to the UI as properties, reading the cruise and context held
 * in the inherited _cruiseToShow and _context fields. Start subscribes to CruiseShip's happiness
 * and top-contributor events, and OnDestroy removes the same two handlers before base teardown.
 * Each handler raises property-change notifications by name so bound views re-read the matching
 * getters. Most getters fall back to a fixed default (null, 0, false or 3) when the cruise or
 * context is absent.
 */
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.LeaderboardsV2Model;
using UnityEngine;

public class CruiseShipClubGoalViewModel : CruiseShipViewModelBase
{
    public CruiseShipClubGoalViewModel()
    {
        
    }

    public void Start()
    {
        // These handlers must be removed in OnDestroy; otherwise the events keep calling into a
        // destroyed view model.
        CruiseShip.HappinessUpdated += CruiseShip_HappinessUpdated;
        CruiseShip.TopContributorsUpdated += CruiseShip_TopContributorsUpdated;
    }
    
    private void CruiseShip_TopContributorsUpdated(string obj)
    {
        // The notified names are plain strings and must match the bound property names exactly, or
        // the view does not refresh.
        NotifyPropertyChanged("GetGuildHappiness");
    }

    private void CruiseShip_HappinessUpdated(string cruiseId)
    {
        NotifyPropertyChanged("IsGuildGoalMet");
        NotifyPropertyChanged("GuildProgress");
        NotifyPropertyChanged("IsPlayerGoalMet");
        NotifyPropertyChanged("GetPlayerHappiness");
    }
    
    public void MarkTweenScoreSeen()
    {
        if (_cruiseToShow != null)
        {
            _cruiseToShow.MarkScoreSeen();
        }
    }
    
    protected override void OnDestroy()
    {
        CruiseShip.HappinessUpdated -= CruiseShip_HappinessUpdated;
        CruiseShip.TopContributorsUpdated -= CruiseShip_TopContributorsUpdated;
        // Destroying the view also marks the score seen, so closing the screen has the same effect
        // as MarkTweenScoreSeen.
        if (_cruiseToShow != null)
        {
            _cruiseToShow.MarkScoreSeen();
        }
        base.OnDestroy();
    }

    public bool InCooldown
    {
        get
        {
            // Compares the manager's current state name with the cooldown state's type name, so it
            // is true only while that exact state is active.
            return CruiseShipManager.Instance.GetStateName() == typeof(CruiseShipCooldownState).Name;
        }
    }

    public int MinOrdersRequired
    {
        get
        {
            if (_context == null)
            {
                // Default used when no context is set yet.
                return 3;
            }
            return _context.MinOrdersRequired;
        }
    }

    public override string GuildHappinessWithLeadingZeroes
    {
        get
        {
            // "D8" pads to eight digits, e.g. a guild happiness of 1234 becomes "00001234".
            return GetGuildHappiness.ToString("D8");
        }
    }
    
    public int GetPreviousSeenScore
    {
        get
        {
            return _cruiseToShow == null ? 0 : (int)_cruiseToShow.PreviousCachedScore;
        }
    }

    public bool MinOrdersRequirementMet
    {
        get
        {
            if (_context == null)
            {
                return false;
            }
            return _context.MinOrdersRequirementMet;
        }
    }

    public bool IsGuildGoalMet
    {
        get
        {
            // Strictly greater than: a score equal to the goal does not count as met.
            return _cruiseToShow != null && _cruiseToShow.GuildScore > _cruiseToShow.Goal;
        }
    }
    
    public float PreviousGuildHappinessProgress
    {
        get
        {
            if (_cruiseToShow == null || GetGuildHappiness == 0)
            {
                return 0f;
            }

            // E.g. a previous cached score of 500 against a goal of 1000 gives 0.5.
            return (float)_cruiseToShow.PreviousCachedScore/(float)GetGuildHappinessGoal;
        }
    }

    public List<LeaderboardPlayerData> GetMyContribuion          {
        get
        {
            if (_cruiseToShow == null)
            {
                return null;
            }
            // Wraps the single contribution entry in a one-element list.
            return new List<LeaderboardPlayerData>{ _cruiseToShow.MyContribution };
        }
    }
    
    public List<LeaderboardPlayerData> GetTopThreeContributors
    {
        get
        {
            if (_cruiseToShow == null)
            {
                return null;
            }
            return _cruiseToShow.ShortenedTopContributors;
        }
    }
    
    public bool PlayAnimation
    {
        get
        {
            if (_context == null)
            {
                return false;
            }
            // True only while the minimum-orders requirement is met and the context has not yet
            // recorded the unlock as viewed.
            return MinOrdersRequirementMet && !_context.PersonalGoalUnlockViewed;
        }
    }
    
    public void InviteMoreClicked()
    {
        //Get CruiseShipMainVM from parent and tell it to switch to the excursion tab
        if (_parent != null && _parent is CruiseShipMainViewModel)
        {
            var x = _parent as CruiseShipMainViewModel;
            // Does nothing when the parent is missing or of another type.
            x.OpenExcursionTab();
        }
    }
    
    public void PersonalGoalUnlockAnimationView()
    {
        _context.SetPersonalGoalUnlockedFlag();
    }
}
