/*
 * Shows one car-and-skin choice on the selection carousel, animating it between its resting spot
 * and an enlarged, centred pose. A collider entering its trigger makes it the menu's current
 * choice and starts ITransitionIn. Leaving the trigger starts ITransitionOut, which returns it to
 * the pose saved in Start. inCenter and isTransitioning tell LateUpdate when to pin the model at
 * the fixed screen spot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CarSelectButton : MonoBehaviour
{
	public const int SCREEN_X_POS = 100;
	public CarEntity carID;
	public Skin skinID;
	public Transform root;
	public List<Renderer> rendererList;


	private Vector3 origScale;
	private Vector3 origPosition;
	private bool isTransitioning;
	private bool inCenter;


	/// <summary>
	/// Must run before any transition, since both coroutines lerp toward or back to these saved
	/// values and the 135° yaw.
	/// </summary>
	void Start()
	{
		this.origScale = this.root.localScale;
		this.origPosition = this.root.localPosition;
		this.root.rotation = Quaternion.Euler(0, 135, 0);
	}

	/// <summary>
	/// Walks obj and all descendants depth-first, appending every Renderer found; rendererList must
	/// already be non-null because this only adds to it.
	/// </summary>
	public void GetAllRenderers(Transform obj)
	{
		Renderer r = obj.GetComponent<Renderer>();
		if(r != null)
		{
			this.rendererList.Add(r);
		}

		for(int i = 0; i < obj.childCount; ++i)
		{
			GetAllRenderers(obj.GetChild(i));
		}
	}

	void OnTriggerEnter(Collider c)
	{
		SoundManager.singleton.PlayFX(SoundManager.singleton.carSelectHover, false, 10.0f, Vector3.zero);
		this.inCenter = true;
		this.isTransitioning = true;
		CarSelectMenuNew.singleton.currentCarID = carID;
		CarSelectMenuNew.singleton.currentSkinID = skinID;
		if (carID.displayName)
		{
			CarSelectMenuNew.singleton.carTypeText.text = carID.name;
		}
		else
		{
			CarSelectMenuNew.singleton.carTypeText.text = string.Empty;
		}
		CarSelectMenuNew.singleton.CarSwitched();
		// Stopping the other coroutine first keeps an unfinished ITransitionOut from fighting the
		// new one over the same transform.
		this.StopAllCoroutines();
		StartCoroutine("ITransitionIn");
	}

	void OnTriggerStay(Collider c)
	{
		// Spins the model one degree about its local Y for each physics step it stays in the
		// trigger.
		this.root.transform.Rotate(0,1,0);
	}

	void OnTriggerExit(Collider c)
	{
		this.inCenter = false;
		this.isTransitioning = true;
		this.StopAllCoroutines();
		StartCoroutine("ITransitionOut");
	}

	void LateUpdate()
	{
		// Only after ITransitionIn has finished is the world X and Y held at the centre spot,
		// keeping the Z left by the transition.
		if(this.inCenter && !this.isTransitioning)
		{
			root.transform.position = new Vector3(SCREEN_X_POS, 99.75f, root.transform.position.z);
		}
	}

	IEnumerator ITransitionIn()
	{
		Vector3 newPos = new Vector3(this.origPosition.x, -125.0f, -700.0f);
		Vector3 newSca = this.origScale * 2.0f;

		Vector3 oldPos = this.root.localPosition;
		Vector3 oldSca = this.root.localScale;

		float oldPosXWorld = this.root.position.x;
		float oldPosYWorld = this.root.position.y;

		float lerpPercent = 0.0f;

		// The step of Time.smoothDeltaTime * 4 makes each transition last about a quarter second,
		// e.g. at 60 fps about 15 frames.
		while(lerpPercent <= 1)
		{
			root.transform.localPosition = Vector3.Lerp(oldPos, newPos, lerpPercent);
			// Overrides the world X and Y just set from the local lerp, steering them to the
			// screen centre (SCREEN_X_POS, 99.75) while keeping the local move's Z.
			root.transform.position = new Vector3(Mathf.Lerp(oldPosXWorld, SCREEN_X_POS, lerpPercent), Mathf.Lerp(oldPosYWorld, 99.75f, lerpPercent), root.transform.position.z);
			root.transform.localScale = Vector3.Lerp(oldSca, newSca, lerpPercent);

			lerpPercent += Time.smoothDeltaTime * 4.0f;

			yield return null;
		}

		this.isTransitioning = false;
	}

	IEnumerator ITransitionOut()
	{
		Vector3 oldPos = this.root.localPosition;
		Vector3 oldSca = this.root.localScale;
		Quaternion oldRot = this.root.localRotation;

		float lerpPercent = 0.0f;

		while(lerpPercent <= 1)
		{
			root.transform.localPosition = Vector3.Lerp(oldPos, this.origPosition, lerpPercent);
			root.transform.localScale = Vector3.Lerp(oldSca, this.origScale, lerpPercent);
			root.transform.rotation = Quaternion.Slerp(oldRot, Quaternion.Euler(0, 135, 0), lerpPercent);

			lerpPercent += Time.smoothDeltaTime * 4.0f;

			yield return null;
		}

		this.isTransitioning = false;
	}
}
