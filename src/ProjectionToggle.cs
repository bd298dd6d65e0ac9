/*
 * Switches between a perspective and an orthographic camera object, keeping the flag and the
 * button label in step with the camera that is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProjectionToggle : MonoBehaviour
{
    public Text toggleButtonText;
    public GameObject cameraPerspective;
    public GameObject cameraOrtho;
    public bool isOrtho;

    public void ToggleProjection()
    {
        // The flag is flipped first, so the branch below shows the new mode.
        isOrtho = !isOrtho;
        if(isOrtho)
        {
            cameraPerspective.SetActive(false);
            cameraOrtho.SetActive(true);
            toggleButtonText.text = "Orthographic";
        }
        else
        {
            cameraPerspective.SetActive(true);
            cameraOrtho.SetActive(false);
            toggleButtonText.text = "Perspective";
        }
    }
}
