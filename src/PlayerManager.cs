using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System;



/// <summary>
/// Holds the single active player car, the in-run HUD, the death screen buttons and the run
/// counters; other scripts reach it through the static singleton set in Awake.
/// </summary>
public class PlayerManager : MonoBehaviour
{
    public PlayerVehicle playerCar;
    int numCars;

    public static PlayerManager singleton;

    public Button resetButton;
    public Button continueButton;
    public Button shareButton;

    public Text fuelDisplay;
    public Text killsDisplay;

    public Transform selectPanel;
    public ButtonPress leftButton;
    public ButtonPress rightButton;
    public ButtonPress boostButton;
    public ButtonPress breakButton;

    public float gameTimer;                                                                     // Length of current attempt
    public float totalGameTimer;                                                                // Total lengh of time spent playing the game
    public float highScoreGameTime;                                                             // The high score for longest attempt
    public GameObject magnetIcon;                                                               // The magnet floating above the player when upgraded

    bool highScoreDisplayed;                                                                    // Whether high score has been displayed in the bar at the top of the screen
    public List<int> fuelCratesCollected;                                                       // List of crates collected (list of fuel amounts)
    public GameObject chestSpriteHolder;                                                        // Object holding the 3 chests that light up when fuel is collected
    public Image[] chestSprites;                                                                // Images of the 3 chests

    int totalCarsKilled;                                                                        // Total number of cars killed
    public int carsTillNextReward;                                                              // Number of cars until next fuel crate
    public int carsKilledInRun;                                                                 // Number of cars killed in current run (Used for display and reset etc)
    public int carsKilledRemainder;                                                             // Number of cars left in run since last fuel crate given (count resets every X cars killed)
    public int fuelCollected;                                                                   // Total fuel collected (used for vehicle selection & fuel benefits animation / functionality)
    public int fuelCollectedThisRound;                                                          // Just used for display and reset
    public int rewardCratesOpened;                                                              // Total fuel crates opened (accumulative from each time chest reached 100 percent)

    Stopwatch stopwatch;                                                                        // Stopwatch for counting amount of time to pass before being able to continue
    public EndRoundRecap recap;                                                                 // Display for the recap of the last game in the next level

    string killedObjName;                                                                       // Killed by object name (used in analytics)
    public bool useClassicMovement;                                                             // Flag for using classic movement vs new style in mobile
    public bool hasMagnet;                                                                      // Check if player has magnet upgrade
    public Button magnetButton;                                                                 // The button in the store relating to magnets
    public GameObject blocker;                                                                  // If player has magnet then cover the magnet button in store

    Texture2D screenshot;                                                                       // Snapshot of last frame (used in the death screen to then share likely)
    public RenderTexture rentex;                                                                // Render texture used to render a snapshot of the current state
    public NativeShare share;                                                                   // Social media share object on the death screen
    Thread screenshotThread;
    bool encoding;
    string saveLocation;                                                                        // Save location for the screenshot


    void Awake()
    {
        // Set in Awake rather than Start so other scripts can read the singleton in their own
        // Start.
        singleton = this;
    }

    void Start()
    {
        
        resetButton.gameObject.SetActive(false);
        continueButton.gameObject.SetActive(false);
        shareButton.gameObject.SetActive(false);

        // Spawns the player car before anything below reads playerCar.
        CreateSelectedCar();



        // Disables controls until tutorial start button is hit
        boostButton.gameObject.SetActive(false);
        breakButton.gameObject.SetActive(false);
        leftButton.gameObject.SetActive(false);
        rightButton.gameObject.SetActive(false);

        // Setup vars
        gameTimer = 0f;
        totalGameTimer = 0f;

        // Passing zero with isCrate false only refreshes the fuel text; the counters are not
        // changed.
        AddFuel(0, false);      // Sets the fuel display to 0

        totalCarsKilled = 0;
        carsKilledInRun = 0;
        // Nothing in this class lowers this value, so it is only a starting figure here.
        carsTillNextReward = 1000;

        fuelCratesCollected = new List<int>();
        // Only the Image components under the holder count, so each one is treated as a chest
        // slot.
        chestSprites = chestSpriteHolder.GetComponentsInChildren<Image>();
        ActivateCrateSprites();

        killsDisplay.transform.parent.gameObject.SetActive(false);
        highScoreDisplayed = false;
        magnetIcon.SetActive(false);

        // Screenshot
        screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        saveLocation = Application.persistentDataPath + "/captureScreenshot.png";

        // The render texture must match the screenshot texture size, or ReadPixels would read
        // outside it.
        rentex.width = Screen.width;
        rentex.height = Screen.height;

        encoding = false;
    }

