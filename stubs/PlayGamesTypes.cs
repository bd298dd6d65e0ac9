// Stand-in for the Play Games plug-in's types that the plug-in files under src/GooglePlayGames and
// src/Com name: bare declarations, plus the saved-game metadata update and the client configuration.
using System;

namespace GooglePlayGames.BasicApi
{
    public enum ResponseStatus { Success = 1, SuccessWithStale = 2, LicenseCheckFailed = -1, InternalError = -2, NotAuthorized = -3, VersionUpdateRequired = -4, Timeout = -5 }
    public enum CommonStatusCodes { Success = 0, InternalError = 8 }

    /// <summary>
    /// Only the saved-games switch exists; the plug-in's configuration and builder have further
    /// options that are not declared here.
    /// </summary>
    public class PlayGamesClientConfiguration
    {
        public bool EnableSavedGames { get; private set; }

        public class Builder
        {
            bool savedGames;

            public Builder EnableSavedGames()
            {
                savedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration { EnableSavedGames = savedGames }; }
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// Only played time and description can be updated; the plug-in's builder also takes a cover
    /// image.
    /// </summary>
    public struct SavedGameMetadataUpdate
    {
        public TimeSpan? UpdatedPlayedTime { get; private set; }
        public string UpdatedDescription { get; private set; }

        public struct Builder
        {
            TimeSpan? playedTime;
            string description;

            public Builder WithUpdatedPlayedTime(TimeSpan time)
            {
                playedTime = time;
                return this;
            }

            public Builder WithUpdatedDescription(string text)
            {
                description = text;
                return this;
            }

            public SavedGameMetadataUpdate Build() { return new SavedGameMetadataUpdate { UpdatedPlayedTime = playedTime, UpdatedDescription = description }; }
        }
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class TurnBasedMatch { }
    public class Invitation { }
}

namespace GooglePlayGames.BasicApi.Nearby
{
    public struct EndpointDetails { }
}

namespace GooglePlayGames.BasicApi.Events
{
    public interface IEvent { }
}

namespace GooglePlayGames.Native
{
    public class PlatformConfiguration { }
    public class TokenClient { }
}

namespace GooglePlayGames
{
    public class PlayGamesLocalUser
    {
        public class PlayerStats { }
    }
}

namespace Com.Google.Android.Gms.Common.Api
{
    public class PendingResult<R> { }
    public class GoogleApiClient { }
    public class Status { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class PlayerStats { }
    public class Stats_LoadPlayerStatsResultObject { }
}
