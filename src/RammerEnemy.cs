/*
 * Rammer enemy that, in move state, seeks a point 3.5 units back along its own forward axis from
 * the player. Once it is within 1 unit, it charges straight ahead until it passes the player's z.
 * The Update and Get…Force variants compute the same vectors, and a missing player sends the car
 * back to idle near its current lane.
 */
using UnityEngine;

public class RammerEnemy : EnemyVehicle {

	protected override void MoveUpdate () {
		Debug.LogError ("Move rammer update called");
		if (player != null) {
			desirePoint = player.position + transform.forward * -3.5f;
			desirePoint.y = 0;

			desirePointForce = desirePoint - transform.position;

			// Within 1 unit the attack starts; otherwise the blend is always normalized, so the
			// car seeks at full moveSpeed.
			if (desirePointForce.magnitude < 1.0f) {
				SetStateAttack ();
			} else {
				velVec += desirePointForce * desirePointRatio;
				velVec += avoidEnemyForce * avoidEnemyRatio;
				velVec += avoidObjectForce * avoidObjectRatio;

				velVec.Normalize ();
				velVec *= moveSpeed;

				// Keep y velocity
				velVec.y = rb.velocity.y;
				rb.velocity = velVec;
			}

		} else {
			SetStateIdle (true);
		}
	}

	protected override void AttackUpdate () {
		// The charge goes on until the car passes the player's z (or the player is gone), then it
		// falls back to idle in a random lane.
		if (player != null && transform.position.z < player.position.z) {
			velVec = transform.forward * moveSpeed;
			velVec.y = rb.velocity.y;
		} else {
			SetStateIdle (false);
		}
	}

	protected override Vector3 GetAttackForce () {
		if (player != null && transform.position.z < player.position.z) {
			velVec = transform.forward * moveSpeed;
			velVec.y = rb.velocity.y;
		} else {
			SetStateIdle (false);
		}
		return velVec;
	}

	protected override Vector3 GetMoveForce () {
		if (player != null) {
			// Mirrors MoveUpdate but returns velVec instead of writing it to the rigidbody.
			desirePoint = player.position + transform.forward * -3.5f;
			desirePoint.y = 0;

			desirePointForce = desirePoint - transform.position;

			if (desirePointForce.magnitude < 1.0f) {
				SetStateAttack ();
			} else {
				velVec += desirePointForce * desirePointRatio;
				velVec += avoidEnemyForce * avoidEnemyRatio;
				velVec += avoidObjectForce * avoidObjectRatio;

				velVec.Normalize ();
				velVec *= moveSpeed;

				// Keep y velocity
				velVec.y = rb.velocity.y;
			}
		} else {
			SetStateIdle (true);
		}
		return velVec;
	}
}
