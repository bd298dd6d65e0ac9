using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

/// <summary>
/// Owns the car list and the unlock rules; Awake requires at least one car, and that car must have
/// at least one skin.
/// </summary>
public class CarManager : MonoBehaviour 
{
    public CarEntity currentCarSelection;

    [Header("Cars")]
    public List<CarEntity> carList;

    [Header("Car Textures")]
    public Texture2D texGreyscale;

    [Header("Settings")]
    public int carUnlockCost;

    [HideInInspector]public int numCars;
    public int numSkins;
    public int totalUnlockables;

    [HideInInspector] public int numCarsUnlocked;
    public int numSkinsUnlocked;
    public int totalUnlockablesUnlocked;

    public static CarManager singleton;

    void Awake()
    {
        singleton = this;
        currentCarSelection = carList[0]; // default to the first car in the list
        currentCarSelection.currentSkin = currentCarSelection.skins[0];
        numCars = carList.Count;
        foreach (CarEntity c in carList)
        {
            foreach (Skin s in c.skins)
            {
                numSkins++;
            }
        }
        // Example: 3 cars with 4 skins each gives 3 + 12 = 15 unlockables.
        totalUnlockables = numCars + numSkins;

        GetNumCarsUnlocked();
    }

    public void GetNumCarsUnlocked()
    {
        numCarsUnlocked = 0;
        numSkinsUnlocked = 0;
        // Skins are counted only on unlocked cars.
        foreach (CarEntity c in carList)
        {
            if (c.isUnlocked == true)
            {
                numCarsUnlocked++;
                foreach (Skin s in c.skins)
                {
                    if (s.isUnlocked == true)
                    {
                        numSkinsUnlocked++;
                    }
                }
            }
        }
        totalUnlockablesUnlocked = numCarsUnlocked + numSkinsUnlocked;

        // The achievement is reported on every recount once all cars are owned.
        if (numCarsUnlocked >= carList.Count)
        {
            Social.ReportProgress("ACHIEVEMENT_OWN_ALL_CARS_ID", 100.0f, (bool success) =>
            {
            });
        }
    }

    public void UnlockCar(int index)
    {
        carList[index].isUnlocked = true;
        GetNumCarsUnlocked();
    }

    /// <summary>
    /// Picks a car and a skin uniformly at random; returns true only when both are already owned,
    /// and in that case changes nothing.
    /// </summary>
    public bool UnlockCar()
    {
        bool duplicateCarFound = false;

        // Get random car
        CarEntity carToUnlock = carList[UnityEngine.Random.Range(0, carList.Count)];

        // Get random skin from that car
        Skin skinToUnlock = carToUnlock.skins[UnityEngine.Random.Range(0, carToUnlock.skins.Count)];

        // If car has been unlocked
        if (carToUnlock.isUnlocked == true)
        {
            // if chosen skin has already been unlocked then return true to trigger a retry
            if (skinToUnlock.isUnlocked == true )
            {
                return true;
            }
            // Else unlock the skin
            else
            {
                skinToUnlock.isUnlocked = true;
                carToUnlock.currentSkin = skinToUnlock;
                currentCarSelection = carToUnlock;
            }
        }
        // IF CAR IS LOCKED
        else
        {
            carToUnlock.isUnlocked = true;
            // A newly unlocked car always comes with its first skin, whatever skin was rolled.
            carToUnlock.skins[0].isUnlocked = true;
            carToUnlock.currentSkin = carToUnlock.skins[0];
            currentCarSelection = carToUnlock;
        }

        GetNumCarsUnlocked();
        return false;
    }

    /// <summary>
    /// Retries while the roll is a duplicate and something is left to unlock.
    /// </summary>
    public void UnlockCarWithoutDoubles()
    {
        // try to unlock, if already unlocked then unlock again until new paint is unlocked
        while (UnlockCar() == true && totalUnlockablesUnlocked < totalUnlockables)
        {
        }
    }
}
