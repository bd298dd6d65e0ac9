/*
 * Forwards this object's Slider value to the music or sfx volume on the shared mixer manager
 * whenever it changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderChangeVol : MonoBehaviour
{
    public Slider slider;
    [SerializeField] SourceType sourceType;

    void Awake()
    {

        // Takes the Slider on this same object, replacing any assigned in the inspector.
        slider = GetComponent<Slider>();
        slider.onValueChanged.AddListener(delegate { ValueChangedCallback(); });
    }
    public void ValueChangedCallback()
    {
        Debug.Log("Slider val changed");

        // Only MUSIC targets music volume; any other value sets sfx volume.
        if (sourceType == SourceType.MUSIC)
        {
            AudioMixerManager.singleton.SetMusicVolume(slider.value);
        }
        else
        {
            AudioMixerManager.singleton.SetSfxVolume(slider.value);
        }
    }
    /// <summary>
    /// A separate private enum from the one in AddToMixerGroup, with matching names.
    /// </summary>
    enum SourceType
    {
        SFX,
        MUSIC
    }
}
