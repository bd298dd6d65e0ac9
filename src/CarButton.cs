/*
 * Animates one car in the selection carousel as a trigger volume passes over it. Entering the
 * trigger plays a hover sound and starts a tween that brings the child mesh forward, doubles its
 * scale and pulls its world X to 100. While the car stays inside, the mesh spins one degree per
 * physics step. Leaving starts a tween back to the stored local position and scale and a 135° yaw.
 * Each enter or exit stops any running tween first, and isTransitioning holds off LateUpdate's X
 * pin until a tween ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarButton : MonoBehaviour
{
    public int childIndex;
    public Transform root;
    public List<Renderer> rendererList;

    Transform carMesh;
    Vector3 originalScale;
    Vector3 originalPosition;

    bool isTransitioning;
    bool inCenter;

    void Start()
    {
        // Assumes the first child is the car mesh; its starting local position and scale are
        // captured for the exit tween.
        carMesh = this.transform.GetChild(0);
        originalScale = carMesh.localScale;
        originalPosition = carMesh.localPosition;
    }

    /// <summary>
    /// Recursively collects every Renderer on obj and its descendants, appending to rendererList
    /// rather than clearing it, so calling twice lists renderers twice.
    /// </summary>
    public void GetRenderers(Transform obj)
    {
        Renderer r = obj.GetComponent<Renderer>();
        if (r != null)
        {
            rendererList.Add(r);
        }

        for (int i = 0; i < obj.childCount; i++)
        {
            GetRenderers(obj.GetChild(i));
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        SoundManager.singleton.PlayFX(SoundManager.singleton.carSelectHover);
        inCenter = true;
        isTransitioning = true;
        // Stopping first keeps an unfinished exit tween from fighting the new one.
        StopAllCoroutines();
        StartCoroutine("ITransitionIn");
    }

    void OnTriggerStay(Collider collider)
    {
        carMesh.transform.Rotate(new Vector3(0f, 1f, 0f));
    }

    void LateUpdate()
    {
        if (inCenter == true && isTransitioning == false)
        {
            carMesh.transform.position = new Vector3(100f, carMesh.transform.position.y, carMesh.transform.position.z); // Fixes a weird issue where cars would shift
        }
    }

    void OnTriggerExit(Collider collider)
    {
        inCenter = false;
        isTransitioning = true;
        StopAllCoroutines();
        StartCoroutine("ITransitionOut");
    }

    IEnumerator ITransitionIn()
    {
        Vector3 newPos = new Vector3(originalPosition.x, -125f, -700f); // Moves mesh to foreground
        Vector3 newSca = originalScale * 2f; // Scales mesh up
        Vector3 oldPos = carMesh.localPosition;
        Vector3 oldSca = carMesh.localScale;
        float oldPosXWorld = carMesh.transform.position.x;
        float lerpPercent = 0;
        // The factor grows by four times the smoothed frame time, so the tween takes about a
        // quarter second; the loop exits once it passes 1, so the last applied step can sit just
        // under 1.
        while (lerpPercent <= 1f)
        {
            carMesh.transform.localPosition = Vector3.Lerp(oldPos, newPos, lerpPercent);
            // World X is lerped separately toward 100 after the local move, replacing the X the
            // local lerp produced.
            carMesh.transform.position = new Vector3(Mathf.Lerp(oldPosXWorld, 100f, lerpPercent), carMesh.transform.position.y, carMesh.transform.position.z);
            carMesh.transform.localScale = Vector3.Lerp(oldSca, newSca, lerpPercent);
            lerpPercent += Time.smoothDeltaTime * 4f;
            yield return null;
        }

        // Only now does LateUpdate start pinning X, provided the car is still in the centre.
        isTransitioning = false;
    }

    IEnumerator ITransitionOut()
    {
        Vector3 oldPos = carMesh.localPosition;
        Vector3 oldSca = carMesh.localScale;
        Quaternion oldRot = carMesh.localRotation;
        float lerpPercent = 0;
        while (lerpPercent <= 1f)
        {
            carMesh.transform.localPosition = Vector3.Lerp(oldPos, originalPosition, lerpPercent);
            carMesh.transform.localScale = Vector3.Lerp(oldSca, originalScale, lerpPercent);
            carMesh.transform.rotation = Quaternion.Slerp(oldRot, Quaternion.Euler(0f, 135f, 0f), lerpPercent);
            lerpPercent += Time.smoothDeltaTime * 4f;
            yield return null;
        }

        isTransitioning = false;
    }
}
