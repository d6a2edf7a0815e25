namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// Describes the event visibility.
    /// </summary>
    public enum EventVisibility
    {
        /// <summary>
        /// Indicates that the event is visible
        /// </summary>
        Revealed = 2,

        /// <summary>
        /// Indicates that the event hidden from the player
        /// </summary>
        Hidden = 1
    }
}