    public void ResetGameTutorial()
    {
        gameTimer = 0f;
        // The enemy manager follows this transform, so it must be set again whenever a new car is
        // created.
        EnemyManager.singleton.player = playerCar.transform;
        GroundManager.singleton.BeginPlaying();
    }

    public void RestartGameButton()
    {
        playerCar.ResetGame();


        // Setup enemy manager
        EnemyManager.singleton.player = playerCar.transform;

        selectPanel.gameObject.SetActive(false);

        // Enables controls
        boostButton.gameObject.SetActive(true);
        breakButton.gameObject.SetActive(true);
        leftButton.gameObject.SetActive(true);
        rightButton.gameObject.SetActive(true);

        fuelCollectedThisRound = 0;
        carsKilledInRun = 0;
        killsDisplay.text = string.Empty;
        // Clearing the stopwatch makes the next death offer continue straight away, with no 30
        // second wait.
        stopwatch = null;
        GroundManager.singleton.BeginPlaying();
        highScoreDisplayed = false;
        ResetCratesCollected();
        killedObjName = string.Empty;

        magnetIcon.SetActive(hasMagnet);
        // The magnet icon is parented to the car so it follows it, 5 units above the car.
        magnetIcon.transform.SetParent(playerCar.transform);
        magnetIcon.transform.position = playerCar.transform.position + Vector3.up * 5f;
        
    }
    public void ContinueGameButton()
    {

        // Setup enemy manager
        EnemyManager.singleton.StartCreatingEnemies();

        GroundManager.singleton.ContinueGame();
        playerCar.ContinueGame();

        // Enables controls
        boostButton.gameObject.SetActive(true);
        breakButton.gameObject.SetActive(true);
        leftButton.gameObject.SetActive(true);
        rightButton.gameObject.SetActive(true);


        // Display kills display if they've started killing cars at this point
        if (carsKilledInRun > 0)
        {
            killsDisplay.transform.parent.gameObject.SetActive(true);
        }

        // Reuses the stopwatch from an earlier continue in this run and keeps counting from where
        // it stopped.
        if (stopwatch == null)
        {
            stopwatch = new Stopwatch();
        }
        stopwatch.Start();

        magnetIcon.SetActive(hasMagnet);
        magnetIcon.transform.SetParent(playerCar.transform);
        magnetIcon.transform.position = playerCar.transform.position + Vector3.up * 5f;
        
    }

    public void PreContinueReset()
    {
        resetButton.gameObject.SetActive(false);   // Stops the player from resetting when they are trying to continue
        continueButton.gameObject.SetActive(false);
        shareButton.gameObject.SetActive(false);
        // The continue and share buttons are hidden first so they cannot be pressed again while
        // the car is moving back.
        playerCar.ResetPos();
    }


    public void PlayerDied()
    {
        // The empty run achievement needs both no fuel and no kills in the run.
        if (fuelCollectedThisRound == 0 && carsKilledInRun == 0)
        {
            Social.ReportProgress("ACHIEVEMENT_ID_EMPTY_RUN", 100.0, (bool success) => { });
        }

        if (TutorialPanel.singleton)
        {
            TutorialPanel.singleton.CompleteTask("KillEnemy");
            TutorialPanel.singleton.CompleteTask("PlayerDied");
        }
        GroundManager.singleton.EndGame();
        EnemyManager.singleton.PlayerDied();

        boostButton.gameObject.SetActive(false);
        breakButton.gameObject.SetActive(false);
        leftButton.gameObject.SetActive(false);
        rightButton.gameObject.SetActive(false);

        killsDisplay.transform.parent.gameObject.SetActive(false);

        // A strictly longer run is needed; matching the best time does not count as a new high
        // score.
        if (gameTimer > highScoreGameTime)
        {
            highScoreGameTime = gameTimer;
            UnityEngine.Debug.Log("High score achieved " + highScoreGameTime.ToString());
            recap.showHighScore = true;
        }

        magnetIcon.SetActive(false);
        // The icon is moved back under this object before the car can be destroyed, so the icon is
        // not destroyed with it.
        magnetIcon.transform.SetParent(transform, true);
        // Show reset button after short delay
        StartCoroutine(TakeRenderTextureScreenshots());




        Analytics.CustomEvent("PlayerDeath", new Dictionary<string, object>
        {
            { "Run length", gameTimer },
            { "Cars killed in run", carsKilledInRun },
            { "Killer object name", playerCar.killerObjectName }
        });
    }

