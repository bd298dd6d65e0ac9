/*
 * Plays a one-shot sound from the player car's position on the frame the boost or brake button
 * goes down, and fades the sound out while neither is held.
 */
using UnityEngine;

public class BoostBreakSFX : MonoBehaviour
{
    public AudioSource sfxSource;
    public AudioClip boostSFX;
    public AudioClip breakSFX;

    public ButtonPress boostButton;
    public ButtonPress breakButton;


    private bool boostPress;
    private bool boostLast;

    private bool breakPress;
    private bool breakLast;

    void Start()
    {
        boostPress = boostLast = false;
        breakPress = breakLast = false;
    }

    private void Update()
    {
        // Each press is compared with the previous frame's value, so a button plays its clip only
        // on the frame it goes down; holding it does not replay the clip.
        boostPress = boostButton.GetPressed();
        breakPress = breakButton.GetPressed();

        if (!breakPress && !boostPress)
        {
            // Volume drops by one per second while both buttons are up, so it reaches zero about a
            // second after release.
            sfxSource.volume -= Time.deltaTime;
        }

        else if (boostPress && !boostLast)
        {
            transform.position = PlayerManager.singleton.playerCar.transform.position;
            sfxSource.volume = 1;
            sfxSource.Stop();
            sfxSource.PlayOneShot(boostSFX);
        }
        else if (breakPress && !breakLast)
        {
            transform.position = PlayerManager.singleton.playerCar.transform.position;
            sfxSource.volume = 1;
            sfxSource.Stop();
            sfxSource.PlayOneShot(breakSFX);
        }

        boostLast = boostPress;
        breakLast = breakPress;
    }

    private void Reset()
    {
        sfxSource = GetComponent<AudioSource>();
    }
}
