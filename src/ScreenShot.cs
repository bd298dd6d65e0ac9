/*
 * Pressing F12 saves a screenshot to a ScreenShots folder, creating the folder if needed, named
 * from the current time.
 */
using UnityEngine;

public class ScreenShot : MonoBehaviour
{

	// Update is called once per frame
	void Update ()
    {
        if (Input.GetKeyDown(KeyCode.F12))
        {
                if (!System.IO.Directory.Exists("ScreenShots"))
                {
                    System.IO.Directory.CreateDirectory("ScreenShots");
                }

                System.DateTime dt = System.DateTime.Now;
                // The second argument is the supersize factor, so the image is ten times the
                // screen resolution.
                Application.CaptureScreenshot("ScreenShots/" + dt.ToString("ddMMyyHHmmss") + ".png", 10);
         }

    }
}
