/*
 * Keeps projection and volume choices while the settings panel is hidden and pushes them back on
 * request. Start registers the instance and hides the panel, which triggers OnDisable to capture
 * the current values. ApplySettings restores them, and the quality button steps through levels.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SettingsManager : MonoBehaviour
{
    public bool projectionIsOrtho;
    public float musicVolume;
    public float soundVolume;

    public ProjectionToggle projectionToggle;
    public Text projectionToggleText;
    public Slider musicSlider;
    public Slider soundSlider;
    public Text qualityLevelText;

    public static SettingsManager singleton;

    void Start()
    {
        singleton = this;
        gameObject.SetActive(false);
    }
    public void ApplySettings()
    {
        // Set to the opposite so ToggleProjection flips it back to the stored value and updates
        // both cameras and the label.
        projectionToggle.isOrtho = !projectionIsOrtho;
        projectionToggle.ToggleProjection();
        musicSlider.value = musicVolume;
        soundSlider.value = soundVolume;

        // Fired by hand because assigning a slider its current value raises no event, so the mixer
        // would not be updated.
        musicSlider.onValueChanged.Invoke(musicSlider.value);
        soundSlider.onValueChanged.Invoke(soundSlider.value);
    }


    void OnEnable()
    {
        qualityLevelText.text = QualitySettings.names[QualitySettings.GetQualityLevel()];
    }
    void OnDisable()
    {
        projectionIsOrtho = projectionToggle.isOrtho;
        musicVolume = musicSlider.value;
        soundVolume = soundSlider.value;
    }

    public void OnQualityLevelButtonPressed()
    {
        // Steps up one level until level 4, then wraps to 0.
        if (QualitySettings.GetQualityLevel() != 4)
        {
            QualitySettings.IncreaseLevel();
        }
        else
        {
            QualitySettings.SetQualityLevel(0);
        }
        qualityLevelText.text = QualitySettings.names[QualitySettings.GetQualityLevel()];
    }
}
