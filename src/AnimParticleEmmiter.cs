/*
 * Switches a particle system's continuous emission on and off, emits bursts and plays an optional
 * sound, all through public methods. Emission is turned off in Start, so nothing flows until
 * EnableEmission is called.
 */
using UnityEngine;

public class AnimParticleEmmiter : MonoBehaviour
{
    public ParticleSystem particleSystem = null;
    public AudioSource audioSource = null;

    void Start()
    {
        // When none is assigned in the inspector, the first system found on this object or its
        // children is used; if none exists, the component disables itself.
        if (particleSystem == null)
        {
            particleSystem = GetComponentInChildren<ParticleSystem>();
            if (particleSystem == null)
            {
                Debug.LogWarning("No particle system attached");
                enabled = false;
                return;
            }
        }

        // Disable emission by default.
        var emission = particleSystem.emission;
        emission.enabled = false;
    }

    public void EnableEmission()
    {
        Debug.Log("EnableEmission called");
        var emission = particleSystem.emission;
        emission.enabled = true;
    }

    public void DisableEmission()
    {
        Debug.Log("DisableEmission called");
        var emission = particleSystem.emission;
        emission.enabled = false;
    }

    public void EmitBurst(int count)
    {
        Debug.Log("EmitBurst called");
        particleSystem.Emit(count);
    }

    public void PlaySound()
    {
        if (audioSource)
        {
            audioSource.Play();
        }
    }

}
