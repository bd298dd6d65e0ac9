/*
 * Drives the car selection screen. On enable it builds one carousel entry per car in CarManager's
 * list and greys out locked cars; on disable it destroys them. A trigger on this object sees which
 * CarButton is centred, stores its index as currentCarID, switches terrain and swaps between the
 * select and locked buttons. BuyCar unlocks currentCarID and rebuilds the entries, and SelectCar
 * makes that car current.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class CarSelectMenu : MonoBehaviour
{
    [Header("Base Elements")]
    public Text carTypeText;
    public Text carsUnlockedText;
    public Button carSelectButton;
    public Button carLockedButton;

    [Header("Scroll Adjustment")]
    public HorizontalLayoutGroup scrollContentLayout;
    public RectTransform menuCanvasTransform;
    public int contentElementWidth;
    public int currentCarID;

    public GameObject carPurchaseProcessingDialog;
    public GameObject carPurchaseSuccessDialog;

    public static CarSelectMenu singleton;

    void Start()
    {
        singleton = this;
        AdjustScrollPadding();
    }

    void OnEnable()
    {
        GenCarList();

        carsUnlockedText.text = CarManager.singleton.numCarsUnlocked.ToString() + "/" + CarManager.singleton.numCars.ToString();
    }

    void OnDisable()
    {
        // Destroy takes effect at the end of the frame, so childCount and GetChild(i) stay stable
        // while the loop runs.
        for (int i = 0; i < scrollContentLayout.transform.childCount; i++)
        {
            Destroy(scrollContentLayout.transform.GetChild(i).gameObject);
        }
    }

    public void BuyCar()
    {
        carPurchaseProcessingDialog.SetActive(false);
        carPurchaseSuccessDialog.SetActive(true);
        CarManager.singleton.UnlockCar(currentCarID);

        for (int i = 0; i < scrollContentLayout.transform.childCount; i++)
        {
            Destroy(scrollContentLayout.transform.GetChild(i).gameObject);
        }

        // Rebuilt so the newly unlocked car loses its grey texture.
        GenCarList();

        carsUnlockedText.text = CarManager.singleton.numCarsUnlocked.ToString() + "/" + CarManager.singleton.numCars.ToString();
    }

    public void AdjustScrollPadding()
    {
        int contentPadding;

        // Aspect ratios strictly between 1.7 and 1.8, such as 1920x1080 at about 1.78, use the
        // screen width; all others use the canvas rect width.
        if ((float)Screen.width / (float)Screen.height > 1.7f && (float)Screen.width / (float)Screen.height < 1.8f)
        {
            // Equal padding on both sides lets the first and last entries sit centred; for
            // example, width 1920 and element width 400 give (1920-400)*0.5 = 760.
            contentPadding = (int)((Screen.width - contentElementWidth) * 0.5f);
        }
        else
        {
            contentPadding = (int)((menuCanvasTransform.rect.width - contentElementWidth) * 0.5f);
        }

        scrollContentLayout.padding.left = contentPadding;
        scrollContentLayout.padding.right = contentPadding;
    }

    public void GenCarList()
    {
        GameObject carCenter;
        int childCount = 0;
        foreach (CarEntity cs in CarManager.singleton.carList)
        {
            carCenter = Instantiate(cs.carSelectionPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
            carCenter.transform.SetParent(scrollContentLayout.transform);
            carCenter.transform.localPosition = Vector3.zero;
            carCenter.transform.localScale = new Vector3(1, 1, 1);
            // childIndex matches the car's index in carList, which OnTriggerEnter reads back as
            // currentCarID.
            carCenter.GetComponent<CarButton>().childIndex = childCount;

            // If the car is locked, make the mesh all white
            if (cs.isUnlocked == false)
            {
                // A fresh list is needed because GetRenderers appends.
                carCenter.GetComponent<CarButton>().rendererList = new List<Renderer>();
                carCenter.GetComponent<CarButton>().GetRenderers(carCenter.transform); // Get all renderers in the car

                foreach (Renderer r in carCenter.GetComponent<CarButton>().rendererList)
                {
                    // Only the first material of each renderer gets the greyscale texture.
                    r.materials[0].mainTexture = CarManager.singleton.texGreyscale;
                }
            }

            childCount++;
        }
    }

    public void SelectCar()
    {
        CarManager.singleton.currentCarSelection = CarManager.singleton.carList[currentCarID];
    }

    private void OnTriggerEnter(Collider collider)
    {
        currentCarID = collider.GetComponent<CarButton>().childIndex;
        // Terrain switches as each car reaches the centre, whether it is locked or not.
        AltObstacleManager.singleton.ChangeTerrain(CarManager.singleton.carList[currentCarID].terrain);

        if (CarManager.singleton.carList[collider.GetComponent<CarButton>().childIndex].isUnlocked == false)
        {
            carSelectButton.gameObject.SetActive(false);
            carLockedButton.gameObject.SetActive(true);
        }
        else
        {
            carSelectButton.gameObject.SetActive(true);
            carLockedButton.gameObject.SetActive(false);
        }
    }
}
