/*
 * Opens the Twitter tweet-composer web page, pre-filled with fixed text.
 */
using UnityEngine;

public class ShareToSocialMedia : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
	{
	}

	public void ShareToTwitter()
	{
		Application.OpenURL("https://twitter.com/intent/tweet?text=TEST&lang=en");
	}
}
