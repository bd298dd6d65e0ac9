/*
 * Saves screenshots on demand. Pressing L waits for the end of the frame so the rendered image is
 * complete, reads the screen into the texture made in Start and writes it as PNG to the persistent
 * data path. The other two public methods call Application.CaptureScreenshot, at once or after the
 * end of the frame.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class ScreenShotCaptureTest : MonoBehaviour
{
	public Texture2D tex;

	public string saveLocation;

	// Use this for initialization
	void Start ()
	{
		tex = new Texture2D(Screen.width, Screen.height);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(Input.GetKeyDown(KeyCode.L))
		{
			StartCoroutine(TakeScreenShot());
		}
	}

	IEnumerator TakeScreenShot()
	{
		yield return new WaitForEndOfFrame();
		tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		tex.Apply();
		byte[] bytes = tex.EncodeToPNG();
		saveLocation = Application.persistentDataPath + "/wrTest.png";
		File.WriteAllBytes(saveLocation, bytes);
	}

	public void ScreenShotTest()
	{
		Application.CaptureScreenshot("testImmediateScreenshot.png");
	}

	public void WaitScreenShotTest()
	{
		StartCoroutine(waitCoRoutine());
	}

	IEnumerator waitCoRoutine()
	{
		yield return new WaitForEndOfFrame();
		Application.CaptureScreenshot("testWaitScreenshot.png");
	}

}
