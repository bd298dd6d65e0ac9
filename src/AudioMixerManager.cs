/*
 * Exposes one mixer and its music and sfx groups through a static instance, and writes volume
 * values straight onto two exposed mixer parameters.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioMixerManager : MonoBehaviour
{
    public AudioMixer audioMixer;
    public AudioMixerGroup sfxGroup;
    public AudioMixerGroup musicGroup;
    

    public static AudioMixerManager singleton;

    void Awake()
    {
        // Set in Awake so other components can read it from their Start.
        singleton = this;
    }

    public void SetSfxVolume(float vol)
    {
        audioMixer.SetFloat("SFXVol", vol);
    }
    public void SetMusicVolume(float vol)
    {
        audioMixer.SetFloat("MusicVol", vol);
    }
}
