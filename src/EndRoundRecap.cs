/*
 * Plays the end-of-run recap: an optional high-score count-up, a crate for each fuel crate
 * collected, then a kills bar that opens a reward crate each time it fills. Afterward it shows the
 * car-unlock camera if enough fuel is held and unlockables remain, and otherwise shows only the
 * menu button. The stages run as nested coroutines that share the skip flag. Each stage clears
 * skip on entry and consumes it to cut its current wait or animation short. ShowEarnedFuel is a
 * shorter path that shows one crate and then moves on to car unlock or car select.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class EndRoundRecap : MonoBehaviour
{
	public int kills;
	public int killsThisRound;
	public int killsNeeded;
	public int fuelCollected;
	public int[] cratesCollected;

	public Slider slider;
	public Text killCounter;

	public Text crateRewardDisplay;

	public Text highScoreField;

	public Transform giftBoxHolder;
	public ParticleSystem giftParticles;

	public GameObject carUnlockCamera;
	public GameObject mainUIOverlay;
	public GameObject mainCanvas;
	public GameObject highScorePannel;
	public GameObject sliderCrate;

	public Animation anim;
	public AudioSource chestSounds;
	public AudioSource chestCheer;
	public AudioSource scoreSounds;
	public AudioSource scoreCheer;

	public bool showHighScore;
	public bool skip;

	/// <summary>
	/// Kill counts the bar must reach, indexed by PlayerManager.rewardCratesOpened; past the end,
	/// the last entry repeats.
	/// </summary>
	public int[] rewardThresholds;

	public Camera carSelectCamera;

 	// Use this for initialization
	void Start ()
	{
		slider = GetComponentInChildren<Slider>();
		killCounter = slider.GetComponentInChildren<Text>();
		slider.gameObject.SetActive(false);
		giftBoxHolder.localScale = Vector3.zero;
		crateRewardDisplay.transform.parent.gameObject.SetActive(false);
		transform.parent.gameObject.SetActive(false);
		highScorePannel.SetActive(false);
		showHighScore = false;
		sliderCrate.SetActive(false);
	}

	public void StartRecap()
	{
		skip = false;
		transform.parent.gameObject.SetActive(true);
		gameObject.SetActive(true);
		kills = PlayerManager.singleton.carsKilledRemainder;
		killsThisRound = PlayerManager.singleton.carsKilledInRun;

		// With thresholds {10, 20, 30} and 1 crate opened the bar needs 20; with 5 opened it needs
		// 30; with no thresholds it needs 100.
		if (rewardThresholds.Length == 0)
		{
			killsNeeded = 100;
		}
		else if (PlayerManager.singleton.rewardCratesOpened < rewardThresholds.Length)
		{
			killsNeeded = rewardThresholds[PlayerManager.singleton.rewardCratesOpened];
		}
		else
		{
			killsNeeded = rewardThresholds[rewardThresholds.Length - 1];
		}

		highScorePannel.SetActive(false);
		cratesCollected = PlayerManager.singleton.fuelCratesCollected.ToArray();
		slider.maxValue = killsNeeded;
		slider.value = kills;
		killCounter.text = kills.ToString();

		// With no kills, no crates and no high score there is nothing to animate, so control
		// returns to the menu at once.
		if(killsThisRound > 0 || cratesCollected.Length > 0 || showHighScore)
		{
			StartCoroutine(RunDisplay());
		}
		else
		{
			PlayerManager.singleton.ShowMenuButton();
			gameObject.SetActive(false);
		}
	}

	public void ShowEarnedFuel(int fuel)
	{
		Debug.Log("Show Earned fuel called");
		skip = false;
		transform.parent.gameObject.SetActive(true);
		gameObject.SetActive(true);

		StartCoroutine(RunRewardFuelDisplay(fuel));
	}

	public void SkipPressed()
	{
		skip = true;
	}

	IEnumerator RunDisplay()
	{
		if (showHighScore)
		{
			yield return StartCoroutine(UpdateHighScore());
		}

		yield return new WaitForSeconds(0.25f);

		foreach(int crateFuel in cratesCollected)
		{
			yield return StartCoroutine(ShowBox(crateFuel));
		}

		// Clears the collected crates after their boxes have been shown.
		PlayerManager.singleton.ResetCratesCollected();

		if (killsThisRound > 0)
		{
			yield return StartCoroutine(UpdateSlider());
		}

		Debug.Log("Fuel collected:" + PlayerManager.singleton.fuelCollected);
		Debug.Log("Car unloock cost:" + CarManager.singleton.carUnlockCost);
		Debug.Log("Total unlockables unlocked:" + CarManager.singleton.totalUnlockablesUnlocked);
		Debug.Log("Total unlockables: " + CarManager.singleton.totalUnlockables);

		// Unlocking is offered only when fuel covers the unlock cost and at least one unlockable
		// is still locked.
		if(PlayerManager.singleton.fuelCollected >= CarManager.singleton.carUnlockCost && CarManager.singleton.totalUnlockablesUnlocked < CarManager.singleton.totalUnlockables)
		{
			PlayerManager.singleton.ShowMenuButton();
			mainCanvas.SetActive(false);
			mainUIOverlay.SetActive(false);
			carUnlockCamera.SetActive(true);
		}
		else
		{
			PlayerManager.singleton.ShowMenuButton();
		}

		gameObject.SetActive(false);
	}

	IEnumerator RunRewardFuelDisplay(int fuel)
	{
		yield return StartCoroutine(ShowBox(fuel));

		if(PlayerManager.singleton.fuelCollected >= CarManager.singleton.carUnlockCost && CarManager.singleton.totalUnlockablesUnlocked < CarManager.singleton.totalUnlockables)
		{
			mainCanvas.SetActive(false);
			mainUIOverlay.SetActive(false);
			carUnlockCamera.SetActive(true);
		}
		else
		{
			carSelectCamera.gameObject.SetActive(true);
		}

		gameObject.SetActive(false);
	}

	IEnumerator UpdateSlider()
	{
		Debug.Log("Showing kills slider");
		skip = false;
		yield return new WaitForSeconds(0.2f);

		slider.gameObject.SetActive(true);
		sliderCrate.SetActive(true);

		// Total fill time is 1 s plus 0.02 s per kill, split evenly per kill: 50 kills gives 2 s,
		// 0.04 s each. killsThisRound must be above zero, which RunDisplay checks before calling.
		float time = 1.0f + killsThisRound * 0.02f;

		float timeSlice = time / killsThisRound;

		while (killsThisRound > 0)
		{
			float ts = timeSlice;

			while (ts > 0)
			{
				ts -= Time.deltaTime;

				if (skip)
				{
					skip = false;
					// Skip banks all remaining kills at once and then opens crates while the bar
					// is full. From kills 8, 25 remaining and thresholds {10, 20, 30}: 33 → 23
					// (needs 20 next) → 3 (needs 30), with two crates opened.
					kills += killsThisRound;
					killsThisRound = 0;

					while (kills >= killsNeeded)
					{
						kills -= killsNeeded;
						yield return StartCoroutine(OpenBarCrate());
					}

					killCounter.text = kills.ToString();
					slider.value = kills;
					break;
				}
				yield return null;
			}

			// Set to zero only by the skip path, which has already settled the bar.
			if (killsThisRound == 0) break;
			kills ++;
			killsThisRound --;
			killCounter.text = kills.ToString();
			slider.value = kills;

			// A full bar resets to zero and opens a crate, as the skip path above does for each
			// full bar.
			if (kills >= killsNeeded)
			{
				kills = 0;
				yield return StartCoroutine(OpenBarCrate());
			}
		}

		// Stores the leftover bar progress for the next recap and clears this run's kills.
		PlayerManager.singleton.carsKilledInRun = 0;
		PlayerManager.singleton.carsKilledRemainder = kills;

		float t = 0.333f;

		while (t > 0)
		{
			t -= Time.deltaTime;

			if (skip)
			{
				skip = false;
				break;
			}

			yield return null;
		}

		slider.gameObject.SetActive(false);
		sliderCrate.SetActive(false);
	}

	/// <summary>
	/// Opens the 25-fuel crate of a full bar and moves the bar to the next threshold.
	/// </summary>
	IEnumerator OpenBarCrate()
	{
		// The count is raised before the lookup, so the bar switches to the threshold for the next
		// crate.
		PlayerManager.singleton.rewardCratesOpened++;

		if (PlayerManager.singleton.rewardCratesOpened < rewardThresholds.Length)
		{
			killsNeeded = rewardThresholds[PlayerManager.singleton.rewardCratesOpened];
		}
		else
		{
			killsNeeded = rewardThresholds[rewardThresholds.Length - 1];
		}

		slider.maxValue = killsNeeded;
		yield return StartCoroutine(ShowBox(25));
	}

	/// <summary>
	/// Grows the gift box over about one second, grants the reward, holds for 3.5 s, then shrinks
	/// it four times faster. Skip cuts short only the phase it lands in, and the fuel is granted
	/// even when skipped.
	/// </summary>
	IEnumerator ShowBox(int reward)
	{
		skip = false;

		chestSounds.Play();
		anim.Play();

		giftBoxHolder.localScale = Vector3.zero;

		Vector3 scaleVec;
		while(giftBoxHolder.localScale.x < 1.0f)
		{
			scaleVec.x = Time.smoothDeltaTime;
			scaleVec.y = Time.smoothDeltaTime;
			scaleVec.z = Time.smoothDeltaTime;
			
			giftBoxHolder.localScale += scaleVec;
			
			if(skip)
			{
				skip = false;
				break;
			}
			
			yield return null;
		}
		
		// Snaps to exact full size, since the grow loop ends anywhere at or above 1 or when
		// skipped.
		giftBoxHolder.localScale = Vector3.one;
		
		chestCheer.Play();
		crateRewardDisplay.transform.parent.gameObject.SetActive(true);
		crateRewardDisplay.text = reward.ToString();
		
		// Fuel is added only once the box is fully shown, with false as the second argument.
		PlayerManager.singleton.AddFuel(reward, false);

		float timer = 3.5f;
		while(timer > 0.0f)
		{
			timer -= Time.deltaTime;
			
			if(skip)
			{
				skip = false;
				break;
			}
			
			yield return null;
		}

		Debug.Log("EndRoundRecap is turning off the emission");
		ParticleSystem.EmissionModule em = giftParticles.emission;
		em.enabled = false;

		while(giftBoxHolder.localScale.x > 0.0f)
		{
			scaleVec.x = Time.smoothDeltaTime;
			scaleVec.y = Time.smoothDeltaTime;
			scaleVec.z = Time.smoothDeltaTime;
			
			giftBoxHolder.localScale -= scaleVec * 4.0f;
			
			if(skip)
			{
				skip = false;
				break;
			}
			
			yield return null;
		}
		
		// End animation
		giftBoxHolder.localScale = Vector3.zero;
		anim.Stop();
		crateRewardDisplay.transform.parent.gameObject.SetActive(false);
		chestSounds.Stop();
	}

	IEnumerator UpdateHighScore()
	{
		Debug.Log("Showing high score");
		skip = false;

		highScorePannel.SetActive(true);

		// Counts the shown score up from 0 over about one second of game time before showing the
		// exact value.
		float iterator = 0.0f;

		scoreSounds.Play();

		while (iterator < 1)
		{
			if (skip)
			{
				skip = false;
				break;
			}

			highScoreField.text = Mathf.Lerp(0,PlayerManager.singleton.highScoreGameTime, iterator).ToString("#.##");
			iterator += Time.deltaTime;
			yield return null;
		}

		scoreSounds.Stop();
		scoreCheer.Play();

		highScoreField.text = PlayerManager.singleton.highScoreGameTime.ToString("#.##");

		float t = 1f;
		
		while(t > 0)
		{
			t -= Time.deltaTime;
			
			if(skip)
			{
				skip = false;
				break;
			}
			
			yield return null;
		}
		
		showHighScore = false;
		highScorePannel.SetActive(false);
	}
}
