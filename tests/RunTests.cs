/*
 * Drives the game through whole runs by way of the Play and Run helpers, and checks road tiles,
 * steering, enemies, crashes, pickups, death, continue and restart through scene objects, UI text
 * and logged analytics. Each test builds its own scene through Play.Start, which seeds the random
 * state with 7 and points persistent data at a fresh temp directory. Time advances only through
 * Play.Wait and engine steps. Run.Begin goes to the menu, presses Play and waits one second.
 * Run.Kill places the first small obstacle 2.5 units ahead of the car and waits 0.1 seconds.
 * Private members are reached by reflection under the names the game spells them with.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using Xunit;

public class RoadTests
{
    [Fact]
    public void TilesScrollAndAWarpedTileGetsNewContent()
    {
        PlayerVehicle car = Run.Begin();
        car.invulnerable = 1000;
        GroundManager ground = GroundManager.singleton;
        // Taken before the wait, so the checks below can tell that a new tile has moved out past
        // this one.
        Tile furthest = ground.groundTiles.OrderBy(t => t.transform.position.z).Last();
        // Both countdowns are set nearly to zero, so each one fires inside the 1.1 second wait and
        // is then reset into the ranges asserted below.
        ground.crateSpawnTimer = 0.01f;
        ground.tilesTillTextureSwap = 1;
        Play.Wait(1.1f);

        Assert.Equal(2, ground.createCount);
        Assert.InRange(ground.crateSpawnTimer, 110f, 120f);
        Assert.InRange(ground.tilesTillTextureSwap, 14, 29);
        Tile warped = ground.groundTiles.OrderBy(t => t.transform.position.z).Last();
        Assert.NotSame(furthest, warped);
        // The warped tile lands exactly 20 units past the old front, to two decimals; for example,
        // an old front at z = 60 gives 80.
        Assert.Equal(furthest.transform.position.z + 20, warped.transform.position.z, 2);
        Assert.NotNull(warped.transform.Find("CrateBlock(Clone)"));
        Assert.Same(AltObstacleManager.singleton.GetCurrentTexture(), warped.mats[0].mainTexture);
    }

    [Fact]
    public void TheRareBlockComesWhenItsTimerRunsOut()
    {
        Run.Begin().invulnerable = 1000;
        // Reflection is needed because rareBlockTimer is private. A value of 1 lets it run out
        // inside the following wait.
        typeof(GroundManager).GetField("rareBlockTimer", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(GroundManager.singleton, 1);
        Play.Wait(1.1f);
        Assert.Contains(GroundManager.singleton.groundTiles, t => t.transform.Find("RareBlock(Clone)") != null);
    }
}

public class DrivingTests
{
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ButtonsSteerAndBoostAlongZThenTheCarDriftsBack(bool classic)
    {
        PlayerVehicle car = Run.Begin();
        PlayerManager.singleton.useClassicMovement = classic;
        // Steering alone, as in the tutorial: no enemy rams the car.
        EnemyManager.singleton.IsInTutorial(true);
        EnemyManager.singleton.CleanUpAllEnemies();
        // The enemy cleanup needs a moment before the car is steered.
        Play.Wait(2f);
        Play.Hold("Right");
        Play.Wait(0.5f);
        Play.Release("Right");
        Assert.InRange(car.transform.position.x, 8f, 12f);

        Play.Hold("Boost");
        Play.Wait(0.5f);
        ParticleSystem[] flames = car.GetComponentInChildren<BoostFlames>().emiters;
        Assert.All(flames, f => Assert.True(f.emission.enabled));
        Assert.InRange(car.transform.position.z, 7f, 12f);
        BoostBreakSFX sfx = Play.Find("BoostBreakSFX").GetComponent<BoostBreakSFX>();
        Assert.Same(sfx.boostSFX, sfx.sfxSource.lastOneShot);
        Play.Release("Boost");
        // z is kept so the drift back can be measured. From z = 10, the car must end between 0.5
        // and 7.
        float z = car.transform.position.z;
        Play.Wait(1f);
        Assert.All(flames, f => Assert.False(f.emission.enabled));
        Assert.True(sfx.sfxSource.volume < 0.1f);
        Assert.InRange(car.transform.position.z, 0.5f, z - 3f);
    }
}

public class EnemyTests
{
    [Fact]
    public void EnemiesSpawnOnTheTimerAndTwoArePromotedThenDriveOff()
    {
        // Run.Begin is not used here, because its one-second wait would hide the spawn timing.
        // Counted from Play, the test expects no enemy at 0.4 s, one at 0.6 s and two at 2.6 s.
        Play.ToMenu();
        Play.StartRun();
        PlayerVehicle car = Run.Car;
        car.invulnerable = 1000;
        Play.Wait(0.4f);
        Assert.Empty(Run.Enemies);
        Play.Wait(0.2f);
        Assert.Single(Run.Enemies);
        Play.Wait(2f);
        Assert.Equal(2, Run.Enemies.Length);
        Play.Wait(6f);
        // Run.Enemies lists every live object with an EnemyVehicle. EnemyManager.enemies is the
        // manager's own list, which is the one capped by maxEnemies.
        Assert.Contains(Run.Enemies, e => e.enemyState == EnemyState.MOVE || e.enemyState == EnemyState.ATTACK);
        Assert.All(Run.Enemies, e => Assert.True(e is BasherEnemy || e is RammerEnemy));
        Assert.True(EnemyManager.singleton.enemies.Count <= EnemyManager.singleton.maxEnemies);

        // Zeroed so that the kill below ends the run. After it, every enemy still alive is
        // expected to drive off.
        car.invulnerable = 0;
        Run.Kill();
        Assert.False(car.alive);
        Assert.All(Run.Enemies.Where(e => e.alive), e => Assert.Equal(EnemyState.DRIVE_OFF, e.enemyState));
    }

    [Fact]
    public void ACarSteersAwayFromAListedEnemyCloserThanFive()
    {
        Run.Begin();
        Play.Wait(1.6f);
        Run.Kill();
        // listed comes from the manager's list, and other is any other live enemy in the scene.
        EnemyVehicle listed = (EnemyVehicle)EnemyManager.singleton.enemies.First();
        EnemyVehicle other = Run.Enemies.First(e => e.alive && e != listed);
        // Lifted off the road, so no tile's obstacles push either car.
        other.currentTile = null;
        // The two cars sit 4 apart on x, under the five in the test's name. other, the car on the
        // left, must be pushed further left within 0.05 s.
        listed.transform.position = new Vector3(2, 3, 30);
        other.transform.position = new Vector3(-2, 3, 30);
        Play.Wait(0.05f);
        Assert.True(other.GetComponent<Rigidbody>().velocity.x < -1);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ABasherThatRamsPastThePlayerGoesIdle(bool classic)
    {
        PlayerVehicle car = Run.Begin();
        PlayerManager.singleton.useClassicMovement = classic;
        BasherEnemy basher = Run.Enemies.OfType<BasherEnemy>().First();
        basher.SetStateMove(car.transform);
        // Starting 3.5 units to the side of the car, the basher has to switch to ATTACK within one
        // short wait.
        basher.transform.position = car.transform.position + new Vector3(3.5f, 0, 0);
        Play.Wait(0.05f);
        Assert.Equal(EnemyState.ATTACK, basher.enemyState);
        // The player has dodged along z, so the ram crosses behind the car.
        basher.transform.position += new Vector3(0, 0, -5);
        // The loop runs at most 60 steps of 1/60 s, one second of game time. A basher stuck in
        // ATTACK therefore fails the next assert instead of looping for ever.
        for (int i = 0; i < 60 && basher.enemyState == EnemyState.ATTACK; i++) Play.Wait(1 / 60f);
        Assert.Equal(EnemyState.IDLE, basher.enemyState);
        Assert.True(basher.transform.position.x < car.transform.position.x);
    }

    [Fact]
    public void CarsSteerAwayFromAnObstacleInTheirLaneAndPastFifteenArePushedBackEvenly()
    {
        Run.Begin();
        Play.Wait(0.5f);
        EnemyVehicle enemy = Run.Enemies.First();
        // AvoidObsticles is private and returns a steering vector. Only its x sign is checked
        // here: +1 pushes the car right, -1 pushes it left.
        MethodInfo avoid = typeof(EnemyVehicle).GetMethod("AvoidObsticles", BindingFlags.Instance | BindingFlags.NonPublic);
        Tile tile = GroundManager.singleton.groundTiles[0];
        tile.ClearObstacles();
        tile.CreateObstacle(Run.Rock);
        // A short wait lets the new obstacle appear in the tile's obstacle array.
        Play.Wait(0.02f);
        Transform rock = tile.GetObstacleArray()[0].transform;
        enemy.currentTile = tile;
        // The car stands 0.5 units right of the rock and 5 units before it, so it must steer
        // further right.
        enemy.transform.position = rock.position + new Vector3(0.5f, 0, -5);
        Assert.Equal(1f, ((Vector3)avoid.Invoke(enemy, null)).x, 3);
        enemy.currentTile = GroundManager.singleton.groundTiles[0];
        // At z = 1000 the rock is far away, so only an x of 16 or -16, beyond the fifteen in the
        // test's name, decides the sign: back toward the centre either way.
        enemy.transform.position = new Vector3(16, 0, 1000);
        Assert.Equal(-1f, ((Vector3)avoid.Invoke(enemy, null)).x, 3);
        enemy.transform.position = new Vector3(-16, 0, 1000);
        Assert.Equal(1f, ((Vector3)avoid.Invoke(enemy, null)).x, 3);
    }
}

public class CrashTests
{
    [Fact]
    public void BumpsShakeAndSparkWallsDamageAndAKilledEnemyCounts()
    {
        PlayerVehicle car = Run.Begin();
        EnemyVehicle enemy = Run.Enemies.First();
        // Placed 1.8 units to the side, the enemy bumps the car. The test expects more sparks and
        // a nonzero external force on the car.
        enemy.transform.position = car.transform.position + new Vector3(1.8f, 0, 0);
        int sparks = ExplosionManager.singleton.sparks.particleCount;
        Play.Wait(0.1f);
        Assert.True(ExplosionManager.singleton.sparks.particleCount > sparks);
        Assert.NotEqual(Vector3.zero, car.externalForce);

        enemy = Run.Enemies.First(e => e.alive);
        enemy.hp = 1;
        // An enemy with 1 hp, sent left at speed 10 from x = -19.5, must die on the wall, and the
        // Kills text must read 1.
        enemy.transform.position = new Vector3(-19.5f, 0, 10);
        enemy.GetComponent<Rigidbody>().velocity = new Vector3(-10, 0, 0);
        Play.Wait(0.1f);
        Assert.False(enemy.alive);
        Assert.Equal("1", Play.Text("Kills"));

        int hp = car.hp;
        // The same kind of wall costs the player one hp instead.
        car.transform.position = new Vector3(19.5f, 0, 0);
        Play.Wait(0.1f);
        Assert.Equal(hp - 1, car.hp);
    }

    [Fact]
    public void ObstaclesBreakOrKillByHugenessAndAngle()
    {
        PlayerVehicle car = Run.Begin();
        GameObject fence = Run.Place(Run.Fence.gameObject, new Vector3(0, 0, 2.5f));
        Play.Wait(0.1f);
        // The fence ahead breaks, losing its collider, and costs one hp instead of killing, and
        // the car starts to smoke.
        Assert.Equal(car.startHP - 1, car.hp);
        Assert.False(fence.GetComponent<BoxCollider>().enabled);
        Assert.True(car.GetComponentInChildren<VechicleHPFire>().smoke.gameObject.activeSelf);

        car.invulnerable = 0;
        // This is the same rock that Run.Kill uses, but placed beside the car: a side hit costs
        // one hp, where the head-on hit below kills.
        Run.Place(Run.Rock.gameObject, new Vector3(1.8f, 0, 0));
        Play.Wait(0.1f);
        Assert.True(car.alive);
        Assert.Equal(car.startHP - 2, car.hp);

        car.invulnerable = 0;
        Run.Kill();
        Assert.False(car.alive);
    }

    [Fact]
    public void AKnockableSignFallsOverWhenACarHitsIt()
    {
        PlayerVehicle car = Run.Begin();
        // The block is placed 6 units left of the car and 10 units behind it. After 0.6 s its sign
        // post must be hidden and tipped so that its up axis points along +z.
        GameObject block = Run.Place(AltObstacleManager.singleton.GetPrefabBlock(), new Vector3(-6, 0, -10));
        Transform post = block.transform.Find("Sign").Find("SignPost");
        Play.Wait(0.6f);
        Assert.False(post.GetComponent<MeshRenderer>().enabled);
        Assert.True((post.localRotation * Vector3.up).z > 0.99f);
    }
}

public class PickupTests
{
    [Fact]
    public void AFuelCanAddsFuelAndItsSpritesFlyToTheCounter()
    {
        PlayerVehicle car = Run.Begin();
        int pool = FuelSpriteParticle.singleton.particles.Count;
        int oil = StaticParticleSystem.singleton.oil.particleCount;
        Run.Place(GroundManager.singleton.fuelCan, new Vector3(0, 0.5f, 1));
        Play.Wait(0.05f);
        Assert.Equal("Fuel - 1", Play.Text("Fuel"));
        // Each collected can takes one sprite from the pool. The 2 second wait lets every sprite
        // return.
        Assert.Equal(pool - 1, FuelSpriteParticle.singleton.particles.Count);
        Assert.True(StaticParticleSystem.singleton.oil.particleCount > oil);
        Play.Wait(2f);
        Assert.Equal(pool, FuelSpriteParticle.singleton.particles.Count);

        Tile tile = GroundManager.singleton.groundTiles.OrderBy(t => t.transform.position.z).First();
        // The can sits 19.8 units into the rearmost tile and is parented to it, so it moves with
        // that tile. It must still carry its FuelCan after 0.1 s.
        GameObject atTheEnd = Object.Instantiate(GroundManager.singleton.fuelCan, tile.transform.position + new Vector3(8, 0.5f, 19.8f), Quaternion.identity);
        atTheEnd.transform.SetParent(tile.transform);
        Play.Wait(0.1f);
        Assert.NotNull(atTheEnd.GetComponent<FuelCan>());
    }

    [Fact]
    public void ACrateLightsAChestAndARepairKitMendsOneHp()
    {
        PlayerVehicle car = Run.Begin();
        Assert.False(Play.Shows("Chest1"));
        // Passing true also finds the crate spawner when it is inactive in the prefab.
        Run.Place(AltObstacleManager.singleton.GetCratePrefabBlock().GetComponentInChildren<FuelCrateSpawner>(true).crate.gameObject, new Vector3(0, 0.5f, 1));
        Play.Wait(0.05f);
        Assert.True(Play.Shows("Chest1"));
        Assert.False(Play.Shows("Chest2"));
        // One crate gives one entry of 100 and lights only the first chest.
        Assert.Equal(100, PlayerManager.singleton.fuelCratesCollected.Single());

        car.hp = 1;
        Run.Place(GroundManager.singleton.repairObj, new Vector3(0, 0.5f, 1));
        Play.Wait(0.05f);
        Assert.Equal(2, car.hp);
        car.hp = car.startHP;
        // At full hp a repair kit adds nothing, so hp stays capped at startHP.
        Run.Place(GroundManager.singleton.repairObj, new Vector3(0, 0.5f, 1));
        Play.Wait(0.05f);
        Assert.Equal(car.startHP, car.hp);
    }

    [Fact]
    public void TheMagnetPullsCansInRangeOnly()
    {
        Run.Begin();
        PlayerManager.singleton.hasMagnet = true;
        GameObject near = Run.Place(GroundManager.singleton.fuelCan, new Vector3(6, 0.6f, 0));
        GameObject far = Run.Place(GroundManager.singleton.fuelCan, new Vector3(-9, 0.6f, 0));
        Play.Wait(0.1f);
        // Positions are compared with the car's x after the wait. The near can must have moved at
        // least 0.5 units toward the car, while the far can must stay put to one decimal.
        Assert.True(near.transform.position.x < 6 + Run.Car.transform.position.x - 0.5f);
        Assert.Equal(-9 + Run.Car.transform.position.x, far.transform.position.x, 1);
    }
}

public class DeathTests
{
    [Fact]
    public void DeathStopsTheRunKeepsTheHighScoreAndOffersResetShareContinue()
    {
        PlayerVehicle car = Run.Begin();
        // The log is cleared after Begin, so Single finds just this death.
        Analytics.events.Clear();
        Run.Kill();
        Assert.False(GroundManager.singleton.gameRunning);
        Assert.False(Play.Shows("Left"));
        // The 1 s wait in Begin plus the 0.1 s wait in Kill give a high score time between 1 and
        // 1.3.
        Assert.InRange(PlayerManager.singleton.highScoreGameTime, 1f, 1.3f);
        var death = Analytics.events.Single(e => e.Key == "PlayerDeath").Value;
        Assert.Equal(Run.Rock.name + "(Clone)", death["Killer object name"]);
        Assert.Contains("ACHIEVEMENT_ID_EMPTY_RUN", Social.reported);
        // The death screen buttons appear only after a delay, here within 0.6 s.
        Assert.False(Play.Shows("Reset"));
        Play.Wait(0.6f);
        Assert.True(Play.Shows("Reset") && Play.Shows("Share") && Play.Shows("Continue"));
    }

    /// <summary>
    /// Returns the killer name from the newest PlayerDeath event. Last is used because this helper
    /// does not clear the event log.
    /// </summary>
    static string KillerAfter(System.Action hit)
    {
        PlayerVehicle car = Run.Begin();
        car.invulnerable = 0;
        // With 1 hp and no invulnerability, the first damaging hit kills.
        car.hp = 1;
        hit();
        Play.Wait(0.1f);
        Assert.False(car.alive);
        return (string)Analytics.events.Last(e => e.Key == "PlayerDeath").Value["Killer object name"];
    }

    [Fact]
    public void ASideHitOrAWallThatKillsNamesTheKiller()
    {
        string killer = KillerAfter(() => Run.Place(Run.Rock.gameObject, new Vector3(1.8f, 0, 0)));
        Assert.Equal(Run.Rock.name + "(Clone)", killer);
        Assert.Equal("WallRight", KillerAfter(() => Run.Car.transform.position = new Vector3(19.5f, 0, 0)));
    }
}

public class ContinueTests
{
    [Fact]
    public void ContinueShowsAnAdCountsDownAndTheRunGoesOn()
    {
        PlayerVehicle car = Run.Begin();
        Run.Kill();
        Play.Wait(0.6f);
        Play.Click("Continue");
        // Play.Start set the ad result to Finished, so the blocker clears after about a second and
        // a countdown from 3 follows. After it, the run goes on.
        Assert.True(Play.Shows("AdBlocker"));
        Play.Wait(1.1f);
        Assert.False(Play.Shows("AdBlocker"));
        Assert.Equal("3", Play.Text("CountdownText"));
        Play.Wait(3f);
        Assert.False(Play.Shows("Countdown"));
        Assert.True(car.alive);
        Assert.True(GroundManager.singleton.gameRunning);
        Assert.True(Play.Shows("Left"));

        car.invulnerable = 0;
        Run.Kill();
        Play.Wait(0.6f);
        Assert.True(Play.Shows("Reset"));
        // A second death offers Reset only, since Continue is not shown again.
        Assert.False(Play.Shows("Continue"));
    }

    [Fact]
    public void ASkippedAdOnlyDropsTheBlockerAndOfflineOpensTheNoAdsDialog()
    {
        Run.Begin();
        Run.Kill();
        Play.Wait(0.6f);
        // With a skipped ad only the blocker goes. There is no countdown, and the car stays dead.
        Advertisement.result = ShowResult.Skipped;
        Play.Click("Continue");
        Play.Wait(1.5f);
        Assert.False(Play.Shows("AdBlocker"));
        Assert.False(Play.Shows("Countdown"));
        Assert.False(Run.Car.alive);

        Run.Begin(offline: true);
        Run.Kill();
        Play.Wait(0.6f);
        Play.Click("Continue");
        // When offline, Continue opens the no-ads dialog at once, within the single step that
        // Click takes.
        Assert.True(Play.Shows("NoAdsDialog"));
    }
}

public class RestartTests
{
    [Fact]
    public void ResetGoesToTheMenuAndPlayStartsAFreshRun()
    {
        PlayerVehicle car = Run.Begin();
        Play.Wait(3f);
        Assert.NotEmpty(Run.Enemies);
        car.invulnerable = 0;
        Run.DieAndRecap();
        // After the recap the manager's list is empty, and no live enemy is left before z = 70.
        Assert.Empty(EnemyManager.singleton.enemies);
        Assert.DoesNotContain(Run.Enemies, e => e.alive && e.transform.position.z < 70);
        Assert.True(Play.Shows("Play"));
        // At the menu the game keeps running while the player is not playing.
        Assert.True(GroundManager.singleton.gameRunning);
        Assert.False(GroundManager.singleton.playerPlaying);

        Play.StartRun();
        Assert.True(car.alive);
        Assert.Equal(0f, PlayerManager.singleton.gameTimer, 1);
        Assert.Equal(0, PlayerManager.singleton.fuelCollectedThisRound);
        Assert.True(Play.Shows("Left"));
        Assert.False(Play.Shows("Play"));
    }

    [Fact]
    public void KillsMadeWhileTheTutorialIsSkippedDoNotCountInTheRun()
    {
        Play.Start(tutorialDone: false);
        Play.Wait(1f);
        for (int i = 0; i < 5; i++)
        {
            // Each press is followed by its own engine step before the wait.
            EngineHost.PressKey(KeyCode.F11);
            EngineHost.Step();
            Play.Wait(0.6f);
        }
        Play.Wait(5f);
        Assert.True(PlayerManager.singleton.carsKilledInRun > 0);
        Play.StartRun();
        Assert.Equal(0, PlayerManager.singleton.carsKilledInRun);
    }
}
