/*
 * Drives the game through the end-of-run screens with xUnit: the recap that counts fuel, opens
 * reward crates and fills the kill bar, the car unlock spin with its cage shake and duplicate
 * retry, the car select carousel and the store. Each test starts the game through the Play and Run
 * helpers, moves simulated time on with Play.Wait and presses named controls with Play.Click. It
 * then checks the singleton managers and which named objects are shown. The waits are ordered
 * against the screens' own timings, so a shorter wait can assert before a panel appears or after
 * it has closed.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class RecapTests
{
    /// <summary>
    /// Takes the fuel crate out of the crate block prefab, inactive children included, places it at
    /// (0, 0.6, 1) and waits 0.05 s so it can be picked up before the next step.
    /// </summary>
    static void Crate()
    {
        FuelCrate crate = AltObstacleManager.singleton.GetCratePrefabBlock().GetComponentInChildren<FuelCrateSpawner>(true).crate;
        Run.Place(crate.gameObject, new Vector3(0, 0.6f, 1));
        Play.Wait(0.05f);
    }

    [Fact]
    public void TheRecapCountsTheScoreOpensCratesFillsTheKillBarAndReturnsToTheMenu()
    {
        Run.Begin();
        // An unlock cost of 1000 keeps the 225 fuel this run ends with below the price, so the
        // recap must go back to the menu instead of opening the unlock view.
        CarManager.singleton.carUnlockCost = 1000;
        Crate();
        // The car is made invulnerable while it waits between the two crates, and the value is
        // cleared before the run is ended with six kills.
        Run.Car.invulnerable = 1000;
        Play.Wait(0.6f);
        Crate();
        Run.Car.invulnerable = 0;
        Run.DieAndReset(6);
        Play.Wait(0.5f);
        Slider bar = Play.Find("Recap").GetComponent<EndRoundRecap>().slider;
        // Every sound playing at this point must be routed to a mixer group.
        Assert.All(Play.Sounds, a => Assert.NotNull(a.outputAudioMixerGroup));
        Assert.True(Play.Shows("HighScorePanel"));
        // The format #.## rounds to two decimals and drops trailing zeros, so a best time of
        // 12.345 is shown as 12.35 and 12.5 as 12.5.
        Play.Wait(1.2f);
        Assert.Equal(PlayerManager.singleton.highScoreGameTime.ToString("#.##"), Play.Text("HighScore"));
        Play.Wait(30f);

        // Two crates at 100 each plus one reward crate of 25, the same 25 that the kill bar's
        // crate gives in the next test.
        Assert.Equal(100 + 100 + 25, PlayerManager.singleton.fuelCollected);
        Assert.Equal(1, PlayerManager.singleton.rewardCratesOpened);
        // Six kills end with one crate opened and a remainder of 1 on a bar whose maximum is 10.
        Assert.Equal(1, PlayerManager.singleton.carsKilledRemainder);
        Assert.Equal(10, bar.maxValue);
        Assert.Empty(PlayerManager.singleton.fuelCratesCollected);
        Assert.False(Play.Shows("Recap"));
        Assert.True(Play.Shows("Play"));
        Assert.False(Play.Shows("CarUnlockView"));
    }

    [Fact]
    public void SkippingTheKillBarOpensTheSameCrateAsTheFillAndCreditsOnlyTheKillsMade()
    {
        Run.Begin();
        // A best time of 1000 keeps this run from setting a new high score, so the kill bar is on
        // screen after half a second.
        PlayerManager.singleton.highScoreGameTime = 1000;
        // A remainder of 4 plus the 2 kills of this run gives the same six kills as the first
        // test, so skipping must end with the same crate count and remainder as filling the bar.
        PlayerManager.singleton.carsKilledRemainder = 4;
        Run.DieAndReset(2);
        Play.Wait(0.5f);
        Assert.True(Play.Shows("KillBar"));
        Slider bar = Play.Find("KillBar").GetComponent<Slider>();
        Play.Click("Skip");
        Play.Wait(6f);
        Assert.Equal(25, PlayerManager.singleton.fuelCollected);
        Assert.Equal(1, PlayerManager.singleton.rewardCratesOpened);
        Assert.Equal(1, PlayerManager.singleton.carsKilledRemainder);
        Assert.Equal(10, bar.maxValue);
    }

    [Fact]
    public void EnoughFuelOpensTheUnlockViewAndNothingToShowGoesStraightToTheMenu()
    {
        // 100 fuel is enough to open the unlock view, which is shown without the main canvas.
        Run.EndWithFuel(100);
        Assert.True(Play.Shows("CarUnlockView"));
        Assert.False(Play.Shows("Canvas"));

        Run.Begin();
        PlayerManager.singleton.highScoreGameTime = 1000;
        // With no kills and no new best time the recap has nothing to show, and the menu is back
        // at once, without any wait.
        Run.DieAndReset(0);
        Assert.True(Play.Shows("Play"));
        Assert.False(Play.Shows("Recap"));
    }

    [Fact]
    public void TheEarnFuelAdGivesOneBoxOfTwentyFive()
    {
        Play.ToMenu();
        // The 1.1 s wait covers the ad before the recap with its single box is checked.
        Play.Click("EarnFuel");
        Play.Wait(1.1f);
        Assert.True(Play.Shows("Recap"));
        Play.Wait(6f);
        Assert.Equal(25, PlayerManager.singleton.fuelCollected);
        Assert.False(Play.Shows("Recap"));
    }
}

public class UnlockTests
{
    /// <summary>Ends a run with the fuel for a spin, so the recap opens the unlock view.</summary>
    static void OpenUnlockView()
    {
        // 150 fuel less the price leaves the 50 that the unlock tests check after paying, so one
        // spin costs 100.
        Run.EndWithFuel(150);
        Assert.True(Play.Shows("Unlock"));
    }

    [Fact]
    public void UnlockPaysRollsShakesShowsTheCarAndContinueGoesBackWithTheNewCar()
    {
        OpenUnlockView();
        CarManager cars = CarManager.singleton;
        // With every car locked again, the car the spin gives is asserted to be new: try again
        // stays hidden and continue is offered.
        foreach (CarEntity c in cars.carList) c.isUnlocked = false;
        Transform cage = Play.Find("Cage").transform;
        Vector3 rest = cage.localPosition;
        // Paying takes the fuel at once and starts the cage shake; the cage is off its rest
        // position right after the click and back on it after 3.1 s, when a Root(Clone) object is
        // shown.
        Play.Click("Unlock");
        Assert.Equal(50, PlayerManager.singleton.fuelCollected);
        Assert.NotEqual(rest, cage.localPosition);
        Assert.False(Play.Shows("Unlock"));
        Play.Wait(3.1f);
        Assert.Equal(rest, cage.localPosition);
        Assert.True(Play.Shows("Root(Clone)"));
        Play.Wait(2.5f);
        Assert.False(Play.Shows("TryAgain"));
        Play.Click("UnlockContinue");

        CarEntity won = cars.currentCarSelection;
        Assert.True(won.isUnlocked);
        Assert.True(Play.Shows("Play"));
        Assert.False(Play.Shows("CarUnlockView"));
        // Every mesh of the player's car must carry the won car's first skin texture.
        Assert.All(PlayerManager.singleton.playerCar.GetComponentsInChildren<MeshRenderer>(), r => Assert.Same(won.skins[0].skinTex, r.materials[0].mainTexture));
    }

    [Fact]
    public void ADuplicateOffersTryAgainAndTheAdGivesAFreeSpin()
    {
        OpenUnlockView();
        CarManager cars = CarManager.singleton;
        // Everything but the third skin of the fifth car is unlocked before the spin.
        foreach (CarEntity c in cars.carList)
        {
            c.isUnlocked = true;
            foreach (Skin s in c.skins) s.isUnlocked = true;
        }
        Skin last = cars.carList[4].skins[2];
        last.isUnlocked = false;
        cars.GetNumCarsUnlocked();
        Play.Click("Unlock");
        Play.Wait(5.6f);
        Assert.True(Play.Shows("TryAgain"));
        Assert.False(Play.Shows("UnlockContinue"));
        // Try again plays an ad that leaves the menu holding a free spin; the next unlock uses it
        // without charging, so fuel stays at 50 and the flag is cleared.
        Play.Click("TryAgain");
        Play.Wait(1.1f);
        Assert.True(AdManager.singleton.carUnlockMenu.freeSpin);
        Play.Click("Unlock");
        Assert.Equal(50, PlayerManager.singleton.fuelCollected);
        Assert.False(AdManager.singleton.carUnlockMenu.freeSpin);
        // The free spin lands on the one skin that was left locked.
        Assert.True(last.isUnlocked);
        Play.Wait(5.6f);
        Assert.True(Play.Shows("UnlockContinue"));
        // With everything owned, unlocking without doubles must leave the unlocked total equal to
        // the total of unlockables.
        cars.UnlockCarWithoutDoubles();
        Assert.Equal(cars.totalUnlockables, cars.totalUnlockablesUnlocked);
    }
}

public class CarSelectTests
{
    [Fact]
    public void TheSelectMenuBuildsColumnsAndSelectingACardMakesItThePlayerCar()
    {
        Play.Start();
        CarManager cars = CarManager.singleton;
        // Car 3 and its second skin are unlocked before the menu builds its columns, which the 5.5
        // s wait leaves time for.
        cars.carList[2].isUnlocked = true;
        cars.carList[2].skins[1].isUnlocked = true;
        Play.Wait(5.5f);

        Transform list = Play.Find("CarList").transform;
        // Five columns, with unlocked cars ahead of locked ones: column 1 holds the unlocked
        // carList[2] with two cards, its second skin's card at index 1, and column 2 holds the
        // still locked carList[1] in greyscale.
        Assert.Equal(5, list.childCount);
        CarColumn third = list.GetChild(1).GetComponent<CarColumn>();
        Assert.Equal(2, third.content.childCount);
        CarSelectButton card = third.content.GetChild(1).GetComponent<CarSelectButton>();
        Assert.Same(cars.carList[2], card.carID);
        Assert.Same(cars.carList[2].skins[1], card.skinID);
        CarSelectButton locked = list.GetChild(2).GetComponent<CarColumn>().content.GetChild(0).GetComponent<CarSelectButton>();
        Assert.Same(cars.carList[1], locked.carID);
        Assert.Same(cars.texGreyscale, locked.rendererList[0].materials[0].mainTexture);

        // Columns sit 250 apart, so moving the list by -500 centres column 2 (carList[1], shown as
        // Car 2, locked) and moving back by 250 centres column 1 (carList[2], Car 3), whose scene
        // is the city with a Street or Night texture.
        list.position += new Vector3(-500, 0, 0);
        Play.Wait(0.1f);
        Assert.Equal("Car 2", Play.Text("CarName"));
        Assert.True(Play.Shows("Locked"));
        Assert.False(Play.Shows("Select"));
        list.position += new Vector3(250, 0, 0);
        Play.Wait(0.1f);
        Assert.Equal("Car 3", Play.Text("CarName"));
        Assert.True(Play.Shows("City"));
        Assert.False(Play.Shows("Canyon"));
        Assert.Contains(AltObstacleManager.singleton.GetCurrentTexture().name, new[] { "Street", "Night" });
        Play.Click("Select");
        Play.Wait(0.1f);

        // Selecting makes the centred car the current one and reskins every mesh of the player car
        // with the chosen skin.
        Assert.Same(cars.carList[2], cars.currentCarSelection);
        Assert.All(PlayerManager.singleton.playerCar.GetComponentsInChildren<MeshRenderer>(), r => Assert.Same(cars.carList[2].skins[1].skinTex, r.materials[0].mainTexture));
        // Starting a run empties the carousel.
        Play.StartRun();
        Assert.Equal(0, list.childCount);
    }

    [Fact]
    public void ACarUnlockedFromASaveIsSelectedFromTheStoreAndTheMenuWithNoException()
    {
        Play.Start();
        CarManager cars = CarManager.singleton;
        // Car 2 is unlocked as a save would do it, then picked in the store one card, 250 units,
        // to the right.
        cars.UnlockCar(1);
        Play.Wait(5.5f);
        Play.Logs.Clear();
        Play.Click("Store");
        Play.Find("StoreList").transform.position += new Vector3(-250, 0, 0);
        Play.Wait(0.1f);
        Play.Click("StoreSelect");
        Assert.Same(cars.carList[1], cars.currentCarSelection);
        Play.Click("CloseStore");

        Transform list = Play.Find("CarList").transform;
        // Back in the menu the newly unlocked car sits in column 1, ahead of the locked ones.
        Assert.Same(cars.carList[1], list.GetChild(1).GetComponent<CarColumn>().content.GetChild(0).GetComponent<CarSelectButton>().carID);
        // Out and back, so the menu's own first card enters the centre again after the store's cards.
        list.position += new Vector3(-250, 0, 0);
        Play.Wait(0.1f);
        list.position += new Vector3(250, 0, 0);
        Play.Wait(0.1f);
        Play.Click("Select");
        Play.Wait(0.1f);
        Assert.Same(cars.carList[0], cars.currentCarSelection);
        // The store's selection and then the menu's own must both go through without any logged
        // exception.
        Assert.DoesNotContain(Play.Logs, l => l.Contains("Exception"));
    }
}

public class StoreTests
{
    /// <summary>
    /// Opens the store and scrolls one card, 250 units, so the second car is centred, then returns
    /// the carousel.
    /// </summary>
    static Transform OpenStoreOnSecondCar()
    {
        Play.ToMenu();
        Play.Click("Store");
        Play.Wait(0.1f);
        Transform list = Play.Find("StoreList").transform;
        list.position += new Vector3(-250, 0, 0);
        Play.Wait(0.1f);
        return list;
    }

    [Fact]
    public void TheStoreCarouselBuildsCardsAndTheStoreDeclinesUnpaidPurchases()
    {
        Transform list = OpenStoreOnSecondCar();
        // Five cards; the second car is locked, so its card is greyscale and offers Buy instead of
        // select.
        Assert.Equal(5, list.childCount);
        Assert.Same(CarManager.singleton.texGreyscale, list.GetChild(1).GetComponentInChildren<MeshRenderer>().materials[0].mainTexture);
        Assert.Equal(1, CarSelectMenu.singleton.currentCarID);
        Assert.True(Play.Shows("Buy"));
        Assert.False(Play.Shows("StoreSelect"));
        // Unpaid, the purchase is reported as failed and the car stays locked.
        Play.Click("Buy");
        Play.Wait(0.1f);
        Assert.True(Play.Shows("PurchaseFailed"));
        Assert.False(CarManager.singleton.carList[1].isUnlocked);
    }

    [Fact]
    public void APaidPurchaseUnlocksTheCar()
    {
        OpenStoreOnSecondCar();
        // With Pays set the purchase completes, and the counter reads two of five cars unlocked.
        UnityPurchasing.Pays = true;
        Play.Click("Buy");
        Play.Wait(0.1f);
        Assert.True(Play.Shows("PurchaseSuccess"));
        Assert.True(CarManager.singleton.carList[1].isUnlocked);
        Assert.Equal("2/5", Play.Text("StoreCarsUnlocked"));
    }

    [Fact]
    public void TheOldStoreButtonsReachTheStoreAndRestoreFollowsThePlatform()
    {
        Play.ToMenu();
        Play.Click("Store");
        // Opening the store initialises purchasing, which logs a pass.
        Assert.Contains("OnInitialized: PASS", Play.Logs);
        // The first consumable buy is unpaid and changes nothing; once paid, the same button
        // unlocks the fifth car.
        Play.Click("BuyConsumable");
        Play.Wait(0.1f);
        Assert.False(CarManager.singleton.carList[4].isUnlocked);
        UnityPurchasing.Pays = true;
        Play.Click("BuyConsumable");
        Play.Wait(0.1f);
        Assert.True(CarManager.singleton.carList[4].isUnlocked);

        // Restore is refused on the default platform; on iPhone it goes ahead and logs whether to
        // continue, here False.
        Play.Click("RestorePurchases");
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform", Play.Logs);
        Application.platform = RuntimePlatform.IPhonePlayer;
        Play.Click("RestorePurchases");
        Play.Wait(0.1f);
        Assert.Contains(Play.Logs, l => l.StartsWith("RestorePurchases continuing: False"));
    }
}
