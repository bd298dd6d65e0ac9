using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>Starts scene 0 through example/Scene.cs and the engine host, as the console host does.</summary>
static class Play
{
    public static readonly List<string> Logs = new List<string>();

    static Play()
    {
        Application.logMessageReceived += (text, stack, type) => Logs.Add(text);
    }

    public static string Start(bool offline = false, string data = null, bool tutorialDone = true)
    {
        Debug.unityLogger.logEnabled = false;
        Logs.Clear();
        Time.timeScale = 1;
        UnityEngine.Random.InitState(7);
        Application.offline = offline;
        Application.platform = RuntimePlatform.Android;
        Advertisement.result = ShowResult.Finished;
        UnityPurchasing.Pays = false;
        Application.persistentDataPath = data ?? Directory.CreateTempSubdirectory("game").FullName;
        EngineHost.Load(Scene.Build);
        EngineHost.Step();
        if (tutorialDone) TutorialPanel.singleton.SetTutorialComplete();
        return Application.persistentDataPath;
    }

    public static void Wait(float seconds) { EngineHost.Wait(seconds); }

    /// <summary>Starts and waits out the logo, so the menu shows.</summary>
    public static void ToMenu(bool offline = false) { Start(offline); Wait(5.5f); }

    public static void Click(string name)
    {
        if (!EngineHost.Click(name)) throw new InvalidOperationException("no active control " + name);
        EngineHost.Step();
    }

    public static void Hold(string name) { EngineHost.Hold(name, true); }
    public static void Release(string name) { EngineHost.Hold(name, false); }

    public static void StartRun() { Click("Play"); }

    public static IEnumerable<AudioSource> Sounds { get { return System.Linq.Enumerable.SelectMany(EngineHost.LiveObjects, o => o.GetComponents<AudioSource>()); } }

    public static GameObject Find(string name) { return EngineHost.Find(name); }
    public static bool Shows(string name) { return EngineHost.Find(name) != null; }
    public static string Text(string name) { return EngineHost.Find(name).GetComponent<Text>().text; }
    public static PlayerManager Player { get { return PlayerManager.singleton; } }
}

static class Run
{
    public static PlayerVehicle Car { get { return PlayerManager.singleton.playerCar; } }

    /// <summary>Menu, Play, and a second for the boost timer and the start-up invulnerability.</summary>
    public static PlayerVehicle Begin(bool offline = false)
    {
        Play.ToMenu(offline);
        Play.StartRun();
        Play.Wait(1f);
        return Car;
    }

    public static Obstacle Rock { get { return AltObstacleManager.singleton.currentCollection.currentSet.smallObs[0]; } }
    public static Obstacle Fence { get { return AltObstacleManager.singleton.currentCollection.currentSet.smallObs[1]; } }

    /// <summary>Puts a copy of the prefab just ahead of the player car (or at the offset given).</summary>
    public static GameObject Place(GameObject prefab, Vector3 offset)
    {
        return UnityEngine.Object.Instantiate(prefab, Car.transform.position + offset, Quaternion.identity);
    }

    /// <summary>Dies with the kills given for the run, waits for the death screen and presses Reset.</summary>
    public static void DieAndReset(int kills)
    {
        Kill();
        PlayerManager.singleton.carsKilledInRun = kills;
        Play.Wait(0.6f);
        Play.Click("Reset");
    }

    /// <summary>Ends a run holding the fuel given and no kills, then skips through the recap.</summary>
    public static void EndWithFuel(int fuel)
    {
        Begin();
        PlayerManager.singleton.fuelCollected = fuel;
        DieAndReset(0);
        while (Play.Shows("Recap")) Play.Click("Skip");
    }

    /// <summary>Dies and presses Reset, then Skip until the recap is over.</summary>
    public static void DieAndRecap()
    {
        Kill();
        Play.Wait(0.6f);
        Play.Click("Reset");
        for (int i = 0; i < 200 && Play.Shows("Recap"); i++)
        {
            Play.Click("Skip");
            Play.Wait(0.3f);
        }
    }

    public static void Kill()
    {
        Place(Rock.gameObject, new Vector3(0, 0, 2.5f));
        Play.Wait(0.1f);
    }

    public static EnemyVehicle[] Enemies { get { return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(System.Linq.Enumerable.Select(EngineHost.LiveObjects, o => o.GetComponent<EnemyVehicle>()), e => e != null)); } }
}
