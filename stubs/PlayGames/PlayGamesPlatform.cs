// Stand-in for the Play Games plug-in's platform (GooglePlayGames.PlayGamesPlatform): sign-in succeeds
// when the device is online, and the saved-game client keeps each save, by file name, in files under
// persistentDataPath. It is compiled into the game's assembly (see src/Game.csproj) because the
// interfaces it implements come with the plug-in files under src/GooglePlayGames.
using System;
using System.Collections.Generic;
using System.IO;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.Native.PInvoke
{
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;

        public static bool DebugLogEnabled;
        public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

        readonly LocalUser user = new LocalUser();

        public ILocalUser localUser { get { return user; } }
        public ISavedGameClient SavedGame { get; } = new SavedGameClient();

        /// <summary>
        /// The configuration argument is not read, so saved games work whether or not it enables
        /// them; the plug-in builds its client from this configuration.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { instance = new PlayGamesPlatform(); }
        public static PlayGamesPlatform Activate() { Social.Active = Instance; return Instance; }

        /// <summary>Answers on a later frame: success when the device is online.</summary>
        public void Authenticate(Action<bool> callback)
        {
            EngineHost.Later(0f, () =>
            {
                user.authenticated = Application.internetReachability != NetworkReachability.NotReachable;
                callback(user.authenticated);
            });
        }

        public void SignOut() { user.authenticated = false; }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = user.authenticated;
            EngineHost.Later(0f, () => callback?.Invoke(ok));
        }

        class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }
        }

        class Metadata : ISavedGameMetadata
        {
            public bool IsOpen { get; set; }
            public string Filename { get; set; }
            public string Description { get; set; }
            /// <summary>
            /// Always null; the plug-in gives the save's cover image address.
            /// </summary>
            public string CoverImageURL { get { return null; } }
            public TimeSpan TotalTimePlayed { get; set; }
            public DateTime LastModifiedTimestamp { get; set; }
        }

        /// <summary>One save a file name: the bytes in NAME.save, played minutes and description in NAME.meta.</summary>
        class SavedGameClient : ISavedGameClient
        {
            static string PathOf(string filename, string ext) { return Path.Combine(Application.persistentDataPath, "cloud", filename + ext); }

            /// <summary>
            /// The data source and resolution strategy are not used: each file name has one local
            /// copy, so there is never a conflict to resolve.
            /// </summary>
            public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                Metadata m = new Metadata { Filename = filename, IsOpen = true };
                string meta = PathOf(filename, ".meta");
                if (File.Exists(meta))
                {
                    string[] lines = File.ReadAllLines(meta);
                    m.TotalTimePlayed = TimeSpan.FromMinutes(double.Parse(lines[0], System.Globalization.CultureInfo.InvariantCulture));
                    m.Description = lines.Length > 1 ? lines[1] : "";
                    m.LastModifiedTimestamp = File.GetLastWriteTime(meta);
                }
                Answer(() => callback(Status(), m));
            }

            public void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict, ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
            {
                // conflictCallback is never called, because no conflict arises here.
                OpenWithAutomaticConflictResolution(filename, source, ConflictResolutionStrategy.UseLongestPlaytime, completedCallback);
            }

            /// <summary>The bytes last committed; an empty array for a save never written.</summary>
            public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
            {
                if (metadata == null || !metadata.IsOpen)
                {
                    Answer(() => completedCallback(SavedGameRequestStatus.BadInputError, null));
                    return;
                }
                string file = PathOf(metadata.Filename, ".save");
                byte[] data = File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
                Answer(() => completedCallback(Status(), data));
            }

            public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                if (metadata == null || !metadata.IsOpen || Status() != SavedGameRequestStatus.Success)
                {
                    Answer(() => callback(metadata == null ? SavedGameRequestStatus.BadInputError : Status(), metadata));
                    return;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(PathOf(metadata.Filename, ".save")));
                File.WriteAllBytes(PathOf(metadata.Filename, ".save"), updatedBinaryData);
                Metadata m = new Metadata
                {
                    Filename = metadata.Filename,
                    IsOpen = true,
                    TotalTimePlayed = updateForMetadata.UpdatedPlayedTime ?? metadata.TotalTimePlayed,
                    Description = updateForMetadata.UpdatedDescription ?? metadata.Description,
                    LastModifiedTimestamp = DateTime.Now,
                };
                File.WriteAllLines(PathOf(metadata.Filename, ".meta"), new[] { m.TotalTimePlayed.TotalMinutes.ToString(System.Globalization.CultureInfo.InvariantCulture), m.Description ?? "" });
                Answer(() => callback(SavedGameRequestStatus.Success, m));
            }

            public void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback)
            {
                // No interface is shown; it answers on a later frame as though the player closed
                // it, so no save is ever picked.
                Answer(() => callback(SelectUIStatus.UserClosedUI, null));
            }

            public void FetchAllSavedGames(DataSource source, Action<SavedGameRequestStatus, List<ISavedGameMetadata>> callback)
            {
                // Always an empty list, even when saves exist on disk; the plug-in lists the
                // player's saves.
                Answer(() => callback(Status(), new List<ISavedGameMetadata>()));
            }

            public void Delete(ISavedGameMetadata metadata)
            {
                File.Delete(PathOf(metadata.Filename, ".save"));
                File.Delete(PathOf(metadata.Filename, ".meta"));
            }

            static SavedGameRequestStatus Status()
            {
                return Instance.user.authenticated ? SavedGameRequestStatus.Success : SavedGameRequestStatus.AuthenticationError;
            }

            static void Answer(Action a) { EngineHost.Later(0f, a); }
        }
    }
}
