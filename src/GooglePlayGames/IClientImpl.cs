/*
 * Internal platform hook that builds the platform configuration and a token client, and fetches
 * player stats for a native API client pointer through a callback.
 */
namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.Native;
    using GooglePlayGames.Native.PInvoke;
    using System;

    internal interface IClientImpl
    {
        PlatformConfiguration CreatePlatformConfiguration();
        TokenClient CreateTokenClient(bool reset);
        void GetPlayerStats(IntPtr apiClient, Action<CommonStatusCodes, PlayGamesLocalUser.PlayerStats> callback);
    }
}
