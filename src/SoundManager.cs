/*
 * Plays one-shot sound effects through a fixed pool of AudioSources created in Start and used in
 * rotation, so at most numSoundEmitters sources exist however many effects are requested. Every
 * emitter feeds the mixer's sfx group. PlayFX is the shared path: the collision and repair helpers
 * pick a clip, optionally a random one from an array, and hand it over as 3D sound at a given
 * position. Start must have run before any play call, as the pool is built there.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager singleton;

    [Header("Settings")]
    public int numSoundEmitters = 5;
    /// <summary>
    /// Index of the emitter the next PlayFX call will use.
    /// </summary>
    int currentEmitterIndex;
    List<AudioSource> emitterList;

    /// <summary>
    /// Stored as a 0 to 1 multiplier for PlayOneShot.
    /// </summary>
    float _volume = 1;
    public float volume
    {
        // Scaled to a 0 to 100 range: setting 50 stores 0.5 and reading returns 50.
        get { return _volume*100f; }
        set { _volume = value/100f; }
    }

    [Header("Sound FX")]
    public AudioClip carSelectHover;
    public AudioClip fuelPickup;
    public AudioClip cratePickup;
    public AudioClip wilhelm;
    public AudioClip repair;

    public AudioClip[] carcar;
    public AudioClip[] carwood;
    public AudioClip[] carrock;

    void Start()
    {
        singleton = this;
        emitterList = new List<AudioSource>();

        // Create sound emitters (the number of possible sounds playing at once)
        for (int i = 0; i < numSoundEmitters; i++)
        {
            // Each emitter is a new child object, so they all sit under this manager.
            AudioSource newEmitter = new GameObject().AddComponent<AudioSource>();
            newEmitter.playOnAwake = false;
            newEmitter.minDistance = 0.1f;
            newEmitter.name = "FX Source " + i.ToString();
            newEmitter.transform.SetParent(transform);

            newEmitter.rolloffMode = AudioRolloffMode.Linear;
            // Relies on AudioMixerManager's Awake having already set its singleton.
            newEmitter.outputAudioMixerGroup = AudioMixerManager.singleton.sfxGroup;

            emitterList.Add(newEmitter);
        }

        
    }

    // FX and VFX sounds play only once on a dedicated audio source
    public void PlayFX(AudioClip audioClip, bool is3D = false, float audioDistance = 10, Vector3 position = default (Vector3))
    {
        // Round-robin reuse means moving this emitter also moves any clip still playing on it.
        AudioSource newEmitter = emitterList[currentEmitterIndex];

        if (is3D)
        {
            // A full 3D blend with maxDistance as the hearing range; the 2D path leaves the last
            // position and distance as they were.
            newEmitter.spatialBlend = 1f;
            newEmitter.maxDistance = audioDistance;
            newEmitter.transform.position = position;
        }
        else
        {
            newEmitter.spatialBlend = 0f;
        }

        // Set volume settings
        newEmitter.pitch = Random.Range(0.8f,1.2f);
        newEmitter.PlayOneShot(audioClip, _volume);

        // increment emitter index
        currentEmitterIndex++;
        // With five emitters, the index runs 0 to 4 and then returns to 0.
        if (currentEmitterIndex >= emitterList.Count)
            currentEmitterIndex = 0;
    }
    public void PlayCarCarFX(Vector3 position)
    {
        PlayFX(carcar[Random.Range(0,carcar.Length)], true, 100, position);
    }
    public void PlayCarWoodFX(Vector3 position)
    {
        PlayFX(carwood[Random.Range(0, carwood.Length)], true, 100, position);
    }
    public void PlayCarRockFX(Vector3 position)
    {
        PlayFX(carrock[Random.Range(0, carrock.Length)], true, 100, position);
        // The integer range 0 to 29 equals 1 about once in 30 calls, adding the extra scream clip.
        if(Random.Range(0,30) == 1)
        {
            PlayFX(wilhelm, true, 100, position);
        }
    }

    public void PlayRepair(Vector3 position)
    {
        PlayFX(repair, true, 100, position);
    }
}
