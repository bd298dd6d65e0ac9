/*
 * Moves the can toward the player's car while the player has a magnet; any trigger contact removes
 * this script, whose OnDestroy then reports the fuel pickup to the tutorial.
 */
using UnityEngine;

public class FuelCan : MonoBehaviour
{
    void Update()
    {
        //if player has magnet, attract to player
        if (PlayerManager.singleton.hasMagnet)
        {
            var playerPos = PlayerManager.singleton.playerCar.transform.position;
            var canPos = transform.position;

            if(Vector3.Distance(playerPos, canPos) < 7.5f)
            {
                // Moves at up to 15 units per second without overshooting the car.
                canPos = Vector3.MoveTowards(canPos, playerPos, Time.deltaTime * 15);
                transform.position = canPos;
            }

        }
    }

    void OnTriggerEnter()
    {
        Debug.Log("FuelCan script called");
        Destroy(this);
    }

    void OnDestroy()
    {
        if (TutorialPanel.singleton)
        {
            TutorialPanel.singleton.CompleteTask("PickupFuel");
        }
    }
}
