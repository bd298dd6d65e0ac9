/*
 * Escape pauses the game by setting Time.timeScale to 0 and opens an exit dialog. Closing the
 * dialog restores timeScale 1, and exiting saves the game before quitting.
 */
using UnityEngine;

public class ExitGame : MonoBehaviour
{
    public GameObject exitDialog;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Time.timeScale = 0;
            exitDialog.SetActive(true);
        }
    }

    public void CloseDialog()
    {
        Time.timeScale = 1;
        exitDialog.SetActive(false);
    }

    public void Exit()
    {
        PlayServicesManagerOld.singleton.SaveGame();
        Application.Quit();
    }
}
