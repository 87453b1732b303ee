/// <summary>
/// Reuses the not-started behaviour unchanged as a separate state type.
/// </summary>
public class LeaderboardEventV2ResetState : LeaderboardEventV2NotStartedState
{
}
