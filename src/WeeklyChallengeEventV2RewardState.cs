using System.Collections.Generic;

/// <summary>
/// A finished round waiting for its tier rewards to be collected. Entering records the round in
/// the score history; once the reward dialog reports the collection the earned tiers are granted
/// and the machine moves on to the tournament rewards.
/// </summary>
public class WeeklyChallengeEventV2RewardState : WeeklyChallengeEventV2RoundState
{
    protected override void DoEnteringFromStorage()
    {
        WeeklyChallengeEventV2Manager.OnRewardCollected += OnRewardCollected;
    }

    protected override void DoEntering()
    {
        int points = _context.getCurrentEventPoints();
        _context.AddWeeklyHistory(points, _context.getTierAttained());
        _context.TotalCompletions++;
        SVGameManager.RequestSaveUserBlob();

        WeeklyChallengeEventV2Manager.OnRewardCollected += OnRewardCollected;
    }

    protected override void DoExiting()
    {
        WeeklyChallengeEventV2Manager.OnRewardCollected -= OnRewardCollected;
    }

    private void OnRewardCollected(List<KeyValuePair<string, int>> rewards)
    {
        if (_machine.CurrentState != this)
        {
            return;
        }
        _context.GrantRatingsRewards();
        _machine.Trigger(WeeklyChallengeEventV2Manager.Trigger.EndReward);
    }
}
