/*
 * Plays rewarded video ads through Unity Ads and grants a different reward for each entry point.
 * Each public ShowRewardedAd method checks that the ad is ready and that the device has a network
 * connection, raises a UI blocker, and shows the ad with its own result callback. If either check
 * fails, it opens a no-ads dialog instead. Each callback hides the blocker whatever the outcome
 * and grants the reward only when the ad finished. The continue reward runs a three-second
 * countdown coroutine that resets the player and then resumes play.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class AdManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, not Awake, so a script that reads it before this component's Start has
    /// run will find it null.
    /// </summary>
    public static AdManager singleton;

    /// <summary>
    /// Covers the UI while an ad plays so no other button can be pressed; each result handler
    /// deactivates it again on Finished, Skipped and Failed alike.
    /// </summary>
    public GameObject UIblocker;
    public GameObject countdownBlocker;
    public Text countdownText;

    /// <summary>
    /// Opened instead of the ad when the placement isn't ready or the device reports no network
    /// connection.
    /// </summary>
    public GameObject noAdsDialog;

    public CarUnlockMenu carUnlockMenu;
    public EndRoundRecap endRoundRecap;

    void Start()
    {
        singleton = this;
        // Both blockers start hidden so the UI is usable until an ad is requested.
        UIblocker.gameObject.SetActive(false);
        countdownBlocker.SetActive(false);
    }

    /// <summary>
    /// The six Show methods differ only in the callback placed in ShowOptions. Both conditions must
    /// hold, so an ad that is ready is still refused when internetReachability is NotReachable.
    /// </summary>
    public void ShowRewardedAdContinue()
    {
        if (Advertisement.IsReady("rewardedVideo") && Application.internetReachability != NetworkReachability.NotReachable)
        {
            UIblocker.gameObject.SetActive(true);
            // The resultCallback decides which reward is granted; Unity Ads calls it when the ad
            // ends, with Finished, Skipped or Failed.
            var options = new ShowOptions { resultCallback = HandleShowResultContinue };
            Advertisement.Show("rewardedVideo", options);
            // Runs alongside the ad and polls Advertisement.isShowing each frame, logging when the
            // ad starts and ends; it grants nothing itself.
            StartCoroutine(IShowRewardedAd());
        }
        else
        {
            noAdsDialog.SetActive(true);
        }
    }
    /// <summary>
    /// Same flow as ShowRewardedAdContinue; a finished ad sets the car unlock menu's freeSpin flag.
    /// </summary>
    public void ShowRewardedAdNewCarSpin()
    {
        if (Advertisement.IsReady("rewardedVideo") && Application.internetReachability != NetworkReachability.NotReachable)
        {
            UIblocker.gameObject.SetActive(true);
            var options = new ShowOptions { resultCallback = HandleShowResultNewCarSpin };
            Advertisement.Show("rewardedVideo", options);
            StartCoroutine(IShowRewardedAd());
        }
        else
        {
            noAdsDialog.SetActive(true);
        }
    }
    /// <summary>
    /// Same flow; a finished ad passes 25 fuel to the end-of-round recap.
    /// </summary>
    public void ShowRewardedAdEarnFuel()
    {
        if (Advertisement.IsReady("rewardedVideo") && Application.internetReachability != NetworkReachability.NotReachable)
        {
            UIblocker.gameObject.SetActive(true);
            var options = new ShowOptions { resultCallback = HandleShowResultEarnFuel };
            Advertisement.Show("rewardedVideo", options);
            StartCoroutine(IShowRewardedAd());
        }
        else
        {
            noAdsDialog.SetActive(true);
        }
    }

    /// <summary>
    /// Same flow; a finished ad enables the player's magnet through PlayerManager.
    /// </summary>
    public void ShowRewardedAdActivateMagnet()
    {
        if (Advertisement.IsReady("rewardedVideo") && Application.internetReachability != NetworkReachability.NotReachable)
        {
            UIblocker.gameObject.SetActive(true);
            var options = new ShowOptions { resultCallback = HandleShowResultActivateMagnet };
            Advertisement.Show("rewardedVideo", options);
            StartCoroutine(IShowRewardedAd());
        }
        else
        {
            noAdsDialog.SetActive(true);
        }
    }

    /// <summary>
    /// Same flow; a finished ad enables double fuel through GroundManager.
    /// </summary>
    public void ShowRewardedAdActivateDoubleFuel()
    {
        if (Advertisement.IsReady("rewardedVideo") && Application.internetReachability != NetworkReachability.NotReachable)
        {
            UIblocker.gameObject.SetActive(true);
            var options = new ShowOptions { resultCallback = HandleShowResultActivateDoubleFuel };
            Advertisement.Show("rewardedVideo", options);
            StartCoroutine(IShowRewardedAd());
        }
        else
        {
            noAdsDialog.SetActive(true);
        }
    }

    /// <summary>
    /// Same flow; a finished ad switches the daily login dialog to its doubled bonus, which
    /// DailyLoginBonus.Continue then pays out at twice the base amount.
    /// </summary>
    public void ShowRewardedAdActivateLoginBonus()
    {
        if (Advertisement.IsReady("rewardedVideo") && Application.internetReachability != NetworkReachability.NotReachable)
        {
            UIblocker.gameObject.SetActive(true);
            var options = new ShowOptions { resultCallback = HandleShowResultActivateLoginBonus };
            Advertisement.Show("rewardedVideo", options);
            StartCoroutine(IShowRewardedAd());
        }
        else
        {
            noAdsDialog.SetActive(true);
        }
    }

    /// <summary>
    /// Wraps Advertisement.isShowing, which IShowRewardedAd polls every frame.
    /// </summary>
    public bool IsShowing()
    {
        return Advertisement.isShowing;
    }

    /// <summary>
    /// Only Finished earns the reward; Skipped and Failed just remove the blocker, leaving the
    /// player where they were before the request.
    /// </summary>
    void HandleShowResultContinue(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Ad has been shown. Free cake for all (besides Allatro, he can buy his own).");
                UIblocker.gameObject.SetActive(false);
                // The continue does not happen at once: the countdown coroutine resets the player
                // first and resumes play about three seconds later.
                StartCoroutine(ShowCountDown());
                break;
            case ShowResult.Skipped:
                Debug.Log(" Ad was skipped. No gold for you!");
                UIblocker.SetActive(false);
                break;
            case ShowResult.Failed:
                Debug.LogError("Ad failed to show :(");
                UIblocker.SetActive(false);
                break;
        }

    }
    void HandleShowResultNewCarSpin(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Ad has been shown. Free cake for all (besides Allatro, he can buy his own).");
                UIblocker.gameObject.SetActive(false);
                carUnlockMenu.freeSpin = true;
                break;
            case ShowResult.Skipped:
                Debug.Log(" Ad was skipped. No gold for you!");
                UIblocker.SetActive(false);
                break;
            case ShowResult.Failed:
                Debug.LogError("Ad failed to show :(");
                UIblocker.SetActive(false);
                break;
        }

    }
    void HandleShowResultEarnFuel(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Ad has been shown. Free cake for all (besides Allatro, he can buy his own).");
                UIblocker.gameObject.SetActive(false);
                endRoundRecap.ShowEarnedFuel(25);
                break;
            case ShowResult.Skipped:
                Debug.Log(" Ad was skipped. No gold for you!");
                UIblocker.SetActive(false);
                break;
            case ShowResult.Failed:
                Debug.LogError("Ad failed to show :(");
                UIblocker.SetActive(false);
                break;
        }

    }

    void HandleShowResultActivateMagnet(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Ad has been shown. Free cake for all (besides Allatro, he can buy his own).");
                UIblocker.gameObject.SetActive(false);
                PlayerManager.singleton.EnableMagnet();
                break;
            case ShowResult.Skipped:
                Debug.Log(" Ad was skipped. No gold for you!");
                UIblocker.SetActive(false);
                break;
            case ShowResult.Failed:
                Debug.LogError("Ad failed to show :(");
                UIblocker.SetActive(false);
                break;
        }
    }

    void HandleShowResultActivateDoubleFuel(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Ad has been shown. Free cake for all (besides Allatro, he can buy his own).");
                UIblocker.gameObject.SetActive(false);
                GroundManager.singleton.EnableDoubleFuel();
                break;
            case ShowResult.Skipped:
                Debug.Log(" Ad was skipped. No gold for you!");
                UIblocker.SetActive(false);
                break;
            case ShowResult.Failed:
                Debug.LogError("Ad failed to show :(");
                UIblocker.SetActive(false);
                break;
        }
    }

    void HandleShowResultActivateLoginBonus(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Ad has been shown. Free cake for all (besides Allatro, he can buy his own).");
                UIblocker.gameObject.SetActive(false);
                DailyLoginBonus.singleton.DisplayDoubleBonus();
                break;
            case ShowResult.Skipped:
                Debug.Log(" Ad was skipped. No gold for you!");
                UIblocker.SetActive(false);
                break;
            case ShowResult.Failed:
                Debug.LogError("Ad failed to show :(");
                UIblocker.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Yields one frame at a time while an ad is showing, so it ends on the first frame after
    /// Advertisement.isShowing turns false.
    /// </summary>
    IEnumerator IShowRewardedAd()
    {
        Debug.Log("Add start");
        while (IsShowing())
        {
            yield return null;
        }
        Debug.Log("Add over");
    }

    /// <summary>
    /// PreContinueReset runs before the overlay appears and ContinueGameButton only after it
    /// closes, so the reset happens behind the 3, 2, 1 display. WaitForSeconds uses scaled time, so
    /// each step lasts one second only at Time.timeScale 1, and the countdown stalls while
    /// timeScale is 0.
    /// </summary>
    IEnumerator ShowCountDown()
    {
        PlayerManager.singleton.PreContinueReset();
        countdownBlocker.SetActive(true);
        int i = 3;
        countdownText.text = i.ToString();
        yield return new WaitForSeconds(1);
        i = 2;
        countdownText.text = i.ToString();
        yield return new WaitForSeconds(1);
        i = 1;
        countdownText.text = i.ToString();
        yield return new WaitForSeconds(1);

        countdownBlocker.SetActive(false);
        PlayerManager.singleton.ContinueGameButton();
    }
}