    public void ShowMenuButton()
    {
        EnemyManager.singleton.CleanUpAllEnemies();
        GroundManager.singleton.ResetGame();
        playerCar.ResetPos();
        selectPanel.gameObject.SetActive(true);

        resetButton.gameObject.SetActive(false);
        continueButton.gameObject.SetActive(false);
        shareButton.gameObject.SetActive(false);
    }



    /// <summary>
    /// Used for selected car functions
    /// </summary>
    public void GetAllCarRenderers(Transform obj, List<MeshRenderer> renderList)
    {
        // Walks down the whole hierarchy, depth first, and adds every MeshRenderer it finds,
        // including the one on obj itself.
        MeshRenderer nextRender = obj.GetComponent<MeshRenderer>();

        if (nextRender != null)
        {
            renderList.Add(nextRender);
        }

        for (int i = 0; i < obj.childCount; i++)
        {
            GetAllCarRenderers(obj.GetChild(i), renderList);
        }

    }
    public void CreateSelectedCar()
    {
        GameObject newPrefab = CarManager.singleton.currentCarSelection.carPlayerPrefab;
        GameObject newCar = Instantiate(newPrefab, transform.position, transform.rotation) as GameObject;
        playerCar = newCar.GetComponent<PlayerVehicle>();

        // Give the new car the correct skin
        List<MeshRenderer> renderers = new List<MeshRenderer>();
        GetAllCarRenderers(playerCar.transform, renderers);

        for (int i = 0; i < renderers.Count; i++)
        {
            // Reading materials gives each renderer its own material copy, so only this car's
            // texture changes; only the first material slot gets the skin.
            renderers[i].materials[0].mainTexture = CarManager.singleton.currentCarSelection.currentSkin.skinTex;
        }
    }
    public void DeleteSelectedCar()
    {
        if (playerCar)
        {
            Destroy(playerCar.gameObject);
        }
    }




    public void UpdatePlayTime()
    {
        gameTimer += Time.deltaTime;
        totalGameTimer += Time.deltaTime;

        // Display high score bar if applicable
        if (!highScoreDisplayed)
        {
            // Example: with a best of 60s, the bar starts once the run passes 57s.
            // highScoreDisplayed makes sure this happens only once per run.
            if (gameTimer + 3f > highScoreGameTime)     // 3 seconds before they beat high score time
            {
                highScoreDisplayed = true;
                // With no high score yet (zero) the flag is still set, so the check stops but no
                // bar is shown.
                if (highScoreGameTime != 0)
                {
                    GroundManager.singleton.StartHighScoreBar(highScoreGameTime - gameTimer);
                }

            }
        }
    }
    public void AddFuel(int f, bool isCrate = false)
    {
        if (!isCrate)
        {
            fuelCollected += f;
            fuelCollectedThisRound += f;
            fuelDisplay.text = "Fuel - " + fuelCollected.ToString();
            // Uses equality, so each fuel achievement is reported only when the round total lands
            // exactly on 10 or 50.
            if (fuelCollectedThisRound == 10)
            {
                Social.ReportProgress("ACHIEVEMENT_ID_FUEL_10", 100.0, (bool success) => { });
            }
            if (fuelCollectedThisRound == 50)
            {
                Social.ReportProgress("ACHIEVEMENT_ID_FUEL_50", 100.0, (bool success) => { });
            }
        }
        else
        {
            // Crates are stored, not added to the fuel total; each one lights up the next chest
            // sprite.
            fuelCratesCollected.Add(f);
            ActivateCrateSprites();
        }
    }
    public void EnemyCarKilled()
    {
        carsKilledInRun++;
        killsDisplay.transform.parent.gameObject.SetActive(true);
        killsDisplay.text = carsKilledInRun.ToString();

        if (carsKilledInRun == 50)
        {
            Social.ReportProgress("ACHIEVEMENT_ID_KILLS_50", 100.0, (bool success) => { });
        }
    }
    void ActivateCrateSprites()
    {
        // Chest i is lit when at least i+1 crates are held; crates beyond the number of sprites
        // are stored but not shown.
        for (int i = 0; i < chestSprites.Length; i++)
        {
            if (i < fuelCratesCollected.Count)
            {
                chestSprites[i].gameObject.SetActive(true);
            }
            else
            {
                chestSprites[i].gameObject.SetActive(false);
            }
        }
    }
    public void ResetCratesCollected()
    {
        fuelCratesCollected.Clear();
        ActivateCrateSprites();
    }

