/*
 * Runs the random car unlock sequence. BeginUnlock charges fuel unless a free spin is set, rolls
 * an unlock through CarManager, shakes the cage and hides the unlock button. Three seconds later
 * PresentCar spawns the current car's model with its current skin, and IPresentCar grows it from
 * zero scale, rebuilds the player's selected car and, after two more seconds, shows Continue or
 * Try Again depending on whether the roll was a duplicate. Continue and ContinueFreeSpin remove
 * the displayed car and, after a duplicate, request a rewarded ad for another spin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class CarUnlockMenu : MonoBehaviour
{
    [Header("UI Elements")]
    public Button unlockButton;
    public Button continueButton;

    public GameObject mainUI;

    public GameObject[] uiElementsToEnable;

    public CameraShake carCage;
    public Transform carRotatePoint01;
    public Transform carRotatePoint02;
    public Transform carRotatePoint03;
    public float rotateSpeed;

    Transform carInstance;

    public bool freeSpin = false;

    bool duplicateCarUnlocked;

    public GameObject tryAgainButton;

    public void BeginUnlock()
    {
        if (TutorialPanel.singleton)
        {
            TutorialPanel.singleton.CompleteTask("UnlockedCar");
        }

        if (freeSpin == false)
        {
            // A paid spin charges before the roll; a free spin charges nothing, rerolls
            // duplicates until something new unlocks, and never offers a retry.
            PlayerManager.singleton.AddFuel(-CarManager.singleton.carUnlockCost);
            // UnlockCar returns true on a duplicate roll and then leaves currentCarSelection
            // unchanged, so PresentCar shows the car that was already current.
            duplicateCarUnlocked = CarManager.singleton.UnlockCar();
        }
        else
        {
            CarManager.singleton.UnlockCarWithoutDoubles();
        }

        // A free spin lasts one use; the flag is cleared on both paths.
        freeSpin = false;

        carCage.StartShake(2);

        unlockButton.gameObject.SetActive(false);

        StartCoroutine(IBeginUnlock());
    }

    void PresentCar()
    {
        Transform carPrefab = CarManager.singleton.currentCarSelection.carSelectionPrefab.GetComponent<CarSelectButton>().root;
        // The copy spawns 0.75 below and 26 units back along -Z from this object, using the root
        // transform of the prefab's CarSelectButton.
        carInstance = Instantiate(carPrefab, this.transform.position - new Vector3(0, 0.75f, 26), this.transform.rotation) as Transform;
        carInstance.localScale = Vector3.zero;
        carInstance.rotation = Quaternion.Euler(0f, 135f, 0f);

        // Get all renderers and set their texture to the current car skin
        List<MeshRenderer> rendererList = new List<MeshRenderer>();
        GetAllRenderers(carInstance, rendererList);
        foreach (MeshRenderer m in rendererList)
        {
            // The skin goes onto the first material of each mesh renderer only.
            m.materials[0].mainTexture = CarManager.singleton.currentCarSelection.currentSkin.skinTex;
        }

        StartCoroutine(IPresentCar());
    }

    public void GetAllRenderers(Transform obj, List<MeshRenderer> rendererlist)
    {
        MeshRenderer r = obj.GetComponent<MeshRenderer>();
        if (r != null)
        {
            rendererlist.Add(r);
        }

        for (int i = 0; i < obj.childCount; i++)
        {
            GetAllRenderers(obj.GetChild(i), rendererlist);
        }
    }
    
    void Update()
    {
        if (carInstance)
        {
            // Spins the presented car at 45 degrees per second of smoothed frame time.
            carInstance.transform.Rotate(0, 45f * Time.smoothDeltaTime, 0);
        }

        // Each rotate point turns at 225 times rotateSpeed degrees per second, on its own axis and
        // direction.
        carRotatePoint01.transform.Rotate(-225 * Time.smoothDeltaTime * rotateSpeed, 0, 0);
        carRotatePoint02.transform.Rotate(225 * Time.smoothDeltaTime * rotateSpeed, 0, 0);
        carRotatePoint03.transform.Rotate(0, -225 * Time.smoothDeltaTime * rotateSpeed, 0);
    }

    public void Continue(bool tryAgain)
    {
        // Requires a presented car; carInstance is set only by PresentCar.
        Destroy(carInstance.gameObject);
        continueButton.gameObject.SetActive(false);
        tryAgainButton.gameObject.SetActive(false);
        unlockButton.gameObject.SetActive(true);
        mainUI.SetActive(true);
        foreach (GameObject g in uiElementsToEnable)
        {
            g.SetActive(true);
        }

        // The ad opens only for a duplicate the player chose to retry, and clearing the flag makes
        // a second tap do nothing.
        if (duplicateCarUnlocked == true && tryAgain == true)
        {
            AdManager.singleton.ShowRewardedAdNewCarSpin();
            duplicateCarUnlocked = false;
        }
    }

    public void ContinueFreeSpin()
    {
        // Offline, the car stays on display and the flag stays set, so the player can tap again
        // once connected.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            Destroy(carInstance.gameObject);
            tryAgainButton.SetActive(false);
            continueButton.gameObject.SetActive(false);
            tryAgainButton.gameObject.SetActive(false);
            unlockButton.gameObject.SetActive(true);
        }

        if (duplicateCarUnlocked == true)
        {
            AdManager.singleton.ShowRewardedAdNewCarSpin();
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                duplicateCarUnlocked = false;
            }
        }
    }

    void OnEnable()
    {
        unlockButton.GetComponentInChildren<Text>().text = "100 Fuel";

        if (TutorialPanel.singleton)
        {
            TutorialPanel.singleton.CompleteTask("ReachedCarUnlockScreen");
        }

    }

    void ResetTransformScale(Transform t)
    {
        t.localScale = new Vector3(1, 1, 1);
        for (int i = 0; i < t.childCount; i++)
        {
            ResetTransformScale(t.GetChild(i));
        }
    }

    IEnumerator IBeginUnlock()
    {
        yield return new WaitForSeconds(3);
        PresentCar();
    }

    IEnumerator IPresentCar()
    {
        PlayerManager.singleton.DeleteSelectedCar();
        // Children are reset to unit scale before the root goes to zero, so only the root's scale
        // animates.
        ResetTransformScale(carInstance);
        carInstance.localScale = Vector3.zero;
        // Grows by four per second of smoothed time, about a quarter second; the last step can
        // leave the scale slightly above 1.
        while (carInstance.localScale.x < 1)
        {
            carInstance.localScale += new Vector3(Time.smoothDeltaTime, Time.smoothDeltaTime, Time.smoothDeltaTime) * 4f;
            yield return null;
        }


        yield return new WaitForSeconds(2);

        // A duplicate offers Try Again instead of Continue.
        if (duplicateCarUnlocked == false)
        {
            continueButton.gameObject.SetActive(true);
        }
        else
        {
            tryAgainButton.gameObject.SetActive(true);
        }

        PlayerManager.singleton.CreateSelectedCar();
    }
}
