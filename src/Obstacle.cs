/*
 * Prepares an obstacle on start: finds and hides its particle effect, caches its BoxCollider and
 * renderers, and optionally applies random Y and then X rotations. Collision shows the effect, and
 * DisableRenderers hides the cached renderers.
 */
using UnityEngine;

//Using seperate system for obstacles
public class Obstacle : MonoBehaviour {
	public float minHugeness;
	public float maxHugeness;
	public ParticleSystem collisionEffect;
	Renderer[] rens;

	public BoxCollider bc;

	public bool randomYRotation;
	public bool randomXRotation;

	// Use this for initialization
	void Start () {
		if(collisionEffect == null)
		{
			collisionEffect = GetComponentInChildren<ParticleSystem>();
		}
		if (collisionEffect) {
			collisionEffect.gameObject.SetActive (false);
		}

        bc = GetComponent<BoxCollider>();
        rens = GetComponentsInChildren<Renderer>();

		if (randomYRotation) {
			transform.Rotate(0, Random.Range(0f,360f), 0);
		}

		if (randomXRotation) {
			transform.Rotate(Random.Range(0f,360f), 0, 0);
		}
	}

	public void Collision(Vector3 point)
	{
		if (collisionEffect) {
			collisionEffect.gameObject.SetActive (true);
		}
	}

    public void DisableRenderers()
    {
        // rens is filled in Start, so calling this before Start throws.
        foreach(Renderer ren in rens)
        {
            ren.enabled = false;
        }
    }
}
