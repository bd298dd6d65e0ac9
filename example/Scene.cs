// Scene 0 built in code: the objects the game's scripts expect, their fields set and their controls
// wired, as the engine's scene file would hold them. Art and sound are blank placeholders.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Build creates every object of the scene in dependency order and fills in the public fields that
/// scripts would otherwise get from the editor. Small factories (Obj, Label, Btn, Mat, Fx, Clip,
/// Box) make the parts, and prefab-style roots come from EngineHost.Prefab. SetPrivate writes
/// non-public fields by reflection. Buttons get their click listeners as they are made, and several
/// listeners close over objects built earlier, so an object must exist before anything that wires
/// to it. The static blank texture is set at the start of Build and is read by every Mat call.
/// </summary>
public static class Scene
{
    /// <summary>
    /// The same count drives the car list and the purchase list, so CarEntity.id "car3" lines up
    /// with IAPCar.productID "car3".
    /// </summary>
    public const int CarCount = 5;
    /// <summary>
    /// Every car gets this many skins. Only skin 0 starts unlocked.
    /// </summary>
    public const int SkinsPerCar = 3;

    /// <summary>
    /// Each material made by Mat shares this 4x4 texture as its main texture.
    /// </summary>
    static Texture2D blank;

    public static void Build(int index)
    {
        // Assigned before any Mat call in Build, because Mat reads it.
        blank = new Texture2D(4, 4) { name = "Blank" };

        // Cameras
        GameObject mainCamera = Obj("Main Camera");
        mainCamera.tag = "MainCamera";
        // Sits 12 up and 14 behind the origin, pitched 40 degrees down toward the road.
        mainCamera.transform.position = new Vector3(0, 12, -14);
        mainCamera.transform.rotation = Quaternion.Euler(40, 0, 0);
        mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<CameraShake>();
        mainCamera.AddComponent<ScreenEdgeFade>().mat = Mat("EdgeFade");
        GameObject perspective = Obj("Perspective Camera");
        perspective.AddComponent<Camera>();
        // Created inactive. ProjectionToggle later gets both this and the perspective camera.
        GameObject ortho = Obj("Orthographic Camera", null, false);
        ortho.AddComponent<Camera>().orthographic = true;
        Camera carSelectCamera = Obj("CarSelectCamera").AddComponent<Camera>();

        // Managers that others read in their own Awake or Start come first.
        GameObject managers = Obj("Managers");
        AudioMixerManager mixer = Obj("AudioMixerManager", managers.transform).AddComponent<AudioMixerManager>();
        mixer.audioMixer = new AudioMixer { name = "Mixer" };
        // Both groups reference the one mixer, and audio components are routed into them by source
        // type.
        mixer.sfxGroup = new AudioMixerGroup { name = "SFX", audioMixer = mixer.audioMixer };
        mixer.musicGroup = new AudioMixerGroup { name = "Music", audioMixer = mixer.audioMixer };

        SoundManager sound = Obj("SoundManager", managers.transform).AddComponent<SoundManager>();
        sound.carSelectHover = Clip("Hover");
        sound.fuelPickup = Clip("Fuel");
        sound.cratePickup = Clip("Crate");
        sound.wilhelm = Clip("Wilhelm");
        sound.repair = Clip("Repair");
        sound.carcar = new[] { Clip("CarCar1"), Clip("CarCar2") };
        sound.carwood = new[] { Clip("CarWood1"), Clip("CarWood2") };
        sound.carrock = new[] { Clip("CarRock1"), Clip("CarRock2") };

        GameObject music = Obj("MusicManager", managers.transform);
        music.AddComponent<AudioSource>();
        MusicManager musicManager = music.AddComponent<MusicManager>();
        // The lengths set the sample counts: 4 s at 44100 Hz gives 176400 samples, and the loop
        // gets 352800.
        musicManager.musicIntro = Clip("MusicIntro", 4f);
        musicManager.musicLoop = Clip("MusicLoop", 8f);
        music.AddComponent<AddToMixerGroup>();
        // The value 1 goes through SetPrivate, which turns it into the field's enum type when the
        // field is an enum. The music volume slider below uses the same value 1, and the sound
        // slider uses 0.
        SetPrivate(music.GetComponent<AddToMixerGroup>(), "sourceType", 1);

        ExplosionManager explosions = Obj("ExplosionManager", managers.transform).AddComponent<ExplosionManager>();
        // Each effect is a child of its manager, so it moves and activates with it.
        explosions.sparks = Fx("Sparks", explosions.transform);
        explosions.explosion = Fx("Explosion", explosions.transform);

        StaticParticleSystem statics = Obj("StaticParticleSystem", managers.transform).AddComponent<StaticParticleSystem>();
        statics.oil = Fx("Oil", statics.transform);
        statics.wrenches = Fx("Wrenches", statics.transform);
        statics.crates = Fx("Crates", statics.transform);

        CarManager carManager = Obj("CarManager", managers.transform).AddComponent<CarManager>();
        carManager.texGreyscale = new Texture2D(4, 4) { name = "Greyscale" };
        carManager.carUnlockCost = 100;
        carManager.carList = new List<CarEntity>();
        // Car i is named "Car i+1" with id "car"+i. Only car0 starts unlocked. Car index 2 gets
        // the CITY terrain, and all the others get DEFAULT.
        for (int i = 0; i < CarCount; i++)
        {
            CarEntity car = new CarEntity
            {
                name = "Car " + (i + 1),
                id = "car" + i,
                isUnlocked = i == 0,
                displayName = true,
                skins = new List<Skin>(),
                terrain = i == 2 ? CarEntity.TERRAIN.CITY : CarEntity.TERRAIN.DEFAULT,
                carSelectionPrefab = SelectionPrefab(i),
                carPlayerPrefab = PlayerPrefab(i),
            };
            for (int s = 0; s < SkinsPerCar; s++)
            {
                // Each skin's id and texture name are the same string, for example "car1_skin2".
                car.skins.Add(new Skin { id = car.id + "_skin" + s, skinTex = new Texture2D(4, 4) { name = car.id + "_skin" + s }, isUnlocked = s == 0 });
            }
            // The current skin starts as the one unlocked skin.
            car.currentSkin = car.skins[0];
            // The card made for this car is pointed back at the car and its first skin.
            CarSelectButton card = car.carSelectionPrefab.GetComponent<CarSelectButton>();
            card.carID = car;
            card.skinID = car.skins[0];
            carManager.carList.Add(car);
        }

        // The road
        AltObstacleManager obstacles = Obj("AltObstacleManager", managers.transform).AddComponent<AltObstacleManager>();
        // The cans hold 1 and 2 fuel. The crate holds 100 and is flagged as a crate. The repair
        // kit is tagged Repair and so gets no fuel component.
        GameObject fuelCan = Pickup("FuelCan", "Fuel", 1, false);
        GameObject doubleFuelCan = Pickup("DoubleFuelCan", "Fuel", 2, false);
        GameObject crate = Pickup("Crate", "Fuel", 100, true);
        GameObject repair = Pickup("RepairKit", "Repair", 0, false);
        // The hugeness range is 2 to 3 for the rock and 0.5 to 2 for the fence.
        Obstacle rock = ObstaclePrefab("Rock", 2f, 3f);
        Obstacle fence = ObstaclePrefab("Fence", 0.5f, 2f);
        GameObject cactus = Doodad("Cactus");
        GameObject block = Block(cactus);
        GameObject rare = RareBlock();
        GameObject crateBlock = EngineHost.Prefab("CrateBlock");
        // The spawner sits 10 units ahead inside the crate block and spawns the same FuelCrate the
        // ground uses as its low crate.
        FuelCrateSpawner spawner = Obj("CrateSpawner", crateBlock.transform).AddComponent<FuelCrateSpawner>();
        spawner.transform.localPosition = new Vector3(0, 0, 10);
        spawner.crate = crate.GetComponent<FuelCrate>();
        GameObject canyon = Obj("Canyon");
        GameObject city = Obj("City");
        // Both collections are private fields and are set by reflection. Each has two colour sets
        // built from the same prefabs, differing only in texture name and in its scenery object
        // (canyon or city).
        SetPrivate(obstacles, "defaultCollection", new AltObstacleCollection
        {
            colourSets = new List<AltColourSet> { ColourSet("Desert", rock, fence, cactus, block, rare, crateBlock), ColourSet("Dusk", rock, fence, cactus, block, rare, crateBlock) },
            canyonMeshObjects = new[] { canyon },
        });
        SetPrivate(obstacles, "cityCollection", new AltObstacleCollection
        {
            colourSets = new List<AltColourSet> { ColourSet("Street", rock, fence, cactus, block, rare, crateBlock), ColourSet("Night", rock, fence, cactus, block, rare, crateBlock) },
            canyonMeshObjects = new[] { city },
        });

        GameObject highScoreBar = Obj("HighScoreBar");
        GroundManager ground = Obj("Ground").AddComponent<GroundManager>();
        // Matches Tile.tileLength and the 20-deep road box centred at z 10, so each tile covers
        // local z 0 to 20.
        ground.tileSizeZ = 20;
        ground.moveSpeed = 20;
        // Random obstacles fall in x from -12 to 12, well inside the walls. The road box is 40
        // wide, spanning -20 to 20, and the walls stand just outside it.
        ground.randObsMinX = -12;
        ground.randObsMaxX = 12;
        ground.randomControl = 0.3f;
        ground.fuelCan = fuelCan;
        ground.doubleFuelCan = doubleFuelCan;
        ground.repairObj = repair;
        ground.lowCrate = crate.GetComponent<FuelCrate>();
        ground.highScoreBar = highScoreBar.transform;
        ground.altObsManager = obstacles;
        // Ten tiles give 200 units of road.
        for (int i = 0; i < 10; i++)
        {
            GameObject tile = Obj("Tile" + i, ground.transform);
            // Kinematic, so the tiles are moved by script and physics does not push them.
            tile.AddComponent<Rigidbody>().isKinematic = true;
            // The box is 1 high and centred at y -0.5, so its top is the road surface at y 0.
            Box(tile, new Vector3(40, 1, 20), new Vector3(0, -0.5f, 10), false);
            tile.AddComponent<MeshRenderer>().sharedMaterial = Mat("Road");
            Tile t = tile.AddComponent<Tile>();
            t.tileLength = 20;
            t.obsSpawnX = 12;
            foreach (float x in new[] { -20.5f, 20.5f })
            {
                GameObject wall = Obj(x < 0 ? "WallLeft" : "WallRight", tile.transform);
                wall.tag = "Wall";
                // At x ±20.5 a 1-wide wall covers 20 to 21 on the right (and -21 to -20 on the
                // left), touching the road's edge.
                wall.transform.localPosition = new Vector3(x, 0, 0);
                Box(wall, new Vector3(1, 4, 20), new Vector3(0, 2, 10), false);
            }
        }

        EnemyManager enemies = Obj("EnemyManager", managers.transform).AddComponent<EnemyManager>();
        // Enemies appear 25 units behind the origin, head for an idle point 12 ahead, and are
        // spread by x offsets of 10. At most 4 exist at once.
        enemies.spawnPoint = Obj("EnemySpawn").transform;
        enemies.spawnPoint.position = new Vector3(0, 0, -25);
        enemies.idlePoint = Obj("EnemyIdle").transform;
        enemies.idlePoint.position = new Vector3(0, 0, 12);
        enemies.pointXoffsets = 10;
        enemies.maxEnemies = 4;
        enemies.enemies = new List<Vehicle>();
        // Each kind is built with CarBody at 1 hp, unlike the player's 3.
        enemies.enemyPrefabs = new EnemyVehicle[] { EnemyPrefab<BasherEnemy>("Basher"), EnemyPrefab<RammerEnemy>("Rammer") };

        GameObject magnetIcon = Obj("MagnetIcon");
        magnetIcon.AddComponent<MeshRenderer>().sharedMaterial = Mat("Magnet");

        // Services
        AdManager ads = Obj("AdManager", managers.transform).AddComponent<AdManager>();
        IAPManager iap = Obj("IAPManager", managers.transform).AddComponent<IAPManager>();
        iap.carIAPList = new List<IAPCar>();
        for (int i = 0; i < CarCount; i++)
        {
            // One product id per store for each car, for example car0, apple.car0 and play.car0.
            iap.carIAPList.Add(new IAPCar { name = "Car " + (i + 1), productID = "car" + i, productIDApple = "apple.car" + i, productIDGooglePlay = "play.car" + i });
        }
        IAPManager_Old iapOld = Obj("IAPManager_Old", managers.transform).AddComponent<IAPManager_Old>();
        // Escape belongs to the exit dialog, so this manager's own Update (quit on Escape) is left off;
        // Awake, which signs in and loads, runs all the same.
        PlayServicesManagerOld play = Obj("PlayServicesManager", managers.transform).AddComponent<PlayServicesManagerOld>();
        play.enabled = false;
        NativeShare share = Obj("NativeShare", managers.transform).AddComponent<NativeShare>();
        ShareToSocialMedia social = Obj("ShareToSocialMedia", managers.transform).AddComponent<ShareToSocialMedia>();
        Obj("ScreenShot", managers.transform).AddComponent<ScreenShot>();
        ScreenShotCaptureTest shots = Obj("ScreenShotCaptureTest", managers.transform).AddComponent<ScreenShotCaptureTest>();
        ExitGame exit = Obj("ExitGame", managers.transform).AddComponent<ExitGame>();

        // The main canvas: HUD, menu and death screen in the overlay, panels beside it.
        GameObject canvas = Obj("Canvas");
        // The canvas is sized to the screen as it is at build time.
        canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        Canvas canvasComponent = canvas.AddComponent<Canvas>();
        GameObject overlay = Obj("Overlay", canvas.transform);
        PlayerManager player = Obj("PlayerManager").AddComponent<PlayerManager>();
        player.fuelDisplay = Label("Fuel", overlay.transform);
        player.fuelDisplay.transform.position = new Vector3(80, 330, 0);
        player.killsDisplay = Label("Kills", Obj("KillsPanel", overlay.transform).transform);
        player.chestSpriteHolder = Obj("Chests", overlay.transform);
        // Three chest images, Chest1 to Chest3, are children of the holder.
        for (int i = 1; i <= 3; i++) Obj("Chest" + i, player.chestSpriteHolder.transform).AddComponent<Image>();
        player.leftButton = Obj("Left", overlay.transform).AddComponent<ButtonPress>();
        player.rightButton = Obj("Right", overlay.transform).AddComponent<ButtonPress>();
        player.boostButton = Obj("Boost", overlay.transform).AddComponent<ButtonPress>();
        player.breakButton = Obj("Brake", overlay.transform).AddComponent<ButtonPress>();
        player.magnetIcon = magnetIcon;
        // The render texture matches the screen size, with a 24-bit depth buffer.
        player.rentex = new RenderTexture(Screen.width, Screen.height, 24);
        player.share = share;

        GameObject death = Obj("DeathScreen", overlay.transform);
        // No listener is added here. StartRecap is attached to this button once the recap exists.
        player.resetButton = Btn("Reset", death.transform, null);
        player.continueButton = Btn("Continue", death.transform, ads.ShowRewardedAdContinue);
        player.shareButton = Btn("Share", death.transform, player.ShareButton);

        GameObject select = Obj("SelectPanel", overlay.transform);
        player.selectPanel = select.transform;
        select.AddComponent<SaveOnEnable>();
        ButtonPress play_ = Obj("Play", select.transform).AddComponent<ButtonPress>();
        PlayButton playButton = play_.gameObject.AddComponent<PlayButton>();
        playButton.playButton = play_;
        playButton.pressEvent = new UnityEvent();
        // The play event restarts the game through the player manager.
        playButton.pressEvent.AddListener(player.RestartGameButton);

        CarSelectMenuNew carSelect = Obj("CarSelect", select.transform).AddComponent<CarSelectMenuNew>();
        carSelect.carTypeText = Label("CarName", select.transform);
        carSelect.carsUnlockedText = Label("CarsUnlocked", select.transform);
        carSelect.carSelectButton = Btn("Select", select.transform, SelectAndRebuild(carSelect.SelectCar, player));
        carSelect.carLockedButton = Btn("Locked", select.transform, null);
        carSelect.canvas = canvasComponent;
        GameObject carList = Obj("CarList", select.transform);
        // The car list and its centre trigger share the height 1000. The store's carousel uses
        // 2000 for both in the same way.
        carList.transform.position = new Vector3(100 - Screen.width / 2f, 1000, 0);
        carSelect.layoutGroup = carList.AddComponent<HorizontalLayoutGroup>();
        carSelect.carColumnPrefab = EngineHost.Prefab("Column");
        // Columns are 250 by 250, the same size as each car card.
        carSelect.carColumnPrefab.AddComponent<RectTransform>().sizeDelta = new Vector2(250, 250);
        carSelect.carColumnPrefab.AddComponent<CarColumn>().content = Obj("Content", carSelect.carColumnPrefab.transform).transform;
        Centre("SelectCentre", select.transform, 1000);

        player.magnetButton = Btn("Magnet", select.transform, ads.ShowRewardedAdActivateMagnet);
        player.blocker = Obj("MagnetBlocker", select.transform);
        // The double-fuel button and its blocker belong to the ground manager, while the magnet
        // pair belongs to the player.
        ground.doubleFuelButton = Btn("DoubleFuel", select.transform, ads.ShowRewardedAdActivateDoubleFuel);
        ground.blocker = Obj("DoubleFuelBlocker", select.transform);
        Btn("DisableMagnet", select.transform, player.DisableMagnet);
        Btn("DisableDoubleFuel", select.transform, ground.DisableDoubleFuel);
        Btn("Twitter", select.transform, social.ShareToTwitter);

        // Settings
        GameObject settingsPanel = Obj("SettingsPanel", canvas.transform);
        SettingsManager settings = settingsPanel.AddComponent<SettingsManager>();
        ProjectionToggle projection = Obj("Projection", settingsPanel.transform).AddComponent<ProjectionToggle>();
        Button projectionButton = projection.gameObject.AddComponent<Button>();
        projectionButton.onClick.AddListener(projection.ToggleProjection);
        projection.toggleButtonText = Label("ProjectionLabel", settingsPanel.transform, "Perspective");
        projection.cameraPerspective = perspective;
        projection.cameraOrtho = ortho;
        settings.projectionToggle = projection;
        settings.projectionToggleText = projection.toggleButtonText;
        // Both sliders run from -80 to 0. The last argument picks the source type: 1 for music, 0
        // for sound effects.
        settings.musicSlider = VolumeSlider("MusicVolume", settingsPanel.transform, 1);
        settings.soundSlider = VolumeSlider("SfxVolume", settingsPanel.transform, 0);
        settings.qualityLevelText = Label("QualityLevel", settingsPanel.transform);
        Btn("Quality", settingsPanel.transform, settings.OnQualityLevelButtonPressed);
        Btn("CloseSettings", settingsPanel.transform, () => settingsPanel.SetActive(false));
        // Settings are applied each time the panel opens, after it is shown.
        Btn("Settings", select.transform, () =>
        {
            settingsPanel.SetActive(true);
            settings.ApplySettings();
        });
        Btn("SignOut", settingsPanel.transform, play.SignOutUser);
        Btn("SaveGame", settingsPanel.transform, play.SaveGame);
        Btn("DeleteSave", settingsPanel.transform, play.DeleteSaveData);
        Btn("ScreenShotTest", settingsPanel.transform, shots.ScreenShotTest);
        Btn("WaitScreenShotTest", settingsPanel.transform, shots.WaitScreenShotTest);

        // The older carousel and the store
        GameObject store = Obj("StorePanel", canvas.transform, false);
        // The older menu component sits on the store's centre trigger at height 2000.
        CarSelectMenu oldSelect = Centre("StoreCentre", store.transform, 2000).gameObject.AddComponent<CarSelectMenu>();
        oldSelect.carTypeText = Label("StoreCarName", store.transform);
        oldSelect.carsUnlockedText = Label("StoreCarsUnlocked", store.transform);
        oldSelect.carSelectButton = Btn("StoreSelect", store.transform, SelectAndRebuild(oldSelect.SelectCar, player));
        GameObject storeList = Obj("StoreList", store.transform);
        storeList.transform.position = new Vector3(100 - Screen.width / 2f, 2000, 0);
        oldSelect.scrollContentLayout = storeList.AddComponent<HorizontalLayoutGroup>();
        oldSelect.menuCanvasTransform = (RectTransform)canvas.transform;
        // Matches the 250-wide cards placed in the store list.
        oldSelect.contentElementWidth = 250;
        Btn("Store", select.transform, () => store.SetActive(true));
        Btn("CloseStore", store.transform, () => store.SetActive(false));
        Btn("BuyConsumable", store.transform, iapOld.BuyConsumable);
        Btn("BuyNonConsumable", store.transform, iapOld.BuyNonConsumable);
        Btn("BuySubscription", store.transform, iapOld.BuySubscription);
        Btn("RestorePurchases", store.transform, iapOld.RestorePurchases);

        // Credits
        GameObject credits = Obj("CreditsPanel", canvas.transform, false);
        credits.AddComponent<CreditsScreen>().versionText = Label("Version", credits.transform);
        Btn("Credits", select.transform, () => credits.SetActive(true));
        Btn("CloseCredits", credits.transform, () => credits.SetActive(false));

        // Daily bonus
        GameObject bonusPanel = Obj("DailyBonusPanel", canvas.transform);
        DailyLoginBonus bonus = bonusPanel.AddComponent<DailyLoginBonus>();
        bonus.baseBonusValue = 10;
        bonus.backgroundImage = bonusPanel.AddComponent<Image>();
        bonus.backgroundImage.enabled = false;
        bonus.bonusDialog = Obj("BonusDialog", bonusPanel.transform, false).transform;
        bonus.bonusValueText = Label("BonusValue", bonus.bonusDialog);
        Btn("BonusContinue", bonus.bonusDialog, bonus.Continue);
        Btn("BonusAd", bonus.bonusDialog, ads.ShowRewardedAdActivateLoginBonus);
        bonus.doubleBonusDialog = Obj("DoubleBonusDialog", bonusPanel.transform, false).transform;
        bonus.doubleBonusValueText = Label("DoubleBonusValue", bonus.doubleBonusDialog);
        Btn("DoubleBonusContinue", bonus.doubleBonusDialog, bonus.Continue);
        // The overlay is the element hidden while a bonus is displayed.
        bonus.elementsToDisableOnDisplay = new List<GameObject> { overlay };
        // Both dialogs are hidden, the status is checked, and the panel then stays active only if
        // that check turned the bonus dialog on.
        Btn("DailyBonus", select.transform, () =>
        {
            bonus.bonusDialog.gameObject.SetActive(false);
            bonus.doubleBonusDialog.gameObject.SetActive(false);
            bonus.CheckBonusStatus();
            bonusPanel.SetActive(bonus.bonusDialog.gameObject.activeSelf);
        });

        // Fuel sprites fly from a picked-up can to the fuel text.
        FuelSpriteParticle sprites = Obj("FuelSpriteParticle", canvas.transform).AddComponent<FuelSpriteParticle>();
        // 0.1 s at 44100 Hz is 4410 samples.
        sprites.gameObject.AddComponent<AudioSource>().clip = Clip("FuelTick", 0.1f);
        sprites.gameObject.AddComponent<AddToMixerGroup>();
        sprites.target = player.fuelDisplay.transform;
        sprites.particles = new List<FuelSprite>();
        // A pool of 30 sprites flies toward the fuel text, each at a speed set between 5 and 10.
        for (int i = 0; i < 30; i++)
        {
            FuelSprite f = Obj("FuelSprite", sprites.transform).AddComponent<FuelSprite>();
            f.gameObject.AddComponent<Image>();
            f.minSpeed = 5;
            f.maxSpeed = 10;
            sprites.particles.Add(f);
        }

        // Pop-ups over everything
        GameObject popups = Obj("PopupCanvas");
        ads.UIblocker = Obj("AdBlocker", popups.transform);
        ads.countdownBlocker = Obj("Countdown", popups.transform);
        ads.countdownText = Label("CountdownText", ads.countdownBlocker.transform);
        ads.noAdsDialog = Obj("NoAdsDialog", popups.transform, false);
        Btn("CloseNoAds", ads.noAdsDialog.transform, () => ads.noAdsDialog.SetActive(false));
        exit.exitDialog = Obj("ExitDialog", popups.transform, false);
        Btn("CloseExit", exit.exitDialog.transform, exit.CloseDialog);
        Btn("Exit", exit.exitDialog.transform, exit.Exit);
        GameObject processing = Obj("PurchaseProcessing", popups.transform, false);
        GameObject failed = Obj("PurchaseFailed", popups.transform, false);
        GameObject success = Obj("PurchaseSuccess", popups.transform, false);
        Btn("ClosePurchaseFailed", failed.transform, () => failed.SetActive(false));
        Btn("ClosePurchaseSuccess", success.transform, () => success.SetActive(false));
        iap.carPurchaseProcessingDialog = processing;
        iap.carPurchaseFailedDialog = failed;
        oldSelect.carPurchaseProcessingDialog = processing;
        oldSelect.carPurchaseSuccessDialog = success;
        // The Buy button acts as the old menu's locked button. It shows the processing dialog,
        // which the IAP manager and the old menu both hold, and then starts the car purchase.
        oldSelect.carLockedButton = Btn("Buy", store.transform, () =>
        {
            processing.SetActive(true);
            iap.BuyCar();
        });

        // The car unlock view
        GameObject unlockView = Obj("CarUnlockView", null, false);
        unlockView.transform.position = new Vector3(0, 500, 0);
        unlockView.AddComponent<Camera>();
        CarUnlockMenu unlock = unlockView.AddComponent<CarUnlockMenu>();
        ads.carUnlockMenu = unlock;
        unlock.carCage = Obj("Cage", unlockView.transform).AddComponent<CameraShake>();
        unlock.carRotatePoint01 = Obj("RotatePoint1", unlockView.transform).transform;
        unlock.carRotatePoint02 = Obj("RotatePoint2", unlockView.transform).transform;
        unlock.carRotatePoint03 = Obj("RotatePoint3", unlockView.transform).transform;
        unlock.rotateSpeed = 1;
        unlock.mainUI = canvas;
        unlock.uiElementsToEnable = new[] { overlay };
        unlock.unlockButton = Btn("Unlock", unlockView.transform, unlock.BeginUnlock);
        Label("UnlockLabel", unlock.unlockButton.transform);
        // The view is hidden after Continue(false) has run.
        unlock.continueButton = Btn("UnlockContinue", unlockView.transform, () =>
        {
            unlock.Continue(false);
            unlockView.SetActive(false);
        });
        // The continue and try-again buttons start hidden.
        unlock.continueButton.gameObject.SetActive(false);
        unlock.tryAgainButton = Btn("TryAgain", unlockView.transform, unlock.ContinueFreeSpin).gameObject;
        unlock.tryAgainButton.SetActive(false);

        // The end of round recap
        GameObject recapPanel = Obj("RecapPanel");
        GameObject recapObject = Obj("Recap", recapPanel.transform);
        EndRoundRecap recap = recapObject.AddComponent<EndRoundRecap>();
        ads.endRoundRecap = recap;
        player.recap = recap;
        Slider killBar = Obj("KillBar", recapObject.transform).AddComponent<Slider>();
        Label("KillCounter", killBar.transform);
        recap.sliderCrate = Obj("SliderCrate", recapObject.transform);
        recap.crateRewardDisplay = Label("CrateReward", Obj("CrateRewardPanel", recapObject.transform).transform);
        recap.highScorePannel = Obj("HighScorePanel", recapObject.transform);
        recap.highScoreField = Label("HighScore", recap.highScorePannel.transform);
        recap.giftBoxHolder = Obj("GiftBox", recapObject.transform).transform;
        recap.giftParticles = Fx("GiftParticles", recap.giftBoxHolder);
        recap.carUnlockCamera = unlockView;
        recap.mainUIOverlay = overlay;
        recap.mainCanvas = canvas;
        recap.anim = recapObject.AddComponent<Animation>();
        recap.chestSounds = recapObject.AddComponent<AudioSource>();
        recap.chestCheer = recapObject.AddComponent<AudioSource>();
        recap.scoreSounds = recapObject.AddComponent<AudioSource>();
        recap.scoreCheer = recapObject.AddComponent<AudioSource>();
        // This runs after all four sources exist, so each gets the 1 s Chest clip and the
        // sound-effect group.
        foreach (AudioSource a in recapObject.GetComponents<AudioSource>())
        {
            a.clip = Clip("Chest", 1f);
            a.outputAudioMixerGroup = mixer.sfxGroup;
        }
        // The thresholds are 5, 10 and 20.
        recap.rewardThresholds = new[] { 5, 10, 20 };
        recap.carSelectCamera = carSelectCamera;
        Btn("Skip", recapObject.transform, recap.SkipPressed);
        Btn("EarnFuel", select.transform, ads.ShowRewardedAdEarnFuel);
        // Added here because the recap is built after the death screen. Reset now also starts the
        // recap.
        player.resetButton.onClick.AddListener(recap.StartRecap);

        BoostBreakSFX boostSfx = Obj("BoostBreakSFX").AddComponent<BoostBreakSFX>();
        boostSfx.sfxSource = boostSfx.gameObject.AddComponent<AudioSource>();
        boostSfx.gameObject.AddComponent<AddToMixerGroup>();
        boostSfx.boostSFX = Clip("Boost");
        boostSfx.breakSFX = Clip("Break");
        // Shares the player's boost and brake buttons.
        boostSfx.boostButton = player.boostButton;
        boostSfx.breakButton = player.breakButton;

        // The tutorial
        GameObject tutorialObject = Obj("Tutorial");
        TutorialPanel tutorial = tutorialObject.AddComponent<TutorialPanel>();
        TutorialHelpers helpers = tutorialObject.AddComponent<TutorialHelpers>();
        Btn("TutorialNext", tutorialObject.transform, tutorial.NextTutorialItem);
        Btn("TutorialSkip", tutorialObject.transform, tutorial.SkipTutorialItem);
        // Each item starts inactive and finishes on the named tasks.
        TutorialItem(tutorialObject, "TutorialStart", "Welcome to the road!", 0.5f, new[] { "StartTutorial" });
        TutorialItem steer = TutorialItem(tutorialObject, "TutorialSteer", "Hold Left and Right to steer. Pick up the fuel.", 0.5f, new[] { "PickupFuel" });
        // Starting the steering step resets the game for the tutorial, puts the ground and enemies
        // into tutorial mode, spawns fuel, and shows all four driving buttons.
        steer.OnItemStart.AddListener(() =>
        {
            player.ResetGameTutorial();
            ground.IsInTutorial(true);
            enemies.IsInTutorial(true);
            ground.SpawnTutorialFuel();
            foreach (ButtonPress b in new[] { player.leftButton, player.rightButton, player.boostButton, player.breakButton }) b.gameObject.SetActive(true);
        });
        TutorialItem crateItem = TutorialItem(tutorialObject, "TutorialCrate", "Grab the crate.", 0.5f, new[] { "PickupCrate" });
        crateItem.OnItemStart.AddListener(ground.SpawnTutorialCrate);
        TutorialItem run = TutorialItem(tutorialObject, "TutorialRun", "Now wreck some cars!", 0.5f, new[] { "KillEnemy", "PlayerDied" });
        // The open-play step restores normal time scale and takes the ground and enemies out of
        // tutorial mode.
        run.OnItemStart.AddListener(() =>
        {
            helpers.SetTimescale(1f);
            ground.IsInTutorial(false);
            enemies.IsInTutorial(false);
        });
        TutorialItem recapItem = TutorialItem(tutorialObject, "TutorialRecap", "Spend your fuel on a new car.", 0.5f, new[] { "ReachedCarUnlockScreen", "UnlockedCar" });
        recapItem.OnItemStart.AddListener(helpers.CheckPlayerFuel);
        recapItem.OnItemStart.AddListener(helpers.CheckEnemiesKilled);
        // This item has no tasks, and its end marks the tutorial complete.
        TutorialItem done = TutorialItem(tutorialObject, "TutorialDone", "That's it. Have fun!", 0.5f, new string[0]);
        done.OnItemEnd.AddListener(tutorial.SetTutorialComplete);

        // The logo fades and then shows the overlay.
        GameObject logo = Obj("Logo");
        logo.AddComponent<CanvasGroup>();
        // The logo's target list is the overlay.
        logo.AddComponent<PreGameLogo>().objectsToEnable = new[] { overlay };

        // A debug object off the road, with a block to hit.
        GameObject tester = Obj("CollisionTester");
        // At x 60 the tester is outside the walls, which end at x ±21. Its block sits 3 units
        // ahead.
        tester.transform.position = new Vector3(60, 0, 0);
        tester.AddComponent<Rigidbody>();
        Box(tester, Vector3.one, Vector3.zero, false);
        tester.AddComponent<CollisionTester>();
        GameObject testerBlock = Obj("TesterBlock");
        testerBlock.transform.position = new Vector3(60, 0, 3);
        Box(testerBlock, Vector3.one, Vector3.zero, false);
    }

