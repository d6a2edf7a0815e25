namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Indicates where to load data for updating the cache.
    /// </summary>
    public enum DataSource
    {
        /// <summary>
        /// Read cache data, or read from network if cache data is not
        /// available.
        /// </summary>
        ReadCacheOrNetwork,

        /// <summary>
        /// Read from the network only, do not wait for cache.
        /// </summary>
        ReadNetworkOnly,
    };
}
