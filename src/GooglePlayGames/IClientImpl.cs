/*
 * Internal platform hooks: create a token client, with an optional reset. Build a platform
 * configuration. Load player stats for a native API client pointer, reporting a status code.
 */
using System;
using GooglePlayGames.Native.PInvoke;
using PlayerStats = GooglePlayGames.PlayGamesLocalUser.PlayerStats;


namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    internal interface IClientImpl
    {
        TokenClient CreateTokenClient(bool reset);

        PlatformConfiguration CreatePlatformConfiguration();

        void GetPlayerStats(IntPtr apiClient,
            Action<CommonStatusCodes, PlayerStats> callback);
    }
}
