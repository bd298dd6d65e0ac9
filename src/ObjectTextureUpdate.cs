/*
 * Applies the current colour set's texture to the listed MeshRenderers at start; Reset fills the
 * list with all child MeshRenderers in the editor.
 */
using UnityEngine;

public class ObjectTextureUpdate : MonoBehaviour {

	public MeshRenderer[] rend;
	// Use this for initialization
	void Start () {
		for(int i = 0 ; i < rend.Length; i++)
		{
			rend[i].material.mainTexture = AltObstacleManager.singleton.GetCurrentTexture();
		}
	}

	void Reset()
	{
		rend = GetComponentsInChildren<MeshRenderer>();
	}
}
