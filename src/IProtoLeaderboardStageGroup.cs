/// <summary>
/// An event made of leaderboard stages.
/// </summary>
public interface IProtoLeaderboardStageGroup
{
}
