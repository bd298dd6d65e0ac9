/*
 * Routes the AudioSource on this object into a shared mixer group, taken from
 * AudioMixerManager.singleton in Start, so the manager's Awake has already set it.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AddToMixerGroup : MonoBehaviour
{
    // Use for attaching Mixer groups (music, sfx etc) to new objects

    AudioSource source;
    [SerializeField] SourceType sourceType;

    void Start()
    {
        source = GetComponent<AudioSource>();

        // Only MUSIC picks the music group; every other value falls through to the sfx group.
        if (sourceType == SourceType.MUSIC)
        {
            source.outputAudioMixerGroup = AudioMixerManager.singleton.musicGroup;
            
        }
        else
        {
            source.outputAudioMixerGroup = AudioMixerManager.singleton.sfxGroup;
        }
    }
    

    enum SourceType
    {
        SFX,
        MUSIC
    }
}
