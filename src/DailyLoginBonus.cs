/*
 * Tracks a daily login streak and pays fuel scaled by it. CheckBonusStatus compares the current
 * time with the last play date, grows or resets the streak, hides the chosen UI and shows the
 * bonus dialog. Continue restores that UI, adds the fuel and hides this object. The fuel is
 * doubled when a rewarded ad has called DisplayDoubleBonus first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class DailyLoginBonus : MonoBehaviour
{
    public int baseBonusValue = 0;

    [Header("UI Elements")]
    public Image backgroundImage;
    public Transform bonusDialog;
    public Transform doubleBonusDialog;
    public Text bonusValueText;
    public Text doubleBonusValueText;
    public List<GameObject> elementsToDisableOnDisplay;

    [HideInInspector]
    public DateTime lastGamePlayDate;
    [HideInInspector]
    public uint currentLoginBonus;

    public static DailyLoginBonus singleton;

    private bool doubleBonusEnabled;

    public void Continue()
    {
        foreach (GameObject go in elementsToDisableOnDisplay)
        {
            go.SetActive(true);
        }
        if (!doubleBonusEnabled)
        {
            // The payout is baseBonusValue times the streak. With a base of 10 and a three-day
            // streak the player gets 30 fuel, or 60 when doubled.
            PlayerManager.singleton.AddFuel((int)(baseBonusValue * currentLoginBonus), false);
        }
        else
        {
            PlayerManager.singleton.AddFuel((int)((baseBonusValue * currentLoginBonus)*2), false);
            doubleBonusEnabled = false;
        }
        
        gameObject.SetActive(false);
    }

    public void DisplayDoubleBonus()
    {
        bonusDialog.gameObject.SetActive(false);
        doubleBonusDialog.gameObject.SetActive(true);
        doubleBonusEnabled = true;
        doubleBonusValueText.text = (baseBonusValue * currentLoginBonus * 2).ToString();
    }

    private void CheckForNullVariables()
    {
    }

    public void CheckBonusStatus()
    {
        DateTime currentTime = DateTime.Now;
        // TimeSpan.Days counts whole 24-hour periods, not calendar days. Playing at 23:00 and
        // again at 08:00 the next day gives 0, so no dialog appears. A negative gap, or a gap of
        // two or more days, resets the streak to 1.
        int daysBetween = (currentTime - lastGamePlayDate).Days;
        if (daysBetween == 1)
        {
            Debug.Log("Bonus for you!");
            // The streak is incremented only while it is at most 7, so it tops out at 8.
            if (currentLoginBonus <= 7)
            {
                currentLoginBonus++;
            }
        }
        else if (daysBetween == 0)
        {
            return;
        }
        else
        {
            Debug.Log("No bonus for you :(");
            currentLoginBonus = 1;
        }
        foreach (GameObject go in elementsToDisableOnDisplay)
        {
            go.SetActive(false);
        }
        backgroundImage.enabled = true;
        bonusDialog.gameObject.SetActive(true);
        bonusValueText.text = (baseBonusValue * currentLoginBonus).ToString();
        lastGamePlayDate = currentTime;
    }

    private void Start()
    {
        singleton = this;
        currentLoginBonus = 0;
        CheckForNullVariables();
    }
}
