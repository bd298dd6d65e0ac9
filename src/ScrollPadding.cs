/*
 * Pads the layout group by half the screen size minus 125 pixels on each side, so a 250-pixel
 * child can reach the screen centre.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollPadding : MonoBehaviour 
{
	public HorizontalLayoutGroup layoutGroup;

	void Start ()
	{
		this.layoutGroup.padding.left = (int)(Screen.width / 2.0f - 125.0f);
		this.layoutGroup.padding.right = (int)(Screen.width / 2.0f - 125.0f);
		this.layoutGroup.padding.top = (int)(Screen.height / 2.0f - 125.0f);
		this.layoutGroup.padding.bottom = (int)(Screen.height / 2.0f - 125.0f);
	}
}
