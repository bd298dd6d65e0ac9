/*
 * Builds the car-selection carousel and tracks which car and skin are centred. OnEnable fills the
 * layout group with one column per car, unlocked cars first, and OnDisable destroys them again.
 * CarSelectButton writes currentCarID and currentSkinID through the static singleton and then
 * calls CarSwitched. SelectCar copies that pair into CarManager.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CarSelectMenuNew : MonoBehaviour
{
	[Header("UI Elements")]
	public Text carTypeText;
	public Text carsUnlockedText;
	public Button carSelectButton;
	public Button carLockedButton;

	[Header("Prefabs")]
	public GameObject carColumnPrefab;

	[Header("Misc")]
	public HorizontalLayoutGroup layoutGroup;
	public CarEntity currentCarID;
	public Skin currentSkinID;
	/// <summary>
	/// Assigned only in Start, so buttons can reach the menu only after this component's first
	/// Start has run.
	/// </summary>
	public static CarSelectMenuNew singleton;
	public Canvas canvas;

	private const float buttonWidth = 250.0f;

	/// <summary>
	/// Padding equals half the canvas extent minus half a 250-unit button, so the first and last
	/// buttons can scroll to the centre; a 1920-pixel canvas at scale 1 gives 960 − 125 = 835.
	/// </summary>
	void Start ()
	{
		singleton = this;
		// Dividing by scaleFactor turns screen pixels into canvas units, the units layout padding
		// uses.
		float width = canvas.pixelRect.width / canvas.scaleFactor;
		float height = canvas.pixelRect.height / canvas.scaleFactor;
		this.layoutGroup.padding.left = (int)(width / 2.0f - buttonWidth / 2.0f);
		this.layoutGroup.padding.right = (int)(width / 2.0f - buttonWidth / 2.0f);
		this.layoutGroup.padding.top = (int)(height / 2.0f - buttonWidth / 2.0f);
		this.layoutGroup.padding.bottom = (int)(height / 2.0f - buttonWidth / 2.0f);
	}

	void OnEnable()
	{
		GenCarList();
		this.carsUnlockedText.text = CarManager.singleton.numCarsUnlocked.ToString() + "/" + CarManager.singleton.numCars.ToString();
	}

	/// <summary>
	/// Removes every generated column so the next OnEnable rebuilds the list from current unlock
	/// state.
	/// </summary>
	void OnDisable()
	{
		for (int i = 0; i < this.layoutGroup.transform.childCount; ++i)
		{
			Destroy(this.layoutGroup.transform.GetChild(i).gameObject);
		}
	}

	public void GenCarList()
	{
		GenUnlockedCars();
		GenLockedCars();
	}

	public void SelectCar()
	{
		CarManager.singleton.currentCarSelection = currentCarID;
        // The skin is written onto the CarEntity object just stored as the selection.
        CarManager.singleton.currentCarSelection.currentSkin = currentSkinID;
	}

	/// <summary>
	/// Runs each time a new button is centred: switches the terrain to the car's and shows either
	/// the select or the locked button.
	/// </summary>
	public void CarSwitched()
	{
		AltObstacleManager.singleton.ChangeTerrain(currentCarID.terrain);
		if (currentCarID.isUnlocked)
		{
			this.carSelectButton.gameObject.SetActive(true);
			this.carLockedButton.gameObject.SetActive(false);
		}
		else if (!currentCarID.isUnlocked)
		{
			this.carSelectButton.gameObject.SetActive(false);
			this.carLockedButton.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Adds one column per unlocked car, holding one button per unlocked skin, each textured with
	/// that skin.
	/// </summary>
	private void GenUnlockedCars()
	{
		foreach (CarEntity c in CarManager.singleton.carList)
		{
			if (c.isUnlocked)
			{
				CarColumn cc = (Instantiate(this.carColumnPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject).GetComponent<CarColumn>();
				cc.transform.SetParent(this.layoutGroup.transform);
				cc.transform.localPosition = Vector3.zero;
				cc.transform.localScale = new Vector3(1, 1, 1);
				foreach (Skin s in c.skins)
				{
					if (s.isUnlocked)
					{
						CarSelectButton csb = (Instantiate(c.carSelectionPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject).GetComponent<CarSelectButton>();
						csb.transform.SetParent(cc.content);
						csb.transform.localPosition = Vector3.zero;
						csb.transform.localScale = new Vector3(1, 1, 1);
						// The list must exist before GetAllRenderers, which only appends to it.
						csb.rendererList = new List<Renderer>();
						csb.GetAllRenderers(csb.transform);
						foreach (Renderer r in csb.rendererList)
						{
							// Only the first material slot of each renderer receives the texture.
							r.materials[0].mainTexture = s.skinTex;
						}
						csb.carID = c;
						csb.skinID = s;
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds one column per locked car, holding a single button shown with the shared greyscale
	/// texture; its skinID stays at the prefab's value.
	/// </summary>
	private void GenLockedCars()
	{
		foreach (CarEntity c in CarManager.singleton.carList)
		{
			if (!c.isUnlocked)
			{
				CarColumn cc = (Instantiate(this.carColumnPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject).GetComponent<CarColumn>();
				cc.transform.SetParent(this.layoutGroup.transform);
				cc.transform.localPosition = Vector3.zero;
				cc.transform.localScale = new Vector3(1, 1, 1);
				CarSelectButton csb = (Instantiate(c.carSelectionPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject).GetComponent<CarSelectButton>();
				csb.transform.SetParent(cc.content);
				csb.transform.localPosition = Vector3.zero;
				csb.transform.localScale = new Vector3(1, 1, 1);
				csb.rendererList = new List<Renderer>();
				csb.GetAllRenderers(csb.transform);
				foreach (Renderer r in csb.rendererList)
				{
					r.materials[0].mainTexture = CarManager.singleton.texGreyscale;
				}
				csb.carID = c;
			}
		}
	}
}
