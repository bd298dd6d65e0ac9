/*
 * Shows the application's version string in a UI Text on Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsScreen : MonoBehaviour
{
    public Text versionText;

	// Use this for initialization
	void Start ()
    {
        versionText.text = Application.version;	
	}
}
