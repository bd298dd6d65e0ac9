/*
 * Plays the intro clip once, then switches the AudioSource to the looping clip when the intro
 * ends.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour {
	[HideInInspector]
	public static MusicManager singleton;

	AudioSource musicSource;
	public AudioClip musicIntro;
	public AudioClip musicLoop;

	/// <summary>
	/// Volume is exposed on a 0 to 100 scale: setting 50 gives an AudioSource volume of 0.5.
	/// </summary>
	public float volume {
		get {
			return musicSource.volume * 100.0f;
		}
		set {
			musicSource.volume = value / 100;
		}
	}

	void Awake()
	{
		singleton = this;
		musicSource = GetComponent<AudioSource> ();
		musicSource.clip = musicIntro;
		musicSource.Play ();
	}

	void Update()
	{
		// loop doubles as the switched flag, so the swap happens only once.
		if (!musicSource.loop) {
			if (!musicSource.isPlaying) {
				musicSource.clip = musicLoop;
				musicSource.loop = true;
				musicSource.Play ();
			}
		}
	}
}
