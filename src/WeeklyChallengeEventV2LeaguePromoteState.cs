using System;

/// <summary>
/// Closes a round after its rewards: the tournament's league moves up or down by the final rank,
/// the round's points are cleared (its progress kept for the next round's thresholds), and the
/// machine goes on to a new round if one is already running, to cooldown otherwise, or is
/// disabled once the event is no longer eligible.
/// </summary>
public class WeeklyChallengeEventV2LeaguePromoteState : WeeklyChallengeEventV2RoundState
{
    protected override void DoEnteringFromStorage()
    {
        MoveOn();
    }

    protected override void DoEntering()
    {
        if (_context.Tournament != null)
        {
            RealLeaderboard realLeaderboard = _context.Tournament.Leaderboard as RealLeaderboard;
            if (realLeaderboard != null)
            {
                realLeaderboard.ProcessLeaguePromotion();
            }
        }

        _context.ResetBlobData(true);
        WeeklyChallengeEventV2Manager wcManager = _manager as WeeklyChallengeEventV2Manager;
        if (wcManager != null)
        {
            wcManager.RaiseResetState(_context);
        }
        SVGameManager.RequestSaveUserBlob();

        MoveOn();
    }

    private void MoveOn()
    {
        if (_manager != null && !_manager.IsEligibleForAll())
        {
            _machine.Trigger(WeeklyChallengeEventV2Manager.Trigger.DisableEvent);
        }
        else if (IsRoundRunning(_context))
        {
            _machine.Trigger(WeeklyChallengeEventV2Manager.Trigger.StartChallenge);
        }
        else
        {
            _machine.Trigger(WeeklyChallengeEventV2Manager.Trigger.EndReward);
        }
    }

    /// <summary>
    /// True while the clock is inside the challenge part (not the cooldown) of the current round.
    /// </summary>
    public static bool IsRoundRunning(WeeklyChallengeEventV2Manager.EventContext context)
    {
        long start = context.CalculateCurrentChallengeStartTimestamp();
        if (start < 0 || context.ProtoWeeklyChallengeEvent == null)
        {
            return false;
        }
        long now = Math.Max(SVTime.CurrentUnix(), context.ChallengeLastTimestamp);
        return now - start < context.ProtoWeeklyChallengeEvent.challengeTimeSeconds;
    }
}