    /// <summary>
    /// The parent is set before the active flag. Passing false to SetParent keeps the new object's
    /// local position at the parent's origin.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>A Select button: the menu sets the selection, then the player car is made again from it.</summary>
    static UnityAction SelectAndRebuild(UnityAction selectCar, PlayerManager player)
    {
        // The selection is made first, so the rebuilt car reflects it. The old car is deleted
        // before the new one is created.
        return () =>
        {
            selectCar();
            player.DeleteSelectedCar();
            player.CreateSelectedCar();
        };
    }

    /// <summary>
    /// The text defaults to empty.
    /// </summary>
    static Text Label(string name, Transform parent, string text = "")
    {
        Text t = Obj(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Button Btn(string name, Transform parent, UnityAction onClick)
    {
        Button b = Obj(name, parent).AddComponent<Button>();
        // A null action leaves the button with no listener, as used for Reset and Locked.
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    /// <summary>
    /// The source type goes into a non-public field of SliderChangeVol and is converted to an enum
    /// if the field is one.
    /// </summary>
    static Slider VolumeSlider(string name, Transform parent, int sourceType)
    {
        Slider s = Obj(name, parent).AddComponent<Slider>();
        s.minValue = -80;
        s.maxValue = 0;
        SetPrivate(s.gameObject.AddComponent<SliderChangeVol>(), "sourceType", sourceType);
        return s;
    }

    static Material Mat(string name)
    {
        // Every material is named after its argument and shows the shared blank texture, so Build
        // must have set that texture first.
        return new Material(name) { mainTexture = blank };
    }

    static MeshRenderer Mesh(string name, Transform parent)
    {
        // The material carries the same name as the object.
        MeshRenderer r = Obj(name, parent).AddComponent<MeshRenderer>();
        r.sharedMaterial = Mat(name);
        return r;
    }

    static ParticleSystem Fx(string name, Transform parent)
    {
        return Obj(name, parent).AddComponent<ParticleSystem>();
    }

    static AudioClip Clip(string name, float seconds = 0.5f)
    {
        // Mono at 44100 Hz. The length in samples is seconds times 44100, truncated, so the 0.5 s
        // default is 22050 samples.
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    static BoxCollider Box(GameObject go, Vector3 size, Vector3 center, bool trigger)
    {
        BoxCollider b = go.AddComponent<BoxCollider>();
        b.size = size;
        b.center = center;
        b.isTrigger = trigger;
        return b;
    }

    static void SetPrivate(object target, string field, object value)
    {
        // Looks up an instance field, public or not, on the object's runtime type. If no such
        // field exists, f is null and the next line throws.
        FieldInfo f = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        // When the field is an enum, an int such as 1 becomes the enum member with value 1.
        // Otherwise the value is stored as given.
        f.SetValue(target, f.FieldType.IsEnum ? Enum.ToObject(f.FieldType, value) : value);
    }

    /// <summary>The trigger at the centre of a carousel that the cards scroll through.</summary>
    static Transform Centre(string name, Transform parent, float height)
    {
        GameObject centre = Obj(name, parent);
        // x comes from CarSelectButton.SCREEN_X_POS. A kinematic rigidbody carries a unit trigger
        // box for the cards to pass through.
        centre.transform.position = new Vector3(CarSelectButton.SCREEN_X_POS, height, 0);
        centre.AddComponent<Rigidbody>().isKinematic = true;
        Box(centre, Vector3.one, Vector3.zero, true);
        return centre.transform;
    }

    static TutorialItem TutorialItem(GameObject panel, string name, string text, float delay, string[] tasks)
    {
        // The item starts inactive and gets a text label showing the given message.
        TutorialItem item = Obj(name, panel.transform, false).AddComponent<TutorialItem>();
        item.tutorialText = Label(name + "Text", item.transform, text);
        item.textSpeed = 0.02f;
        item.displayDelayTime = delay;
        // Fresh events and a fresh task list, one TaskEvent per name. An empty array gives an
        // empty list.
        item.OnItemStart = new UnityEvent();
        item.OnItemEnd = new UnityEvent();
        item.taskList = new List<TaskEvent>();
        foreach (string t in tasks) item.taskList.Add(new TaskEvent { name = t });
        return item;
    }

    static void CarBody(GameObject root, Vehicle v, int hp)
    {
        root.AddComponent<Rigidbody>();
        // A 2 by 1 by 4 box centred at y 0.5 rests its underside at y 0.
        Box(root, new Vector3(2, 1, 4), new Vector3(0, 0.5f, 0), false);
        MeshRenderer mesh = Mesh("Mesh", root.transform);
        // A Body mesh is nested under the Mesh child.
        Mesh("Body", mesh.transform);
        v.hp = hp;
        v.explosion = Fx("Explosion", root.transform);
        // Two track effects, one for each side.
        v.tracks = new[] { Fx("TrackLeft", root.transform), Fx("TrackRight", root.transform) };
        root.AddComponent<AudioSource>().clip = Clip("Engine", 2f);
    }

    static GameObject PlayerPrefab(int index)
    {
        GameObject root = EngineHost.Prefab("PlayerCar" + index);
        PlayerVehicle v = root.AddComponent<PlayerVehicle>();
        // The player car gets 3 hp.
        CarBody(root, v, 3);
        VechicleHPFire fire = Obj("HPFire", root.transform).AddComponent<VechicleHPFire>();
        fire.smoke = Fx("Smoke", fire.transform);
        fire.fire = Fx("Fire", fire.transform);
        // The two flame effects are created as children of BoostFlames without being assigned to
        // any field.
        BoostFlames flames = Obj("BoostFlames", root.transform).AddComponent<BoostFlames>();
        Fx("FlameLeft", flames.transform);
        Fx("FlameRight", flames.transform);
        return root;
    }

    static EnemyVehicle EnemyPrefab<T>(string name) where T : EnemyVehicle
    {
        GameObject root = EngineHost.Prefab(name);
        T v = root.AddComponent<T>();
        CarBody(root, v, 1);
        // Every enemy kind gets speed 12 and equal weights for heading to its point, avoiding
        // objects and avoiding other enemies.
        v.moveSpeed = 12;
        v.desirePointRatio = 1;
        v.avoidObjectRatio = 1;
        v.avoidEnemyRatio = 1;
        return v;
    }

    static GameObject SelectionPrefab(int index)
    {
        GameObject card = EngineHost.Prefab("Card" + index);
        card.AddComponent<RectTransform>().sizeDelta = new Vector2(250, 250);
        // The trigger box is 200 by 200 by 1 inside the 250 card.
        Box(card, new Vector3(200, 200, 1), Vector3.zero, true);
        GameObject root = Obj("Root", card.transform);
        root.AddComponent<MeshRenderer>().sharedMaterial = Mat("CardBody");
        Mesh("Wheels", root.transform);
        // Both card components share the same root.
        card.AddComponent<CarSelectButton>().root = root.transform;
        card.AddComponent<CarButton>().root = root.transform;
        return card;
    }

    static GameObject Pickup(string name, string tag, int fuel, bool isCrate, Transform parent = null)
    {
        // Without a parent, the pickup is a prefab root. With one, it is a plain child whose
        // position the caller sets.
        GameObject go = parent == null ? EngineHost.Prefab(name) : Obj(name, parent);
        go.tag = tag;
        go.transform.position = new Vector3(0, 0.5f, 0);
        // The box clears the ground, so only what drives into it touches it.
        Box(go, new Vector3(1, 0.8f, 1), Vector3.zero, true);
        go.AddComponent<MeshRenderer>().sharedMaterial = Mat(name);
        // Only Fuel-tagged pickups get a FuelCrate, and non-crates also get a FuelCan. Repair
        // pickups get neither.
        if (tag == "Fuel")
        {
            FuelCrate f = go.AddComponent<FuelCrate>();
            f.fuelAmount = fuel;
            f.isCrate = isCrate;
            if (!isCrate) go.AddComponent<FuelCan>();
        }
        return go;
    }

    static Obstacle ObstaclePrefab(string name, float minHugeness, float maxHugeness)
    {
        GameObject go = EngineHost.Prefab(name);
        return ObstacleBody(go, minHugeness, maxHugeness);
    }

    static Obstacle ObstacleBody(GameObject go, float minHugeness, float maxHugeness)
    {
        // A 2-unit trigger cube centred at y 1 sits on the ground.
        Box(go, new Vector3(2, 2, 2), new Vector3(0, 1, 0), true);
        Mesh(go.name + "Mesh", go.transform);
        Fx("Debris", go.transform);
        Obstacle ob = go.AddComponent<Obstacle>();
        ob.minHugeness = minHugeness;
        ob.maxHugeness = maxHugeness;
        // Every obstacle is flagged for a random Y rotation, within its hugeness range.
        ob.randomYRotation = true;
        return ob;
    }

    static GameObject Doodad(string name)
    {
        GameObject go = EngineHost.Prefab(name);
        MeshRenderer r = Mesh(name + "Mesh", go.transform);
        r.gameObject.AddComponent<DoodadBobber>();
        // The texture updater is given the one renderer on this child.
        r.gameObject.AddComponent<ObjectTextureUpdate>().rend = new[] { r };
        return go;
    }

    static GameObject Block(GameObject doodad)
    {
        GameObject block = EngineHost.Prefab("Block");
        GameObject rock = Obj("BlockRock", block.transform);
        // The rock sits at local (-6, 0, 5), the doodad spawner at (-3, 0, 12), the sign at (6, 0,
        // 10) and the barrel at (0, 0, 15).
        rock.transform.localPosition = new Vector3(-6, 0, 5);
        ObstacleBody(rock, 2f, 3f);
        GameObject spawner = Obj("Spawner", block.transform);
        spawner.transform.localPosition = new Vector3(-3, 0, 12);
        spawner.AddComponent<PrefabSpawner>().prefab = doodad;

        GameObject sign = Obj("Sign", block.transform);
        sign.transform.localPosition = new Vector3(6, 0, 10);
        Box(sign, new Vector3(1, 2, 1), new Vector3(0, 1, 0), true);
        KnockableTrigger knock = sign.AddComponent<KnockableTrigger>();
        MeshRenderer post = Mesh("SignPost", sign.transform);
        // The sign's post is both the object that falls and the renderer, falling over 0.5 s
        // toward 90 degrees about x.
        knock.obj = post.transform;
        knock.ren = post;
        knock.timeToFall = 0.5f;
        knock.targetRot = new Vector3(90, 0, 0);
        knock.collisionEffect = Fx("SignDebris", sign.transform);
        // The debris effect starts inactive.
        knock.collisionEffect.gameObject.SetActive(false);

        GameObject barrel = Obj("Barrel", block.transform);
        barrel.transform.localPosition = new Vector3(0, 0, 15);
        Box(barrel, new Vector3(1, 2, 1), new Vector3(0, 1, 0), true);
        KnockableTrigger tip = barrel.AddComponent<KnockableTrigger>();
        tip.useAnimation = true;
        tip.anim = barrel.AddComponent<Animation>();
        // Animation events call methods by name on the barrel's components, which is why the
        // emitter is added to the same object. At 0 s emission starts. At 0.1 s a burst of 5 and a
        // sound fire. At 0.5 s emission stops.
        tip.anim.events = new[]
        {
            new AnimationEvent { time = 0f, functionName = "EnableEmission" },
            new AnimationEvent { time = 0.1f, functionName = "EmitBurst", intParameter = 5 },
            new AnimationEvent { time = 0.1f, functionName = "PlaySound" },
            new AnimationEvent { time = 0.5f, functionName = "DisableEmission" },
        };
        AnimParticleEmmiter emitter = barrel.AddComponent<AnimParticleEmmiter>();
        emitter.audioSource = barrel.AddComponent<AudioSource>();
        emitter.audioSource.clip = Clip("Splash");
        barrel.AddComponent<AddToMixerGroup>();
        Fx("Splash", barrel.transform);
        tip.ren = Mesh("BarrelMesh", barrel.transform);
        return block;
    }

    static GameObject RareBlock()
    {
        GameObject rare = EngineHost.Prefab("RareBlock");
        // Five fuel pickups sit at x -8, -4, 0, 4 and 8, all at z 10, with a repair pickup behind
        // them at z 14.
        for (int i = 0; i < 5; i++)
        {
            Pickup("RareFuel", "Fuel", 1, false, rare.transform).transform.localPosition = new Vector3(-8 + 4 * i, 0.5f, 10);
        }
        Pickup("RareRepair", "Repair", 0, false, rare.transform).transform.localPosition = new Vector3(0, 0.5f, 14);
        return rare;
    }

    static AltColourSet ColourSet(string name, Obstacle rock, Obstacle fence, GameObject doodad, GameObject block, GameObject rare, GameObject crateBlock)
    {
        // The small list holds rock and fence, the medium and large lists hold only rock, and each
        // set differs only in its texture name.
        return new AltColourSet
        {
            texture = new Texture2D(4, 4) { name = name },
            smallObs = new List<Obstacle> { rock, fence },
            mediumObs = new List<Obstacle> { rock },
            largeObs = new List<Obstacle> { rock },
            doodads = new List<GameObject> { doodad },
            prefabBlocks = new List<GameObject> { block },
            rarePrefabBlocks = new List<GameObject> { rare },
            cratePrefabBlocks = new List<GameObject> { crateBlock },
        };
    }
}
