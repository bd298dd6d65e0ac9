/*
 * Knocks over a prop when a Vehicle enters its trigger, either by playing an Animation or by
 * rotating obj toward targetRot over timeToFall seconds. Either way the vehicle gets half a second
 * of invulnerability, ren is hidden and collisionEffect is shown.
 */
using UnityEngine;
using System.Collections;

public class KnockableTrigger : MonoBehaviour {
	public Vector3 targetRot;
	public float timeToFall;
	public Transform obj;

	IEnumerator fallOverCoroutine;
	public ParticleSystem collisionEffect;

	public Renderer ren;
	public bool useAnimation;
	public Animation anim;

	void OnTriggerEnter(Collider collider)
	{
		Debug.Log (collider.name + " Has collided with the trgger");
		var car = collider.gameObject.GetComponent<Vehicle>();

		if (useAnimation) {
			// Checking isPlaying stops a second car from restarting the animation mid-play.
			if (car != null && !anim.isPlaying) {
				anim.Play ();
				car.invulnerable = 0.5f;
				Debug.Log ("Added invulnerable to " + car.name + "invunerable is " + car.invulnerable.ToString ());
				if (ren) {
					ren.enabled = false;
				}

				if (collisionEffect) {
					collisionEffect.gameObject.SetActive (true);
				}
			}
		} else {
			// fallOverCoroutine is never cleared, so in this mode the fall happens once per
			// instance.
			if (fallOverCoroutine == null && car != null) {
				fallOverCoroutine = FallOver ();
				StartCoroutine (fallOverCoroutine);
				car.invulnerable = 0.5f;

				if (ren) {
					ren.enabled = false;
				}

				if (collisionEffect) {
					collisionEffect.gameObject.SetActive (true);
				}
			}
		}
	}

	IEnumerator FallOver()
	{
		Quaternion target = Quaternion.Euler(targetRot);
		float timer = 0;

		while(timer < timeToFall)
		{
			timer += Time.deltaTime;
			// Slerping from the current rotation by a growing fraction eases the motion; on the
			// last step the fraction reaches at least 1, which Slerp clamps, so obj ends on
			// target.
			obj.localRotation = Quaternion.Slerp (obj.localRotation, target, timer/timeToFall);
			yield return null;
		}
	}
}
