/*
 * Post-process step: Unity calls OnRenderImage after this camera renders, and the frame is copied
 * to the destination through the assigned material's shader.
 */
using UnityEngine;

public class ScreenEdgeFade : MonoBehaviour
{
	public Material mat;
	
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		Graphics.Blit(source,  destination, mat);
	}
}