    // Buttons
    public void EnableMagnet()
    {
        hasMagnet = true;
        blocker.SetActive(false);
        magnetButton.interactable = false;
        magnetIcon.SetActive(hasMagnet);
    }
    public void DisableMagnet()
    {
        hasMagnet = false;
        magnetButton.interactable = true;
        magnetIcon.SetActive(hasMagnet);
    }



    /// <summary>
    /// Screenshot / Death screen
    /// </summary>
    IEnumerator TakeScreenShot()
    {
        // The waits let the death frame settle, and ReadPixels must run after rendering ends to
        // capture the finished frame.
        yield return new WaitForSeconds(0.5f);
        yield return new WaitForEndOfFrame();
        screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenshot.Apply();
        resetButton.gameObject.SetActive(true);
        shareButton.gameObject.SetActive(true);
        if (stopwatch == null)
        {
            continueButton.gameObject.SetActive(true);
        }
        else if (stopwatch.Elapsed.TotalSeconds > 30)
        {
            continueButton.gameObject.SetActive(true);
            stopwatch.Reset();
        }
        else
        {
            continueButton.gameObject.SetActive(false);
        }
    }
    IEnumerator TakeRenderTextureScreenshots()
    {
        
        yield return new WaitForSeconds(0.5f);
        yield return new WaitForEndOfFrame();
        // The main camera renders straight into rentex, and ReadPixels reads from the active
        // render texture. Both are set back to null afterwards so normal screen rendering resumes.
        RenderTexture.active = rentex;
        Camera.main.targetTexture = rentex;
       
        Camera.main.Render();
        screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        resetButton.gameObject.SetActive(true);
        shareButton.gameObject.SetActive(true);
        RenderTexture.active = null;
        Camera.main.targetTexture = null;
        if (stopwatch == null)
        {
            continueButton.gameObject.SetActive(true);
        }
        else if (stopwatch.Elapsed.TotalSeconds > 30)
        {
            continueButton.gameObject.SetActive(true);
            stopwatch.Reset();
        }
        else
        {
            continueButton.gameObject.SetActive(false);
        }
    }
    IEnumerator TakeAltRenderTexture()
    {
        yield return new WaitForSeconds(0.5f);
        yield return new WaitForEndOfFrame();
        RenderTexture.active = rentex;
        Camera.main.targetTexture = rentex;
        Camera.main.Render();
        RenderTexture.active = null;
        Camera.main.targetTexture = null;

        if (stopwatch == null)
        {
            continueButton.gameObject.SetActive(true);
        }
        else if (stopwatch.Elapsed.TotalSeconds > 30)
        {
            continueButton.gameObject.SetActive(true);
            stopwatch.Reset();
        }
        else
        {
            continueButton.gameObject.SetActive(false);
        }
    }
    public void ShareButton()
    {
        if (screenshot != null)
        {
            // The image is written to a file first because the share call takes a file path.
            byte[] val = screenshot.EncodeToPNG();
            UnityEngine.Debug.Log(saveLocation);
            System.IO.File.WriteAllBytes(saveLocation, val);
            share.Share("Wrecky Road Screenshot", saveLocation, "www.studio.example", null);
        }
        else
        {
            UnityEngine.Debug.Log("Screenshot was null");
        }
    }
    IEnumerator DeathCoroutine()
    {
        yield return new WaitForSeconds(1f);
    }
}
