namespace GooglePlayGames.BasicApi
{
    /// <summary> Leaderboard collection type. </summary>
    public enum LeaderboardCollection
    {
        /// <summary> All scores retrieved. </summary>
        Public = 1,

        /// <summary> Only scores from friends are included. </summary>
        Social = 2,
    }
}
