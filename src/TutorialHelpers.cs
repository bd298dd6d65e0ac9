/*
 * Holds tutorial event hooks: one sets the time scale, and two others ensure at least one kill
 * and, when no fuel crates are held, at least 100 fuel.
 */
using UnityEngine;

public class TutorialHelpers : MonoBehaviour
{
	public void SetTimescale(float timescale)
	{
		Time.timeScale = timescale;
	}

	public void CheckPlayerFuel()
	{
		if(PlayerManager.singleton.fuelCollected < 100 && PlayerManager.singleton.fuelCratesCollected.Count < 1)
		{
			PlayerManager.singleton.fuelCollected = 104;
		}
	}

	public void CheckEnemiesKilled()
	{
		if(PlayerManager.singleton.carsKilledInRun < 1)
		{
			PlayerManager.singleton.carsKilledInRun = 1;
		}
	}
}
