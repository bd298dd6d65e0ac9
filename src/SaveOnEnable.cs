/*
 * Saves the game each time this object is re-enabled, skipping the first enable.
 */
using UnityEngine;

public class SaveOnEnable : MonoBehaviour
{
    bool firstEnable = true;

    void OnEnable()
    {
        // A missing manager on a later enable means no save and no change.
        if (PlayServicesManagerOld.singleton && !firstEnable)
        {
            PlayServicesManagerOld.singleton.SaveGame();
            UnityEngine.Debug.Log("Save on enable called");
        }
        else if (firstEnable)
        {
            firstEnable = false;
        }
    }
}
