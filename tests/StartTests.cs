/*
 * Checks the state right after start-up, before the tutorial is marked done. At 2 s the logo is
 * still up. By 6 s the menu shows, with the first car and its first skin selected and painted on
 * every mesh of the player car, fuel at zero, audio near full volume and the save game read.
 * CarManagerTests builds a scene for each test, then rewrites every car and skin unlock flag
 * through Own. Each case for UnlockCar is set up this way, and the tests expect it to return false
 * when something new is given and true for a duplicate.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartUpSpawnsTheFirstCarFadesTheLogoAndShowsFuel()
    {
        Play.Start(tutorialDone: false);
        Play.Wait(2f);
        Assert.True(Play.Shows("Logo"));
        Assert.False(Play.Shows("Play"));
        Play.Wait(4f);

        CarEntity first = CarManager.singleton.carList[0];
        Assert.Same(first, CarManager.singleton.currentCarSelection);
        Assert.Same(first.skins[0], first.currentSkin);
        MeshRenderer[] renderers = Play.Player.playerCar.GetComponentsInChildren<MeshRenderer>();
        Assert.NotEmpty(renderers);
        Assert.All(renderers, r => Assert.Same(first.skins[0].skinTex, r.materials[0].mainTexture));
        Assert.Equal("Fuel - 0", Play.Text("Fuel"));
        Assert.False(Play.Shows("Logo"));
        Assert.True(AudioListener.volume >= 0.99f);
        Assert.True(Play.Shows("Play"));
        Assert.True(PlayServicesManagerOld.singleton.gameLoaded);
        Assert.Contains("(Play Services) Reading save game...", Play.Logs);
    }
}

public class CarManagerTests
{
    static CarManager Cars()
    {
        Play.Start();
        return CarManager.singleton;
    }

    static void Own(CarManager cars, bool carsOwned, bool skinsOwned)
    {
        foreach (CarEntity c in cars.carList)
        {
            c.isUnlocked = carsOwned;
            foreach (Skin s in c.skins) s.isUnlocked = skinsOwned;
        }
    }

    [Fact]
    public void AwakeCountsCarsSkinsAndWhatIsOwned()
    {
        CarManager cars = Cars();
        // 5 cars and 15 skins make 20 unlockables. One car and one skin are owned at first, which
        // makes 2.
        Assert.Equal(5, cars.numCars);
        Assert.Equal(15, cars.numSkins);
        Assert.Equal(20, cars.totalUnlockables);
        Assert.Equal(1, cars.numCarsUnlocked);
        Assert.Equal(1, cars.numSkinsUnlocked);
        Assert.Equal(2, cars.totalUnlockablesUnlocked);
    }

    [Fact]
    public void UnlockingALockedCarGivesItsFirstSkin()
    {
        CarManager cars = Cars();
        Own(cars, false, false);
        // With nothing owned, the chosen car is unlocked with its first skin, giving 1 car and 2
        // unlockables in all.
        Assert.False(cars.UnlockCar());
        CarEntity won = cars.currentCarSelection;
        Assert.True(won.isUnlocked);
        Assert.True(won.skins[0].isUnlocked);
        Assert.Same(won.skins[0], won.currentSkin);
        Assert.Equal(1, cars.numCarsUnlocked);
        Assert.Equal(2, cars.totalUnlockablesUnlocked);
    }

    [Fact]
    public void AnOwnedCarGetsTheRolledSkin()
    {
        CarManager cars = Cars();
        Own(cars, true, false);
        Assert.False(cars.UnlockCar());
        CarEntity won = cars.currentCarSelection;
        Assert.True(won.currentSkin.isUnlocked);
        Assert.Equal(1, cars.numSkinsUnlocked);
        // All 5 cars plus the one rolled skin make 6.
        Assert.Equal(6, cars.totalUnlockablesUnlocked);
    }

    [Fact]
    public void ADuplicateChangesNothing()
    {
        CarManager cars = Cars();
        Own(cars, true, true);
        CarEntity before = cars.currentCarSelection;
        Assert.True(cars.UnlockCar());
        Assert.Same(before, cars.currentCarSelection);
        Assert.Same(before.skins[0], before.currentSkin);
    }
}
