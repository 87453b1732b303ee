using System.Collections.Generic;

/// <summary>
/// After the tier rewards: a tournament round that is due a payout is collected (the reward
/// dialog is queued), and once collected, or where nothing is due, the reels expire and the
/// machine moves on to the league promotion.
/// </summary>
public class WeeklyChallengeEventV2TournamentRewardState : WeeklyChallengeEventV2RoundState
{
    protected override void DoEnteringFromStorage()
    {
        Enter();
    }

    protected override void DoEntering()
    {
        Enter();
    }

    protected override void DoExiting()
    {
        SVGameNotifications.PeriodicUpdate3Sec -= CollectIfDue;
        WeeklyChallengeEventV2Manager.WeeklyChallengeTournamentContext.OnTournamentCollectionComplete -= OnCollectionComplete;
    }

    private void Enter()
    {
        WeeklyChallengeEventV2Manager.WeeklyChallengeTournamentContext.OnTournamentCollectionComplete += OnCollectionComplete;
        SVGameNotifications.PeriodicUpdate3Sec += CollectIfDue;
        CollectIfDue();
    }

    /// <summary>
    /// Waits while the leaderboards are still loading; with no tournament, or no payout due,
    /// finishes at once.
    /// </summary>
    private void CollectIfDue()
    {
        if (_machine.CurrentState != this)
        {
            return;
        }
        WeeklyChallengeEventV2Manager.WeeklyChallengeTournamentContext tournament = _context.Tournament;
        if (tournament == null)
        {
            Finish();
            return;
        }
        if (tournament.Leaderboard == null)
        {
            if (LeaderboardManager.Instance != null && LeaderboardManager.Instance.IsInitialized)
            {
                Finish();
            }
            return;
        }
        if (!tournament.NeedsPayout)
        {
            Finish();
            return;
        }
        tournament.CollectTournamentRewards();
    }

    private void OnCollectionComplete(string tournamentId, List<BaseReward> rewards)
    {
        if (_machine.CurrentState != this || _context.Tournament == null || _context.Tournament.Id != tournamentId)
        {
            return;
        }
        Finish();
    }

    private void Finish()
    {
        if (_context.Tournament != null)
        {
            _context.Tournament.ExpireReels();
        }
        _machine.Trigger(WeeklyChallengeEventV2Manager.Trigger.EndReward);
    }
}
