/*
 * Steers an enemy car through a small state machine (idle, move, attack, drive-off) by blending a
 * pull toward a desire point with pushes away from other enemies and from obstacles. Each physics
 * hook first refreshes the two avoidance vectors, then dispatches on enemyState to a virtual
 * per-state method, and subclasses override the move and attack ones. The state setters choose new
 * desire points and reset inputTimer. The enemy manager singleton supplies the lane limits, the
 * idle z and the enemy list; death, leaving bounds and driving off past z 70 all remove the car
 * from that list.
 */
using UnityEngine;

public class EnemyVehicle : Vehicle {

	public EnemyState enemyState;

	public EnemyManager em;

	protected Vector3 desirePoint;
	public float moveSpeed;
	protected Transform player;

	[Range(0, 4)]
	public float desirePointRatio;
	[Range(0, 4)]
	public float avoidObjectRatio;
	[Range(0, 4)]
	public float avoidEnemyRatio;

	public Vector3 desirePointForce;
	public Vector3 avoidObjectForce;
	public Vector3 avoidEnemyForce;
	public Vector3 velVec;

	public Transform desireBall;

	private float playerCollideTime;

	private bool addToKilledList;

	protected override void Start(){
		em = EnemyManager.singleton;
		base.Start();
		SetStateIdle(false);
		vechicleDieEvent.AddListener (OnDie);

		playerCollideTime = 0;
		addToKilledList = true;

		if (desireBall && ! Application.isEditor) {
			desireBall.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Switches to drive-off once the game stops or the player is out; the state check keeps
	/// inputTimer from being reset again every frame after that.
	/// </summary>
	void Update(){
		if (!GroundManager.singleton.gameRunning || !GroundManager.singleton.playerPlaying) {
			if (enemyState != EnemyState.DRIVE_OFF) {
				SetStatePlayerDie ();
			}
		}
	}

	protected override void NoCollisionUpdate () {
		Debug.Log ("Enemy no collision update called");

		// velVec is rebuilt from zero on each call, and the avoidance vectors are refreshed before
		// the dispatch because the state methods add them in.
		velVec = new Vector3 ();

		avoidEnemyForce = EnemyManager.singleton.AvoidOtherEnemies (this);
		avoidObjectForce = AvoidObsticles ();

		// Switch based on any state

		if (enemyState == EnemyState.IDLE) {
			IdleUpdate ();
		} else if (enemyState == EnemyState.MOVE) {
			MoveUpdate ();
		} else if (enemyState == EnemyState.ATTACK) {
			AttackUpdate ();
		} else if (enemyState == EnemyState.DRIVE_OFF) {
			DriveOffUpdate ();
		}

		// Vertical speed comes from the rigidbody so gravity is left intact; a dead player forces
		// every enemy forward at a z speed of 30.
		velVec.y = rb.velocity.y;
		if (!PlayerManager.singleton.playerCar.alive) {
			Debug.Log ("Player is dead");
			velVec.z = 30;
		}
		rb.velocity = velVec;
		Debug.Log ("velVec is" + velVec.ToString ());

		if (desireBall != null) {
			desireBall.position = desirePoint;
		}
	}

	protected override Vector3 GetInternalForce () {
		Vector3 force = new Vector3 ();
		avoidEnemyForce = EnemyManager.singleton.AvoidOtherEnemies (this);
		avoidObjectForce = AvoidObsticles ();
		if (enemyState == EnemyState.IDLE) {
			force = GetIdleForce ();
		} else if (enemyState == EnemyState.MOVE) {
			force = GetMoveForce ();
		} else if (enemyState == EnemyState.ATTACK) {
			force = GetAttackForce ();
		} else if (enemyState == EnemyState.DRIVE_OFF) {
			force = GetDriveOffForce ();
		}
		return force;
	}

	/// <summary>
	/// With preserveX the new lane stays near the current x: at x 9 with pointXoffsets 8, the
	/// random 7..11 is clamped to at most 8. Without it, any x within ±pointXoffsets is chosen. z
	/// is the idle point's z ±2.
	/// </summary>
	protected void SetStateIdle (bool preserveX = false) {
		enemyState = EnemyState.IDLE;

		desirePoint = new Vector3 ();

		if (preserveX) {
			desirePoint.x = transform.position.x + Random.Range (-2.0f, 2.0f);
			desirePoint.x = Mathf.Clamp (desirePoint.x, -em.pointXoffsets, em.pointXoffsets);
		} else {
			desirePoint.x = Random.Range (-em.pointXoffsets, em.pointXoffsets);
		}

		desirePoint.y = transform.position.y;
		desirePoint.z = em.idlePoint.position.z + Random.Range (-2.0f, 2.0f);

		inputTimer = 0.1f;
	}

	public void SetStateMove (Transform n_player) {
		player = n_player;

		enemyState = EnemyState.MOVE;
	}

	protected void SetStateAttack () {
		enemyState = EnemyState.ATTACK;

		inputTimer = 0.1f;
	}

	public void SetStatePlayerDie () {
		enemyState = EnemyState.DRIVE_OFF;
		inputTimer = 0.1f;
	}

	// Update State

	void OnDie (Collider _) {
		// The flag makes a repeated die event count the kill only once, while removal from the
		// list happens on every call.
		em.RemoveEnemyFromList (this);

		if (addToKilledList) {
			addToKilledList = false;
			PlayerManager.singleton.EnemyCarKilled ();
		}
	}

	protected virtual void IdleUpdate () {
		desirePointForce = desirePoint - transform.position;

		// A 0.5 unit dead zone stops the pull near the point. Scaling to unit length happens only
		// above magnitude 1, so a blend of length 0.4 drives at 0.4 × moveSpeed.
		if (desirePointForce.magnitude > 0.5f) {
			velVec += desirePointForce * desirePointRatio;
		}

		velVec += avoidEnemyForce * avoidEnemyRatio;
		velVec += avoidObjectForce * avoidObjectRatio;

		if (velVec.magnitude > 1) {
			velVec.Normalize ();
		}

		velVec *= moveSpeed;
		velVec.y = rb.velocity.y;
		rb.velocity = velVec;
	}

	protected virtual void MoveUpdate () {
		Debug.LogError ("Enemy has no move overload");
	}

	protected virtual void AttackUpdate () {
		Debug.Log ("Enemy has no attack overload");
	}

	protected virtual void DriveOffUpdate () {
		// Past z 70 the car leaves the manager's list. The sideways avoidance is normalized to
		// full moveSpeed (a zero vector stays zero), while the forward speed is fixed at 30.
		if (rb.position.z > 70f) {
			em.RemoveEnemyFromList (this);
		}

		velVec += avoidEnemyForce;
		velVec += avoidObjectForce;

		velVec.Normalize ();

		velVec *= moveSpeed;

		velVec.z = 30f;
	}

	protected virtual Vector3 GetIdleForce () {
		desirePointForce = desirePoint - transform.position;

		if (desirePointForce.magnitude > 0.5f) {
			velVec += desirePointForce * desirePointRatio;
		}

		velVec += avoidEnemyForce * avoidEnemyRatio;
		velVec += avoidObjectForce * avoidObjectRatio;

		if (velVec.magnitude > 1) {
			velVec.Normalize ();
		}

		velVec *= moveSpeed;
		velVec.y = rb.velocity.y;

		return velVec;
	}

	protected virtual Vector3 GetMoveForce () {
		Debug.Log ("Enemy has no move overload");
		return Vector3.zero;
	}

	protected virtual Vector3 GetAttackForce () {
		Debug.Log ("Enemy has no attack overload");
		return Vector3.zero;
	}

	protected virtual Vector3 GetDriveOffForce () {
		Vector3 force = new Vector3 ();

		if (rb.position.z > 70f) {
			em.RemoveEnemyFromList (this);
		}

		force += avoidEnemyForce;
		force += avoidObjectForce;

		force.Normalize ();

		force *= moveSpeed;

		force.z = 30f;

		return force;
	}

	protected Vector3 AvoidObsticles () {
		Vector3 avoidVec = new Vector3 ();

		if (currentTile == null) {
			return avoidVec;
		}

		// Only the first obstacle ahead whose x range overlaps the car's own sets the sideways
		// push, which points away from it.
		foreach (Obstacle obst in currentTile.GetObstacleArray ()) {
			// Do the behind test
			if (obst.transform.position.z > transform.position.z) {
				// Checks whether the two colliders' x extents overlap: a car spanning 1..3 and an
				// obstacle spanning 2.5..4 overlap, and obstacles that do not overlap are skipped.
				if (!((bc.bounds.max.x >= obst.bc.bounds.min.x)
				    && (bc.bounds.min.x <= obst.bc.bounds.max.x))) {
					continue;
				}

				if (transform.position.x > obst.transform.position.x) {
					avoidVec.x = 1;
				} else {
					avoidVec.x = -1;
				}
				break;
			}
		}

		// Beyond |x| 15, a push back toward the centre grows linearly: at x 16 the gradient is 3 −
		// (18 − 16) = 1, at x 17 it is 2, and at exactly 15 it is 0.
		if (transform.position.x > 15f) {
			float gradient = 3f - (18f - transform.position.x);
			avoidVec.x -= gradient;
		} else if (transform.position.x < -15f) {
			float gradient = 3f - (18f + transform.position.x);
			avoidVec.x += gradient;
		}

		return avoidVec;
	}

	protected override void OnCollisionEnter (Collision collision) {
		base.OnCollisionEnter (collision);

		// Hitting the player switches to move, passing the player reference that is already
		// stored.
		if (collision.gameObject.GetComponent<PlayerVehicle> ()) {
			playerCollideTime = Time.time;
			SetStateMove (player);
		}
	}

	protected override void OutOfBounds () {
		em.RemoveEnemyFromList (this);
		Destroy (gameObject);
	}
}
