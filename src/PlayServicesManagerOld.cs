/*
 * Keeps a player's progress in a Google Play Games cloud saved-game slot, with a local file as a
 * fallback when nobody is signed in. Awake sets the static singleton, activates Play Games with
 * saved games enabled and starts sign-in, and the sign-in callback then picks a load path: the
 * cloud slot, a local backup merged into the cloud, or the local backup alone. Cloud loads open
 * the slot, store its metadata in currentGame, read its bytes and apply them to the PlayerManager,
 * TutorialPanel, DailyLoginBonus and CarManager singletons. Saves gather the same fields into a
 * SaveDataBlockOld and commit them to that slot. All cloud work is asynchronous, so currentGame is
 * the state the callbacks share.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SceneManagement;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

public class PlayServicesManagerOld : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake with no check for an existing instance, so the last object to wake is the
    /// one other code reaches.
    /// </summary>
    public static PlayServicesManagerOld singleton;

    /// <summary>
    /// Set by CallbackSignInUser after its first load path runs, so a later sign-in callback does
    /// not load again.
    /// </summary>
    public bool gameLoaded;
    /// <summary>
    /// Set true only in CallbackSignInUser and cleared by SignOutUser; every cloud method checks it
    /// and does nothing while it is false.
    /// </summary>
    public bool userSignedIn;
    /// <summary>
    /// Once non-null, SaveGame and DeleteSaveData commit against it straight away instead of
    /// waiting for the slot to open.
    /// </summary>
    public ISavedGameMetadata currentGame = null; // The game data that is currently loaded

    private void Awake()
    {
        singleton = this;

        // Runs before SignInUser so the platform is activated with saved games before Authenticate
        // is called on it.
        InitPlayServices();
        SignInUser();
    }

    private void Update()
    {
        // On Android the back button reports as Escape, so pressing it quits the app.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    #region Methods
    /// <summary>
    /// Initialize Play Services and enables saved games
    /// </summary>
    private void InitPlayServices()
    {
        Debug.Log("(Play Services) Initializing...");

        // Saved games are enabled because every cloud read and write below goes through
        // PlayGamesPlatform.Instance.SavedGame.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .EnableSavedGames()
            .Build();

        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();

        Debug.Log("(Play Services) Initialization Success!");
    }

    public void SignInUser()
    {
        Debug.Log("(Play Services) Signing in user...");
        // Authentication is asynchronous: userSignedIn stays false until CallbackSignInUser runs.
        PlayGamesPlatform.Instance.Authenticate(CallbackSignInUser);
    }

    public void SignOutUser()
    {
        // Does nothing when the platform reports no authenticated user, leaving userSignedIn as it
        // was.
        if (PlayGamesPlatform.Instance.localUser.authenticated)
        {
            Debug.Log("(Play Services) Signing out user...");
            PlayGamesPlatform.Instance.SignOut();
            userSignedIn = false;
        }
    }

    /// <summary>
    /// Read saved data from cloud
    /// </summary>
    private void ReadSaveGame(string filename, System.Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
    {
        // When not signed in the callback is never invoked, so callers get no result at all.
        if (userSignedIn)
        {
            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
            // If the cloud holds conflicting copies, the one with the longer recorded play time is
            // kept without asking the player.
            savedGameClient.OpenWithAutomaticConflictResolution(filename, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, callback);
        }
    }
    /// <summary>
    /// Commit and Save data to the cloud
    /// </summary>
    private void WriteSaveGame(ISavedGameMetadata game, byte[] savedData, System.Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
    {
        if (userSignedIn)
        {
            // For example, a slot showing 30 minutes played is committed with 31 minutes, and its
            // description gets the local time of the commit.
            SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
            // Each save adds a minute to the total play time; with UseLongestPlaytime resolving
            // conflicts, this stored time decides which copy wins.
            SavedGameMetadataUpdate updatedMetadata = builder.WithUpdatedPlayedTime(System.TimeSpan.FromMinutes(game.TotalTimePlayed.TotalMinutes + 1))
                .WithUpdatedDescription("Saved at: " + System.DateTime.Now)
                .Build();

            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
            savedGameClient.CommitUpdate(game, updatedMetadata, savedData, callback);
        }
    }

    public void LoadGame()
    {
        if (userSignedIn)
        {
            Debug.Log("(Play Services) Reading save game...");

            // Second step of the load: decodes the slot bytes and pushes them into the session;
            // fuel goes through AddFuel while the other fields are overwritten.
            System.Action<SavedGameRequestStatus, byte[]> BinaryDataRead = (status, data) =>
            {
                Debug.Log("(Play Services) Saved game binary read: " + status);

                if (status == SavedGameRequestStatus.Success)
                {
                    // Any exception from decoding or applying is logged; fields applied before the
                    // throw stay in place.
                    try
                    {
                        SaveDataBlockOld blockRead = SaveDataBlockOld.FromBytes(data); // Convert bytes to SaveDataBlock

                        // Applied the loaded data to current session
                        PlayerManager.singleton.AddFuel(blockRead.fuelCollected, false);
                        PlayerManager.singleton.carsKilledRemainder = blockRead.carsKilledRemainder;
                        PlayerManager.singleton.highScoreGameTime = blockRead.highScoreGameTime;
                        TutorialPanel.singleton.tutorialComplete = blockRead.tutorialComplete;
                        DailyLoginBonus.singleton.lastGamePlayDate = blockRead.lastGamePlayDate;
                        DailyLoginBonus.singleton.currentLoginBonus = blockRead.currentLoginBonus;

                        // Only listed indexes are passed to UnlockCar; cars missing from the list
                        // are left as they are.
                        foreach (int carIndex in blockRead.carsUnlocked)
                        {
                            CarManager.singleton.UnlockCar(carIndex);
                        }
                    }
                    catch (System.Exception error)
                    {
                        Debug.LogError("(Play Services) Failed to read binary data: " + error);
                    }
                }
            };

            // First step of the load: on success it records the slot metadata, then asks for its
            // bytes; on failure nothing is applied and currentGame keeps its old value.
            System.Action<SavedGameRequestStatus, ISavedGameMetadata> GameRead = (status, game) =>
            {
                Debug.Log("(Play Services) Saved game read: " + status);

                if (status == SavedGameRequestStatus.Success)
                {
                    currentGame = game;

                    PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(game, BinaryDataRead);
                }
            };

            // The same slot name is used by SaveGame and DeleteSaveData.
            ReadSaveGame("WreckyRoadSaveData", GameRead);
        }
    }

    public void SaveGame()
    {
        if (userSignedIn)
        {
            Debug.Log("(Play Services) Writing save game...");

            System.Action<SavedGameRequestStatus, ISavedGameMetadata> GameSaved = (status, game) =>
            {
                Debug.Log("(Play Services) Saved game binary save: " + status);
            };

            // Current Data to be saved
            SaveDataBlockOld currentData = new SaveDataBlockOld
            {
                fuelCollected = PlayerManager.singleton.fuelCollected,
                carsKilledRemainder = PlayerManager.singleton.carsKilledRemainder,
                carsUnlocked = new List<int>(),
                highScoreGameTime = PlayerManager.singleton.highScoreGameTime,
                tutorialComplete = TutorialPanel.singleton.tutorialComplete,
                lastGamePlayDate = DailyLoginBonus.singleton.lastGamePlayDate,
                currentLoginBonus = DailyLoginBonus.singleton.currentLoginBonus,
            };

            // Stores positions in carList, so saved data depends on that list's order; with three
            // cars where the first and third are unlocked, carsUnlocked becomes [0, 2].
            for (int i = 0; i < CarManager.singleton.carList.Count; i++)
            {
                if (CarManager.singleton.carList[i].isUnlocked)
                {
                    currentData.carsUnlocked.Add(i);
                }
            }

            System.Action<SavedGameRequestStatus, byte[]> NullCallback = (status, data) => { };
            System.Action<SavedGameRequestStatus, ISavedGameMetadata> GameRead = (status, game) =>
            {
                if (status == SavedGameRequestStatus.Success)
                {
                    // Commits here only when no slot was known before this save; otherwise the
                    // write after ReadSaveGame has already been issued and this callback just
                    // refreshes currentGame.
                    if (currentGame == null) WriteSaveGame(game, SaveDataBlockOld.ToBytes(currentData), GameSaved);
                    currentGame = game;

                    // Dummy read call so that the game won't fail
                    PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(game, NullCallback);
                }
            };

            ReadSaveGame("WreckyRoadSaveData", GameRead);
            // Runs right after ReadSaveGame starts, before its GameRead callback fires, so it
            // commits against whatever currentGame held before this call; on the first save of a
            // session, while that is still null, the commit waits for the read above.
            if (currentGame != null) WriteSaveGame(currentGame, SaveDataBlockOld.ToBytes(currentData), GameSaved);
        }

        // Backup save game
        else
        {
            // With no signed-in user, progress goes to the local backup file instead.
            SaveGameBackup();
        }
    }

    /// <summary>
    /// Write save game backup as file in phone local storage
    /// </summary>
    private void SaveGameBackup()
    {
        Debug.Log("(Play Services) Writing backup save game...");

        // Current Data to be saved
        SaveDataBlockOld currentData = new SaveDataBlockOld
        {
            fuelCollected = PlayerManager.singleton.fuelCollected,
            carsKilledRemainder = PlayerManager.singleton.carsKilledRemainder,
            carsUnlocked = new List<int>(),
            highScoreGameTime = PlayerManager.singleton.highScoreGameTime,
            tutorialComplete = TutorialPanel.singleton.tutorialComplete,
            lastGamePlayDate = DailyLoginBonus.singleton.lastGamePlayDate,
            currentLoginBonus = DailyLoginBonus.singleton.currentLoginBonus,
        };

        for (int i = 0; i < CarManager.singleton.carList.Count; i++)
        {
            if (CarManager.singleton.carList[i].isUnlocked)
            {
                currentData.carsUnlocked.Add(i);
            }
        }

        // FileMode.Create replaces any earlier backup, and Write(byte[]) adds no length prefix, so
        // the file holds exactly the encoded block that LoadGameBackup reads back whole.
        using (BinaryWriter writer = new BinaryWriter(File.Open(Application.persistentDataPath + "/WreckyRoadSaveDataBackup", FileMode.Create)))
        {
            writer.Write(SaveDataBlockOld.ToBytes(currentData));
        }

        Debug.Log("(Play Services) Backup saved");
    }

    /// <summary>
    /// Load save game backup file from phone local storage
    /// </summary>
    private void LoadGameBackup()
    {
        // With no backup file nothing is applied and the session keeps its current values.
        if (GameBackupExists())
        {
            using (BinaryReader reader = new BinaryReader(File.Open(Application.persistentDataPath + "/WreckyRoadSaveDataBackup", FileMode.Open)))
            using (MemoryStream finalOutput = new MemoryStream())
            {
                // Get all data and convert to bytes
                byte[] buffer = new byte[4096];
                int bytesReadCount;

                // Reads in 4096-byte chunks until Read returns 0; a 5000-byte file takes a
                // 4096-byte read, then a 904-byte read, then stops.
                while ((bytesReadCount = reader.Read(buffer, 0, buffer.Length)) != 0)
                {
                    finalOutput.Write(buffer, 0, bytesReadCount);
                }

                // Unlike LoadGame there is no try/catch here, so a decoding error reaches the
                // caller.
                SaveDataBlockOld blockRead = SaveDataBlockOld.FromBytes(finalOutput.ToArray()); // Convert bytes to SaveDataBlock

                // Applied the loaded data to current session
                PlayerManager.singleton.AddFuel(blockRead.fuelCollected, false);
                PlayerManager.singleton.carsKilledRemainder = blockRead.carsKilledRemainder;
                PlayerManager.singleton.highScoreGameTime = blockRead.highScoreGameTime;
                TutorialPanel.singleton.tutorialComplete = blockRead.tutorialComplete;
                DailyLoginBonus.singleton.lastGamePlayDate = blockRead.lastGamePlayDate;
                DailyLoginBonus.singleton.currentLoginBonus = blockRead.currentLoginBonus;

                foreach (int carIndex in blockRead.carsUnlocked)
                {
                    CarManager.singleton.UnlockCar(carIndex);
                }
            }
        }
    }

    /// <summary>
    /// Delete the save game backup file
    /// </summary>
    private void DeleteGameBackup()
    {
        // File.Delete raises no error when the file is absent, so calling this with no backup is
        // harmless.
        File.Delete(Application.persistentDataPath + "/WreckyRoadSaveDataBackup");
    }

    /// <summary>
    /// Check whether the save game backup file exists or not
    /// </summary>
    private bool GameBackupExists()
    {
        return File.Exists(Application.persistentDataPath + "/WreckyRoadSaveDataBackup");
    }

    /// <summary>
    /// Delete all save data
    /// </summary>
    public void DeleteSaveData()
    {
        if (userSignedIn)
        {
            Debug.Log("(Play Services) Deleting save game...");

            System.Action<SavedGameRequestStatus, ISavedGameMetadata> GameSaved = (status, game) =>
            {
                Debug.Log("(Play Services) Saved game binary delete: " + status);
            };

            // Current Data to be saved
            SaveDataBlockOld currentData = new SaveDataBlockOld
            {
                fuelCollected = 0,
                carsKilledRemainder = 0,
                carsUnlocked = new List<int> { 0 },
                highScoreGameTime = 0,
                tutorialComplete = false,
                currentLoginBonus = 1,
                lastGamePlayDate = System.DateTime.Now,
            };

            System.Action<SavedGameRequestStatus, byte[]> NullCallback = (status, data) => { };
            System.Action<SavedGameRequestStatus, ISavedGameMetadata> GameRead = (status, game) =>
            {
                if (status == SavedGameRequestStatus.Success)
                {
                    if (currentGame == null) WriteSaveGame(game, SaveDataBlockOld.ToBytes(currentData), GameSaved);
                    currentGame = game;

                    // Dummy read call so that the game won't fail
                    PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(game, NullCallback);
                }
            };

            ReadSaveGame("WreckyRoadSaveData", GameRead);
            // Like SaveGame, this commit uses currentGame as it stood before the read above
            // finishes (while that is still null, the commit waits for the read), then LoadGame
            // reads the slot back into the session.
            if (currentGame != null) WriteSaveGame(currentGame, SaveDataBlockOld.ToBytes(currentData), GameSaved);

            LoadGame();
        }
        else
        {
            // Without sign-in only the backup file is removed; this branch does not reset the
            // session fields itself.
            DeleteGameBackup();
        }

        // Runs in both branches right away, while cloud commits and the LoadGame reads may still
        // be pending.
        SceneManager.LoadScene(0);
    }
    #endregion

    #region Callbacks
    /// <summary>
    /// Runs once Authenticate finishes, whether or not it succeeded, and chooses the single load
    /// path for this session.
    /// </summary>
    private void CallbackSignInUser(bool success)
    {
        if (success)
        {
            Debug.Log("(Play Services) Sign in success!");
            userSignedIn = true;
        }
        else
        {
            Debug.LogError("(Play Services) Sign in failed!");
        }

        if (userSignedIn && !gameLoaded)
        {
            if (userSignedIn && !GameBackupExists())
            {
                LoadGame();
                Debug.Log("Game Loaded Normally");
            }
            else if (userSignedIn && GameBackupExists())
            {
                // A backup written while offline is applied first so that SaveGame captures it;
                // LoadGame is not called here, so the cloud copy is not read and the backup's data
                // replaces it in the slot.
                LoadGameBackup();
                DeleteGameBackup();
                SaveGame();
                Debug.Log("Game Loaded And Deleted Backup.\nNormal From Now On.");
            }

            gameLoaded = true;
        }
        else if (!gameLoaded)
        {
            // Sign-in failed: the session starts from the local backup if one exists.
            LoadGameBackup();
            gameLoaded = true;
            Debug.Log("Game Loaded From Backup.");
        }
    }
    #endregion
}
