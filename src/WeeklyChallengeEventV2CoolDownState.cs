/// <summary>
/// The wait between weekly challenge rounds: the next round's start is noted, and every three
/// seconds the clock is checked until that round is running.
/// </summary>
public class WeeklyChallengeEventV2CoolDownState : WeeklyChallengeEventV2RoundState
{
    protected override void DoEnteringFromStorage()
    {
        Enter();
    }

    protected override void DoEntering()
    {
        ProtoWeeklyChallengeEventV2 proto = _context.ProtoWeeklyChallengeEvent;
        long start = _context.CalculateCurrentChallengeStartTimestamp();
        if (proto != null && start >= 0)
        {
            _context.ChallengeCooldownTimestamp = start + proto.challengeTimeSeconds + proto.coolDownTimeSeconds;
            SVGameManager.RequestSaveUserBlob();
        }
        Enter();
    }

    protected override void DoExiting()
    {
        SVGameNotifications.PeriodicUpdate3Sec -= StartIfRoundRunning;
    }

    private void Enter()
    {
        SVGameNotifications.PeriodicUpdate3Sec += StartIfRoundRunning;
        StartIfRoundRunning();
    }

    private void StartIfRoundRunning()
    {
        if (_machine.CurrentState == this && WeeklyChallengeEventV2LeaguePromoteState.IsRoundRunning(_context))
        {
            _machine.Trigger(WeeklyChallengeEventV2Manager.Trigger.StartChallenge);
        }
    }
}
