/*
 * Toggles emission on every particle system under this object to show or hide the boost flames,
 * which start hidden.
 */
using UnityEngine;

public class BoostFlames : MonoBehaviour
{
    public ParticleSystem[] emiters;

    private void Awake()
    {
        // GetComponentsInChildren includes a particle system on this object as well as those on
        // its children.
        emiters = GetComponentsInChildren<ParticleSystem>();
        EndFlames();
    }

    public void StartFlames()
    {
        foreach (ParticleSystem p in emiters)
        {
            var emission = p.emission;
            emission.enabled = true;
        }
    }

    public void EndFlames()
    {
        foreach (ParticleSystem p in emiters)
        {
            var emission = p.emission;
            emission.enabled = false;
        }
    }
}
