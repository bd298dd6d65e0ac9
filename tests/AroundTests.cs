/*
 * Covers the game's side systems with xUnit through the same Play, Run and EngineHost helpers:
 * saving to the cloud and to a backup file, the daily login bonus, the tutorial, settings, audio,
 * ad upgrades, sharing and screenshots, credits, block effects and a collision tester. Save tests
 * keep the data folder and restart the game with Play.Start over it to check what a save brings
 * back. Keys are pressed with EngineHost.PressKey and take effect on the following
 * EngineHost.Step. Time moves on through Play.Wait before the asserts on singletons and named
 * objects.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class SaveTests
{
    /// <summary>Opens Settings, presses the control given and closes Settings again.</summary>
    static void InSettings(string control)
    {
        Play.Click("Settings");
        Play.Click(control);
        Play.Click("CloseSettings");
        Play.Wait(0.1f);
    }

    /// <summary>
    /// Sets one value in each area a save holds (fuel, best time, tutorial flag and an unlocked
    /// fourth car); AssertProgress checks the same four.
    /// </summary>
    static void Progress()
    {
        PlayerManager.singleton.AddFuel(30);
        PlayerManager.singleton.highScoreGameTime = 42;
        TutorialPanel.singleton.tutorialComplete = true;
        CarManager.singleton.UnlockCar(3);
    }

    static void AssertProgress()
    {
        Assert.Equal(30, PlayerManager.singleton.fuelCollected);
        Assert.Equal(42f, PlayerManager.singleton.highScoreGameTime);
        Assert.True(TutorialPanel.singleton.tutorialComplete);
        Assert.True(CarManager.singleton.carList[3].isUnlocked);
    }

    [Fact]
    public void SignedInTheCloudSaveIsLoadedOnceAtTheNextStart()
    {
        Play.ToMenu();
        // The data folder is kept so that the restart below reads what this session saved.
        string data = Application.persistentDataPath;
        Progress();
        InSettings("SaveGame");
        // The restart passes tutorialDone false, so a completed tutorial afterwards can only come
        // from the loaded save; the 6 s wait covers the signed-in load.
        Play.Start(data: data, tutorialDone: false);
        Play.Wait(6f);
        AssertProgress();
    }

    [Fact]
    public void SignedOutTheBackupFileIsLoadedAndMovedToTheCloudOnSignIn()
    {
        // Offline, saving writes the backup file into the data folder, and the next offline start
        // loads it within a second.
        Play.ToMenu(offline: true);
        string data = Application.persistentDataPath;
        Progress();
        InSettings("SaveGame");
        Assert.True(File.Exists(Path.Combine(data, "WreckyRoadSaveDataBackup")));
        Play.Start(offline: true, data: data, tutorialDone: false);
        Play.Wait(1f);
        AssertProgress();

        // The first signed-in start keeps the progress and deletes the backup, and a further
        // signed-in start finds the same progress after 6 s, so it came back through the cloud.
        Play.Start(data: data, tutorialDone: false);
        Play.Wait(1f);
        AssertProgress();
        Assert.False(File.Exists(Path.Combine(data, "WreckyRoadSaveDataBackup")));
        Play.Start(data: data, tutorialDone: false);
        Play.Wait(6f);
        AssertProgress();
    }

    [Fact]
    public void AfterSignOutSavesGoToTheBackupThatTheNextSignInMovesToTheCloud()
    {
        Play.ToMenu();
        string data = Application.persistentDataPath;
        // After signing out, saving writes the backup file even though the session began signed
        // in.
        InSettings("SignOut");
        Progress();
        InSettings("SaveGame");
        Assert.True(File.Exists(Path.Combine(data, "WreckyRoadSaveDataBackup")));
        Play.Start(data: data, tutorialDone: false);
        Play.Wait(6f);
        AssertProgress();
    }

    [Fact]
    public void DeleteSaveDataResetsAndReloadsTheScene()
    {
        Play.ToMenu();
        Progress();
        InSettings("SaveGame");
        PlayerManager before = PlayerManager.singleton;
        Play.Click("Settings");
        // Deleting the save reloads the scene: a new PlayerManager singleton with no fuel and the
        // fourth car locked.
        Play.Click("DeleteSave");
        Play.Wait(1f);
        Assert.NotSame(before, PlayerManager.singleton);
        Assert.Equal(0, PlayerManager.singleton.fuelCollected);
        Assert.False(CarManager.singleton.carList[3].isUnlocked);
    }

    [Fact]
    public void EachSaveAddsAMinuteToTheWholePlayedTime()
    {
        // A fresh temporary folder holds a cloud meta file whose first line is 90; after one save
        // that line must read 91.
        string data = Directory.CreateTempSubdirectory("game").FullName;
        Directory.CreateDirectory(Path.Combine(data, "cloud"));
        File.WriteAllLines(Path.Combine(data, "cloud", "WreckyRoadSaveData.meta"), new[] { "90", "" });
        Play.Start(data: data);
        Play.Wait(0.2f);
        PlayServicesManagerOld.singleton.SaveGame();
        Play.Wait(0.1f);
        Assert.Equal("91", File.ReadAllLines(Path.Combine(data, "cloud", "WreckyRoadSaveData.meta"))[0]);
    }

    [Fact]
    public void TheMenuSavesFromItsSecondEnableAndExitSavesAndQuits()
    {
        Play.Start();
        // The menu's first enable does not save; by 5.5 s it has been enabled a second time and
        // saved exactly once.
        Assert.DoesNotContain("Save on enable called", Play.Logs);
        Play.Wait(5.5f);
        Assert.Single(Play.Logs, "Save on enable called");

        Play.Logs.Clear();
        // Escape opens the exit dialog and sets the time scale to 0, so Time.time stands still
        // over a half-second wait until CloseExit sets it back to 1.
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Step();
        Assert.Equal(0f, Time.timeScale);
        float clock = Time.time;
        Play.Wait(0.5f);
        Assert.Equal(clock, Time.time);
        Play.Click("CloseExit");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Play.Shows("ExitDialog"));
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Step();
        // Exit writes the save before asking the host to quit.
        Play.Click("Exit");
        Assert.Contains("(Play Services) Writing save game...", Play.Logs);
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void SaveDataRoundTripsEveryField()
    {
        // Every field is set, written to bytes and read back.
        SaveDataBlockOld block = new SaveDataBlockOld
        {
            fuelCollected = 7,
            carsKilledRemainder = 3,
            carsUnlocked = new System.Collections.Generic.List<int> { 0, 2 },
            highScoreGameTime = 12.5f,
            tutorialComplete = true,
            lastGamePlayDate = new DateTime(2026, 1, 2, 3, 4, 5),
            currentLoginBonus = 4,
        };
        SaveDataBlockOld read = SaveDataBlockOld.FromBytes(SaveDataBlockOld.ToBytes(block));
        // The expected values are boxed, and boxed values of different types never compare equal,
        // so 12.5f and 4u have to match the float and uint fields exactly.
        Assert.Equal(new object[] { 7, 3, 12.5f, true, block.lastGamePlayDate, 4u }, new object[] { read.fuelCollected, read.carsKilledRemainder, read.highScoreGameTime, read.tutorialComplete, read.lastGamePlayDate, read.currentLoginBonus });
        Assert.Equal(block.carsUnlocked, read.carsUnlocked);
    }
}

public class DailyBonusTests
{
    /// <summary>
    /// Backdates the last play by daysAgo from now, sets the streak and opens the daily bonus from
    /// the menu.
    /// </summary>
    static void Check(double daysAgo, uint streak)
    {
        DailyLoginBonus.singleton.lastGamePlayDate = DateTime.Now.AddDays(-daysAgo);
        DailyLoginBonus.singleton.currentLoginBonus = streak;
        Play.Click("DailyBonus");
    }

    [Fact]
    public void ANextDayVisitRaisesTheStreakAndContinuePaysIt()
    {
        Play.ToMenu();
        // A gap of 1.1 days at streak 3 offers 40 fuel and hides Play until continue pays it,
        // taking fuel from 0 to 40; opening the bonus again then offers no continue.
        Check(1.1, 3);
        Assert.Equal("40", Play.Text("BonusValue"));
        Assert.False(Play.Shows("Play"));
        Play.Click("BonusContinue");
        Assert.Equal(40, PlayerManager.singleton.fuelCollected);
        Assert.False(Play.Shows("DailyBonusPanel"));
        Assert.True(Play.Shows("Play"));
        Play.Click("DailyBonus");
        Assert.False(Play.Shows("BonusContinue"));

        Check(1.1, 3);
        // Taking the ad instead doubles the offer to 80, so fuel goes from 40 to 120.
        Play.Click("BonusAd");
        Play.Wait(1.1f);
        Assert.Equal("80", Play.Text("DoubleBonusValue"));
        Play.Click("DoubleBonusContinue");
        Assert.Equal(120, PlayerManager.singleton.fuelCollected);
    }

    /// <summary>
    /// Half a day keeps the streak with no dialog; a next-day gap at streak 8 leaves it at 8; a gap
    /// of 3 days, or a last play 2 days in the future, resets it to 1 and shows the dialog.
    /// </summary>
    [Theory]
    [InlineData(0.5, 3u, 3u, false)]
    [InlineData(1.1, 8u, 8u, true)]
    [InlineData(3, 5u, 1u, true)]
    [InlineData(-2, 5u, 1u, true)]
    public void TheStreakFollowsTheGap(double daysAgo, uint before, uint after, bool dialog)
    {
        Play.ToMenu();
        Check(daysAgo, before);
        Assert.Equal(after, DailyLoginBonus.singleton.currentLoginBonus);
        Assert.Equal(dialog, Play.Shows("BonusDialog"));
    }
}

public class TutorialTests
{
    /// <summary>
    /// Places a pickup prefab at (0, 0.6, 1) and waits 0.05 s so it can be picked up.
    /// </summary>
    static void Pick(GameObject prefab)
    {
        Run.Place(prefab, new Vector3(0, 0.6f, 1));
        Play.Wait(0.05f);
    }

    [Fact]
    public void TheTutorialRunsItsItemsThroughTheGamesEvents()
    {
        Play.Start(tutorialDone: false);
        Play.Wait(1f);
        // After one second the start text is only partly typed out; Space completes it at once.
        string typed = Play.Text("TutorialStartText");
        Assert.InRange(typed.Length, 5, 25);
        EngineHost.PressKey(KeyCode.Space);
        EngineHost.Step();
        Assert.Equal("Welcome to the road!", Play.Text("TutorialStartText"));
        Play.Wait(5f);

        Assert.True(Play.Shows("TutorialSteer"));
        Assert.True(Play.Shows("Left"));
        Assert.True(GroundManager.singleton.playerPlaying);
        // One fuel can moves on to the crate step; more cans keep it there, with no enemies yet,
        // until a crate is picked up, after which the run step has enemies within a second.
        Pick(GroundManager.singleton.fuelCan);
        Play.Wait(0.6f);
        Assert.True(Play.Shows("TutorialCrate"));
        Pick(GroundManager.singleton.fuelCan);
        Play.Wait(3f);
        Assert.True(Play.Shows("TutorialCrate"));
        Assert.Empty(Run.Enemies);
        Pick(AltObstacleManager.singleton.GetCratePrefabBlock().GetComponentInChildren<FuelCrateSpawner>(true).crate.gameObject);
        Play.Wait(0.6f);
        Assert.True(Play.Shows("TutorialRun"));
        Play.Wait(1f);
        Assert.NotEmpty(Run.Enemies);

        // Invulnerability is cleared so the kill ends the run, which brings up the recap step with
        // at least one kill counted.
        Run.Car.invulnerable = 0;
        Run.Kill();
        Play.Wait(0.6f);
        Assert.True(Play.Shows("TutorialRecap"));
        Assert.True(PlayerManager.singleton.carsKilledInRun >= 1);
        Play.Click("Reset");
        while (Play.Shows("Recap")) Play.Click("Skip");
        Play.Click("Unlock");
        Play.Wait(0.6f);
        Assert.True(Play.Shows("TutorialDone"));
        Pick(GroundManager.singleton.fuelCan);
        Play.Wait(3f);
        Assert.True(Play.Shows("TutorialDone"));
        EngineHost.PressKey(KeyCode.Space);
        EngineHost.Step();
        Assert.True(TutorialPanel.singleton.tutorialComplete);
        Play.Wait(0.1f);
        Assert.False(Play.Shows("Tutorial"));
    }

    [Fact]
    public void F11SkipsAnItemAndTheHelpersTopUpTheRun()
    {
        Play.Start(tutorialDone: false);
        Play.Wait(1f);
        // F11 drops the current item at once, and steering follows within 0.6 s.
        EngineHost.PressKey(KeyCode.F11);
        EngineHost.Step();
        Assert.False(Play.Shows("TutorialStart"));
        Play.Wait(0.6f);
        Assert.True(Play.Shows("TutorialSteer"));

        TutorialHelpers helpers = TutorialPanel.singleton.GetComponent<TutorialHelpers>();
        // The helpers top the run up to 104 fuel and one kill, and set the time scale directly.
        helpers.CheckPlayerFuel();
        helpers.CheckEnemiesKilled();
        Assert.Equal(104, PlayerManager.singleton.fuelCollected);
        Assert.Equal(1, PlayerManager.singleton.carsKilledInRun);
        helpers.SetTimescale(0.5f);
        Assert.Equal(0.5f, Time.timeScale);
    }
}

public class SettingsTests
{
    [Fact]
    public void SettingsSwapCamerasSetTheMixerCycleQualityAndKeepTheirValues()
    {
        Play.ToMenu();
        Play.Click("Settings");
        // Projection swaps the perspective camera for the orthographic one and relabels the
        // control.
        Play.Click("Projection");
        Assert.Equal("Orthographic", Play.Text("ProjectionLabel"));
        Assert.True(Play.Shows("Orthographic Camera"));
        Assert.False(Play.Shows("Perspective Camera"));
        // Slider values go straight to the mixer's MusicVol and SFXVol.
        Play.Find("MusicVolume").GetComponent<UnityEngine.UI.Slider>().value = -20;
        Play.Find("SfxVolume").GetComponent<UnityEngine.UI.Slider>().value = -30;
        AudioMixerManager.singleton.audioMixer.GetFloat("MusicVol", out float musicVol);
        AudioMixerManager.singleton.audioMixer.GetFloat("SFXVol", out float sfxVol);
        Assert.Equal(new[] { -20f, -30f }, new[] { musicVol, sfxVol });

        // Quality steps up one level per click and wraps: from 3 to 4, then from 4 back to 0.
        QualitySettings.SetQualityLevel(3);
        Play.Click("Quality");
        Assert.Equal(QualitySettings.names[4], Play.Text("QualityLevel"));
        Play.Click("Quality");
        Assert.Equal(QualitySettings.names[0], Play.Text("QualityLevel"));

        Play.Click("CloseSettings");
        // The mixer is changed behind the settings' back; reopening settings puts the kept -20
        // back and still shows the orthographic label.
        AudioMixerManager.singleton.audioMixer.SetFloat("MusicVol", 0);
        Play.Click("Settings");
        Assert.Equal("Orthographic", Play.Text("ProjectionLabel"));
        AudioMixerManager.singleton.audioMixer.GetFloat("MusicVol", out musicVol);
        Assert.Equal(-20f, musicVol);
    }
}

public class AudioTests
{
    [Fact]
    public void SoundsGoThroughThePoolInTurnAndMusicLoopsAfterItsIntro()
    {
        Play.Start();
        Play.Wait(0.1f);
        SoundManager sound = SoundManager.singleton;
        // The pool holds numSoundEmitters sources, all on the effects mixer group.
        AudioSource[] pool = sound.GetComponentsInChildren<AudioSource>();
        Assert.Equal(sound.numSoundEmitters, pool.Length);
        sound.volume = 50;
        // Sounds take emitters in turn: the first, a 3D repair sound, goes to emitter 0 with full
        // spatial blend at the given position; the second is 2D on emitter 1 with a pitch between
        // 0.8 and 1.2, and the manager's volume stays at 50.
        sound.PlayFX(sound.repair, true, 30, new Vector3(1, 2, 3));
        sound.PlayFX(sound.fuelPickup);
        Assert.Equal(1, pool[0].oneShotsPlayed);
        Assert.Equal(1f, pool[0].spatialBlend);
        Assert.Equal(new Vector3(1, 2, 3), pool[0].transform.position);
        Assert.Equal(0f, pool[1].spatialBlend);
        Assert.InRange(pool[1].pitch, 0.8f, 1.2f);
        Assert.Equal(50f, sound.volume);
        Assert.All(pool, a => Assert.Same(AudioMixerManager.singleton.sfxGroup, a.outputAudioMixerGroup));

        AudioSource music = MusicManager.singleton.GetComponent<AudioSource>();
        Assert.Same(MusicManager.singleton.musicIntro, music.clip);
        Assert.Same(AudioMixerManager.singleton.musicGroup, music.outputAudioMixerGroup);
        // The intro plays first on the music group; after 4.1 s the looping clip replaces it and
        // keeps playing.
        Play.Wait(4.1f);
        Assert.Same(MusicManager.singleton.musicLoop, music.clip);
        Assert.True(music.loop && music.isPlaying);
        Assert.Same(AudioMixerManager.singleton.sfxGroup, PlayerManager.singleton.playerCar.GetComponent<AudioSource>().outputAudioMixerGroup);
    }
}

public class UpgradeTests
{
    [Fact]
    public void TheMagnetAndDoubleFuelAdsEnableThemAndLockTheirButtons()
    {
        Play.ToMenu();
        // Each ad button, after its 1.1 s ad, turns its upgrade on, hides its blocker and makes
        // itself non-interactable; the disable buttons turn both off and make the magnet button
        // usable again.
        Play.Click("Magnet");
        Play.Wait(1.1f);
        Play.Click("DoubleFuel");
        Play.Wait(1.1f);
        Assert.True(PlayerManager.singleton.hasMagnet);
        Assert.False(Play.Shows("MagnetBlocker"));
        Assert.False(Play.Find("Magnet").GetComponent<UnityEngine.UI.Button>().interactable);
        Assert.True(GroundManager.singleton.useDoubleCans);
        Assert.False(Play.Shows("DoubleFuelBlocker"));
        Assert.False(Play.Find("DoubleFuel").GetComponent<UnityEngine.UI.Button>().interactable);

        Play.Click("DisableMagnet");
        Play.Click("DisableDoubleFuel");
        Assert.False(PlayerManager.singleton.hasMagnet);
        Assert.False(GroundManager.singleton.useDoubleCans);
        Assert.True(Play.Find("Magnet").GetComponent<UnityEngine.UI.Button>().interactable);
    }
}

public class ShareTests
{
    [Fact]
    public void ShareWritesTheDeathScreenshotAndTwitterOpensTheTweet()
    {
        Run.Begin();
        Run.Kill();
        Play.Wait(0.6f);
        Play.Click("Share");
        // Share hands the death screenshot, saved in the data folder, to the native share.
        string path = Path.Combine(Application.persistentDataPath, "captureScreenshot.png");
        Assert.Equal(path, NativeShare.shared.Last());
        byte[] png = File.ReadAllBytes(path);
        // A PNG opens with an 8-byte signature, whose first four bytes are 137 80 78 71, then the
        // IHDR chunk's 4-byte length and 4-byte type, so bytes 16 to 19 hold the width,
        // big-endian.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
        Assert.Equal(Screen.width, png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19]);

        Play.Click("Reset");
        while (Play.Shows("Recap")) Play.Click("Skip");
        // Twitter opens a tweet address, checked as the last URL opened.
        Play.Click("Twitter");
        Assert.Equal("https://twitter.com/intent/tweet?text=TEST&lang=en", Application.openedUrls.Last());
    }
}

public class ScreenshotTests
{
    /// <summary>
    /// Reads a PNG's width from bytes 16 to 19, big-endian, as in the share test.
    /// </summary>
    static int Width(string path)
    {
        byte[] png = File.ReadAllBytes(path);
        return png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
    }

    [Fact]
    public void KeysAndButtonsWriteTheirScreenshots()
    {
        Play.ToMenu();
        if (Directory.Exists("ScreenShots")) Directory.Delete("ScreenShots", true);
        // F12 writes one file into ScreenShots at ten times the screen width; L writes wrTest.png
        // in the data folder at screen width.
        EngineHost.PressKey(KeyCode.F12);
        EngineHost.Step();
        Assert.Equal(Screen.width * 10, Width(Directory.GetFiles("ScreenShots").Single()));
        EngineHost.PressKey(KeyCode.L);
        EngineHost.Step();
        Assert.Equal(Screen.width, Width(Path.Combine(Application.persistentDataPath, "wrTest.png")));

        // The two settings test buttons write their files to the working folder, so old copies are
        // deleted first.
        File.Delete("testImmediateScreenshot.png");
        File.Delete("testWaitScreenshot.png");
        Play.Click("Settings");
        Play.Click("ScreenShotTest");
        Play.Click("WaitScreenShotTest");
        Assert.True(File.Exists("testImmediateScreenshot.png") && File.Exists("testWaitScreenshot.png"));
    }
}

public class CreditsTests
{
    [Fact]
    public void CreditsShowTheVersion()
    {
        Play.ToMenu();
        Play.Click("Credits");
        Play.Wait(0.05f);
        // The credits show the application version.
        Assert.Equal(Application.version, Play.Text("Version"));
    }
}

public class EffectsTests
{
    [Fact]
    public void BlockEffectsRunAsTheCarHitsThem()
    {
        PlayerVehicle car = Run.Begin();
        car.invulnerable = 1000;
        // After 0.05 s the block at z -15 has no Spawner child, and its cactus at (-3, 0, 12)
        // carries the current ground texture and moves up and down.
        GameObject block = Run.Place(AltObstacleManager.singleton.GetPrefabBlock(), new Vector3(0, 0, -15));
        Play.Wait(0.05f);
        Assert.Null(block.transform.Find("Spawner"));
        Transform doodad = block.transform.Find("Cactus(Clone)").Find("CactusMesh");
        Assert.Same(AltObstacleManager.singleton.GetCurrentTexture(), doodad.GetComponent<MeshRenderer>().material.mainTexture);
        float y = doodad.localPosition.y;
        Play.Wait(0.3f);
        Assert.NotEqual(y, doodad.localPosition.y);
        Assert.Equal(new Vector3(-3, 0, 12), doodad.parent.localPosition);
        Assert.All(Play.Sounds, a => Assert.NotNull(a.outputAudioMixerGroup));

        // The barrel's splash emits 5 particles and plays its sound within 0.1 s, and stops
        // emitting half a second later.
        ParticleSystem splash = block.transform.Find("Barrel").GetComponentInChildren<ParticleSystem>();
        Assert.True(splash.emission.enabled);
        Play.Wait(0.1f);
        Assert.Equal(5, splash.particleCount);
        Assert.True(block.transform.Find("Barrel").GetComponent<AudioSource>().isPlaying);
        Play.Wait(0.5f);
        Assert.False(splash.emission.enabled);

        // The crate spawner puts its crate at its own position and parents it to itself.
        FuelCrateSpawner spawner = Run.Place(AltObstacleManager.singleton.GetCratePrefabBlock(), new Vector3(30, 0, 0)).GetComponentInChildren<FuelCrateSpawner>();
        Play.Wait(0.05f);
        Assert.Equal(spawner.transform.position, spawner.go.transform.position);
        Assert.Same(spawner.transform, spawner.go.transform.parent);
    }

    [Fact]
    public void TheDeathScreenshotPassesTheScreenEdgeFade()
    {
        Run.Begin();
        Run.Kill();
        Play.Wait(0.6f);
        // The corner pixel of the death screenshot's render texture must keep the camera
        // background's blue to one decimal place.
        Color frame = Camera.main.backgroundColor;
        Texture2D shot = new Texture2D(1, 1);
        RenderTexture.active = PlayerManager.singleton.rentex;
        shot.ReadPixels(new Rect(0, 0, 1, 1), 0, 0);
        RenderTexture.active = null;
        Assert.Equal(frame.b, shot.GetPixel(0, 0).b, 1);
    }
}

public class CollisionTesterTests
{
    [Fact]
    public void TheTesterMovesWithTheKeysAndRecordsTheAngleOfItsHit()
    {
        Play.ToMenu();
        CollisionTester tester = Play.Find("CollisionTester").GetComponent<CollisionTester>();
        // Holding W drives the tester forward at 5; after release it stops, and the angle recorded
        // from its hit is 0 to one decimal place.
        EngineHost.HoldKey(KeyCode.W);
        Play.Wait(0.1f);
        Assert.Equal(new Vector3(0, 0, 5), tester.GetComponent<Rigidbody>().velocity);
        Play.Wait(1f);
        EngineHost.ReleaseKey(KeyCode.W);
        Assert.Equal(0f, tester.angle, 1);
        Play.Wait(0.1f);
        Assert.Equal(Vector3.zero, tester.GetComponent<Rigidbody>().velocity);
    }
}
