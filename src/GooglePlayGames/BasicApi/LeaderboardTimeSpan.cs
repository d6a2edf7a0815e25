namespace GooglePlayGames.BasicApi
{
    /// <summary> Leaderboard time span. </summary>
    public enum LeaderboardTimeSpan
    {
        /// <summary> Scores of the current day. </summary>
        Daily = 1,

        /// <summary> Scores of the current week. </summary>
        Weekly = 2,

        /// <summary> Scores of all time. </summary>
        AllTime = 3,
    }
}
