using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes this object's own transform for a time, then puts it back where it was.
/// </summary>
public class CameraShake : MonoBehaviour
{
    public float defaultMagnitude = 0.2f;

    Vector3 restPosition;
    bool shaking;

    public void StartShake(float duration)
    {
        StartShake(duration, defaultMagnitude);
    }

    public void StartShake(float duration, float magnitude)
    {
        // A shake that starts during another keeps the first rest position.
        if (!shaking)
        {
            restPosition = transform.localPosition;
        }
        StopAllCoroutines();
        StartCoroutine(Shake(duration, magnitude));
    }

    IEnumerator Shake(float duration, float magnitude)
    {
        shaking = true;
        float timer = duration;
        while (timer > 0f)
        {
            transform.localPosition = restPosition + Random.onUnitSphere * magnitude;
            timer -= Time.deltaTime;
            yield return null;
        }
        transform.localPosition = restPosition;
        shaking = false;
    }
}
