namespace Legacy.Wellezo.Zdk.LeaderboardsV2Model
{
    /// <summary>
    /// Error codes that a leaderboard response carries in its error data.
    /// </summary>
    public enum LeaderboardErrorCode
    {
        None,
        PeriodNotFound,
        ScoresNotAvailableForPeriod,
        ScoreNotFound
    }
}
