// Stand-in for the engine's audio (AudioSource, AudioClip, AudioListener, UnityEngine.Audio's mixer):
// nothing is heard; a source plays for its clip's length, one-shots are counted, the mixer keeps the
// values set on it.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>A silent clip of lengthSamples / frequency seconds.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float spatialBlend;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public AudioRolloffMode rolloffMode;
        public AudioMixerGroup outputAudioMixerGroup;
        public int oneShotsPlayed;
        public AudioClip lastOneShot;
        float playingUntil = -1f;

        /// <summary>True until the clip's length has run out, unless it loops.</summary>
        public bool isPlaying { get { return playingUntil >= 0 && (loop || Time.unscaledTime < playingUntil); } }

        public void Play()
        {
            playingUntil = Time.unscaledTime + (clip != null ? clip.length : 0f);
        }

        public void Stop() { playingUntil = -1f; }

        public void PlayOneShot(AudioClip c, float volumeScale = 1f)
        {
            oneShotsPlayed++;
            lastOneShot = c;
            if (c != null && Time.unscaledTime + c.length > playingUntil) playingUntil = Time.unscaledTime + c.length;
        }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }
}
