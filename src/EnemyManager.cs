/*
 * Spawns enemy cars and assigns one basher and one rammer to chase the player. Update fills each
 * of those two slots by taking the first enemy of that type out of the enemies list. While
 * spawning is on and the game is not in the tutorial, it also adds a random prefab every two
 * seconds, up to maxEnemies. Other code reports removed enemies, asks for an avoidance vector, and
 * calls the player-death methods that stop spawning.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyManager : MonoBehaviour
{
    public Transform spawnPoint;
    public Transform idlePoint;
    public float pointXoffsets;

    /// <summary>
    /// Holds spawned enemies that are not in the basher or rammer slot. An enemy taken for a slot
    /// is removed from this list, so maxEnemies no longer counts it.
    /// </summary>
    public List<Vehicle> enemies;

    private BasherEnemy bashingEnemy;
    private RammerEnemy rammingEnemy;
    public Transform player;
    public bool inTutorial;

    private float spawnTimer = 0.0f;
    public EnemyVehicle[] enemyPrefabs;

    public static EnemyManager singleton;

    public float maxEnemies;

    private bool createEnemies;

    private void Awake()
    {
        singleton = this;        
    }

    private void Start()
    {
        // Start sets a five-second delay, but StartCreatingEnemies replaces it with 0.5, and
        // spawning only runs after that call.
        spawnTimer = 5.0f;
    }

    public void IsInTutorial(bool inTut)
    {
        inTutorial = inTut;
    }

    /// <summary>
    /// Sums unit vectors toward every other enemy within 5 units, flattens the result and negates
    /// it. Two neighbours on exactly opposite sides therefore cancel out to zero.
    /// </summary>
    public Vector3 AvoidOtherEnemies(Vehicle currentCar)
    {
        Vector3 avoidVector = new Vector3();

        foreach (EnemyVehicle e in enemies)
        {
            if (currentCar != e && e != null && Vector3.Distance(currentCar.transform.position, e.transform.position) < 5.0f)
            {
                avoidVector += (e.transform.position - currentCar.transform.position).normalized;
            }
        }
        avoidVector.y = 0;
        return avoidVector * -1.0f;
    }

    private void Update()
    {
        if (bashingEnemy == null && createEnemies)
        {
            BasherEnemy bashDude = FindBasher();

            if (bashDude != null)
            {
                bashingEnemy = bashDude;
                bashingEnemy.SetStateMove(player);
                enemies.Remove(bashDude);
            }
        }

        if (rammingEnemy == null && createEnemies)
        {
            RammerEnemy rammDude = FindRammer();
            if (rammDude != null)
            {
                rammingEnemy = rammDude;
                rammingEnemy.SetStateMove(player);
                enemies.Remove(rammDude);
            }
        }

        if (createEnemies && !inTutorial)
        {
            if (spawnTimer < 0.0f)
            {
                // When the list is full the timer stays below zero, so a new enemy spawns on the
                // first frame a place frees up.
                if (enemies.Count < maxEnemies)
                {
                    SpawnRandomEnemy();
                    spawnTimer = 2f;
                }
            }
            else
            {
                spawnTimer -= Time.deltaTime;
            }
        }
    }


    BasherEnemy FindBasher()
    {
        foreach (EnemyVehicle e in enemies)
        {
            if (e is BasherEnemy)
            {
                return e as BasherEnemy;
            }
        }
        return null;
    }

    RammerEnemy FindRammer()
    {
        foreach (EnemyVehicle e in enemies)
        {
            if (e is RammerEnemy)
            {
                return e as RammerEnemy;
            }
        }
        return null;
    }

    void SpawnRandomEnemy()
    {
        int i = Random.Range(0, enemyPrefabs.Length);
        Vector3 spawnPos = spawnPoint.position;
        // Only x is randomised: it replaces the spawn point's x with a world value between
        // -pointXoffsets and pointXoffsets.
        spawnPos.x = Random.Range(-pointXoffsets, pointXoffsets);
        GameObject newCar = Instantiate(enemyPrefabs[i].gameObject, spawnPos, spawnPoint.rotation) as GameObject;
        enemies.Add(newCar.GetComponent<Vehicle>());
    }

    public void RemoveEnemyFromList(Vehicle v)
    {
        // Clears the matching slot so that Update can promote the next basher or rammer from the
        // list on a later frame.
        if (v is BasherEnemy)
        {
            if (bashingEnemy == (v as BasherEnemy))
            {
                bashingEnemy = null;
            }
        }
        else if (v is RammerEnemy)
        {
            if (rammingEnemy == (v as RammerEnemy))
            {
                rammingEnemy = null;
            }
        }

        if (enemies.Contains(v))
        {
            enemies.Remove(v);
        }
    }

    public void CleanUpAllEnemies()
    {
        if (bashingEnemy != null)
        {
            Destroy(bashingEnemy.gameObject);
            bashingEnemy = null;
        }
        if (rammingEnemy != null)
        {
            Destroy(rammingEnemy.gameObject);
            rammingEnemy = null;
        }

        foreach (Vehicle v in enemies)
        {
            if (v != null)
            {
                Destroy(v.gameObject);
            }
        }
        enemies.Clear();

    }

    public void StartCreatingEnemies()
    {
        createEnemies = true;
        spawnTimer = 0.5f;
    }

    public void PlayerHasDied()
    {
        createEnemies = false;
        foreach (EnemyVehicle e in enemies)
        {
            e.SetStatePlayerDie();
        }
        if (bashingEnemy != null)
        {
            bashingEnemy.SetStatePlayerDie();
        }
    }
    /// <summary>
    /// Unlike PlayerHasDied, this also notifies the rammer, and it stops spawning only after all
    /// enemies are notified.
    /// </summary>
    public void PlayerDied()
    {
        if (rammingEnemy)
        {
            rammingEnemy.SetStatePlayerDie();
        }
        if (bashingEnemy)
        {
            bashingEnemy.SetStatePlayerDie();
        }

        foreach (EnemyVehicle e in enemies)
        {
            e.SetStatePlayerDie();
        }

        createEnemies = false;
    }
}
