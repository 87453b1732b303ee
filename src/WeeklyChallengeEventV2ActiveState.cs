using System;

/// <summary>
/// A weekly challenge round in play. Entering with no round set up starts one. The tournament
/// score is kept in step every three seconds, and once the round's end has come (and a real
/// tournament has its final scores) the round ends.
/// </summary>
public class WeeklyChallengeEventV2ActiveState : WeeklyChallengeEventV2RoundState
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
        SVGameNotifications.PeriodicUpdate3Sec -= OnPeriodicUpdate;
    }

    private void Enter()
    {
        if (!_context.IsChallengeDataValid())
        {
            _context.SetRewardThresholdSaveData();
            WeeklyChallengeEventV2Manager wcManager = _manager as WeeklyChallengeEventV2Manager;
            if (wcManager != null)
            {
                wcManager.RaiseResetState(_context);
            }
            SVGameManager.RequestSaveUserBlob();
        }
        SVGameNotifications.PeriodicUpdate3Sec += OnPeriodicUpdate;
        OnPeriodicUpdate();
    }

    /// <summary>
    /// True once the clock (never taken as earlier than the last time seen, and kept as the last
    /// time seen, which the tournament's payout reads) has reached the end of the current round.
    /// </summary>
    public bool IsTimeForRewarding()
    {
        if (_context == null)
        {
            return false;
        }
        long end = _context.ChallengeEndTimestamp;
        if (end < 0)
        {
            return false;
        }
        long now = Math.Max(SVTime.CurrentUnix(), _context.ChallengeLastTimestamp);
        _context.ChallengeLastTimestamp = now;
        return now >= end;
    }

    private void OnPeriodicUpdate()
    {
        if (_machine.CurrentState != this)
        {
            return;
        }

        WeeklyChallengeEventV2Manager.WeeklyChallengeTournamentContext tournament = _context.Tournament;
        bool hasLeaderboard = tournament != null && tournament.Leaderboard != null;
        if (!IsTimeForRewarding())
        {
            if (hasLeaderboard)
            {
                // The round's period of the board, set up once the last one is paid out.
                if (!tournament.Leaderboard.IsInitialized)
                {
                    tournament.Leaderboard.Initialize(_context.ChallengeLastTimestamp);
                }
                tournament.CheckInitialize();
                tournament.TryScheduleNotifications();
            }
            return;
        }

        if (hasLeaderboard && tournament.NeedFinalScores())
        {
            tournament.GetFinalScores();
            return;
        }
        _machine.Trigger(WeeklyChallengeEventV2Manager.Trigger.EndChallenge);
    }
}
