/*
 * Drives the player car from on-screen buttons. Left and right set a fixed sideways speed. Boost
 * and brake spend a shared boostTimer budget to move forward or back within ±boostDist; with
 * neither held, the car drifts back toward z 0 while the budget refills. TouchInput writes the
 * moveVec field that NoCollisionUpdate applies, and GetInternalForce builds the same vector into a
 * local copy. The death, out-of-bounds, reset and continue paths keep alive, hp, the effects and
 * PlayerManager's bookkeeping in step, and the boost flames follow the boost button's press and
 * release.
 */
using UnityEngine;

public class PlayerVehicle : Vehicle {

    public float sideSpeed = 20f;
    public float forwardSpeed = 20f;
    public float backSpeed = 20f;
    public float boostTime = 5f;
    public float boostDist = 20f;

    private Vector3 moveVec;
    public CameraShake camShake;

	private Vector3 startPos;
	private Quaternion startRot;

    private float boostTimer;

    private BoostFlames boostFlames;
    private bool boostPressedLastFrame;
    private bool breakPressedLastFrame;

    protected override void Start() {
        base.Start();

        camShake = Camera.main.GetComponent<CameraShake>();
        moveVec = new Vector3();

        vechicleCollisonEvent.AddListener(ShakeCam);
        // Clearing the die event's listeners leaves PlayerDieEvent as the only handler registered
        // here.
        vechicleDieEvent.RemoveAllListeners();
        vechicleDieEvent.AddListener(PlayerDieEvent);

		startPos = transform.position;
		startRot = transform.rotation;

        alive = true;

        boostTimer = boostTime;

        boostFlames = GetComponentInChildren<BoostFlames>();
        if (boostFlames) {
            boostFlames.EndFlames();
        }
        boostPressedLastFrame = false;
        breakPressedLastFrame = false;
    }

    private void Update () {
		if (alive && GroundManager.singleton.gameRunning) {
			PlayerManager.singleton.UpdatePlayTime ();
		}
	}

    protected override void NoCollisionUpdate () {
		if (alive) {
			TouchInput ();
			BoostEffect ();

			moveVec.y = rb.velocity.y;
			rb.velocity = moveVec;
		}
    }

    protected override void CollisionUpdate () {
        // Collision recoil fades by a quarter per call, and y is copied in before the check, so
        // vertical speed counts too. A horizontal speed of 1 goes 0.75, 0.56, 0.42, 0.32, 0.24,
        // ending on the fifth call when y is 0.
        collisionVec *= 0.75f;
        collisionVec.y = rb.velocity.y;
        if (collisionVec.magnitude < 0.25f) {
            colliding = false;
        } else {
            rb.velocity = collisionVec;
        }
    }

	protected override Vector3 GetInternalForce () {
		// This local shadows the moveVec field, so this path leaves the field untouched.
		Vector3 moveVec = new Vector3 ();

		if (PlayerManager.singleton.leftButton.GetPressed () == PlayerManager.singleton.rightButton.GetPressed ()) {
			moveVec.x = 0;

			inputTimer = 0.1f;
		} else {
			if (PlayerManager.singleton.leftButton.GetPressed ()) {
				moveVec.x = -sideSpeed;
			} else if (PlayerManager.singleton.rightButton.GetPressed ()) {
				moveVec.x = sideSpeed;
			}
			inputTimer += Time.fixedDeltaTime * 2f;
		}


		if (PlayerManager.singleton.boostButton.GetPressed () && boostTimer > 0 && transform.position.z < boostDist) {
			boostTimer -= Time.deltaTime;
			moveVec.z = forwardSpeed;
		} else if (PlayerManager.singleton.breakButton.GetPressed () && boostTimer > 0 && transform.position.z > -boostDist) {
			boostTimer -= Time.deltaTime;
			moveVec.z = -backSpeed;
		} else {
			
			if (boostTimer < boostTime) {
				boostTimer += Time.deltaTime;
			}
			moveVec.z = -Mathf.Lerp (transform.position.z, 0f, Time.deltaTime * 10f);
		}

		BoostEffect ();

		return moveVec;
	}

    public void ShakeCam () {
        Camera.main.GetComponent<CameraShake> ().StartShake (0.1f, 0.5f);
    }

    public void TouchInput () {

        // Holding both side buttons or neither cancels sideways motion and resets inputTimer to
        // 0.1; holding one adds 2 × fixedDeltaTime per call.
        if (PlayerManager.singleton.leftButton.GetPressed () == PlayerManager.singleton.rightButton.GetPressed ()) {
            inputTimer = 0.1f;
            moveVec.x = 0;
        } else {
            if (PlayerManager.singleton.leftButton.GetPressed ()) {
                moveVec.x = -sideSpeed;
            } else if (PlayerManager.singleton.rightButton.GetPressed ()) {
                moveVec.x = sideSpeed;
            }
            inputTimer += Time.fixedDeltaTime * 2f;
        }


		// Boost and brake draw on the same budget and stop at ±boostDist. Otherwise the budget
		// refills while it is below boostTime, and the z speed is −Lerp(z, 0, 10·dt), which pulls
		// toward 0: at z 10 and dt 0.02 it is −8.
		if (PlayerManager.singleton.boostButton.GetPressed () && boostTimer > 0 && transform.position.z < boostDist) {
			boostTimer -= Time.deltaTime;
			moveVec.z = forwardSpeed;
		} else if (PlayerManager.singleton.breakButton.GetPressed () && boostTimer > 0 && transform.position.z > -boostDist) {
			boostTimer -= Time.deltaTime;
			moveVec.z = -backSpeed;
		} else {
			
			if (boostTimer < boostTime) {
				boostTimer += Time.deltaTime;
			}
            moveVec.z = -Mathf.Lerp (transform.position.z, 0f, Time.deltaTime * 10f);
		}
	}

    public void KeyboardInput () {
       
		// A takes priority over D, and inputTimer grows at half the touch rate.
		if (Input.GetKey (KeyCode.A)) {
			moveVec.x = -sideSpeed;
			inputTimer += Time.fixedDeltaTime;
		} else if (Input.GetKey (KeyCode.D)) {
			moveVec.x = sideSpeed;
			inputTimer += Time.fixedDeltaTime;
		} else {
			moveVec.x = 0;
			inputTimer = 0.1f;
		}


		if (PlayerManager.singleton.boostButton.GetPressed () && boostTimer > 0 && transform.position.z < boostDist) {
			boostTimer -= Time.deltaTime;
			moveVec.z = forwardSpeed;
		} else if (PlayerManager.singleton.breakButton.GetPressed () && boostTimer > 0 && transform.position.z > -boostDist) {
			boostTimer -= Time.deltaTime;
			moveVec.z = -backSpeed;
		} else {
			
			if (boostTimer < boostTime) {
				boostTimer += Time.deltaTime;
			}
            moveVec.z = -Mathf.Lerp (transform.position.z, 0f, Time.deltaTime * 10f);
		}
	}

	private void PlayerDieEvent (Collider col) {
        rb.velocity = Vector3.zero;
        alive = false;

        PlayerManager.singleton.PlayerDied();
	    explosion.gameObject.SetActive (true);
        Debug.Log("Killed by " + col.name, col);
    }

	public void ResetGame() {
		// Full restart: back to the start pose, full HP, game timer zeroed and 0.5 of
		// invulnerability. ContinueGame below keeps the position instead.
		ResetPos();
		alive = true;
        hp = startHP;

        PlayerManager.singleton.gameTimer = 0;

        hpFire.Reset();
        explosion.gameObject.SetActive(false);
        invulnerable = 0.5f;
	}

	public void ContinueGame() {
		rb.velocity = Vector3.zero;
		hp = startHP;
		alive = true;

		hpFire.Reset();
		explosion.gameObject.SetActive(false);
		invulnerable = 0.5f;
	}

	public void ResetPos() {
		// Both the rigidbody and the transform are set to the start pose. boostTimer is zeroed, so
		// the boost budget starts empty and refills from there.
		moveVec = Vector3.zero;
		rb.velocity = Vector3.zero;
		rb.position = startPos;
		boostTimer = 0;
		inputTimer = 0;

		Debug.Log ("ResetPos Called");
		transform.position = startPos;
		transform.rotation = startRot;
		mesh.rotation = Quaternion.identity;
        hpFire.Reset();

	    explosion.gameObject.SetActive(false);
        alive = true;
	}

	protected override void TakeDamage () {
		base.TakeDamage ();
		Camera.main.GetComponent<CameraShake>().StartShake(0.2f, 0.3f);
	}

	protected override void CarDieUpdate () {
		// Only vertical speed is kept, so the dead car can fall but not slide.
		Vector3 vel = new Vector3 ();
		vel.y = rb.velocity.y;
		rb.velocity = vel;
	}

    protected override void CollectFuel (FuelCrate fuel) {
		// Crates and loose fuel get different sounds and particles; loose fuel also emits
		// screen-space sprites given fuelAmount.
		PlayerManager.singleton.AddFuel (fuel.fuelAmount, fuel.isCrate);

        if (fuel.isCrate) {
            SoundManager.singleton.PlayFX(SoundManager.singleton.cratePickup, true, 100, transform.position);
            StaticParticleSystem.singleton.EmitCrates(fuel.transform.position);
        }
        else {
            FuelSpriteParticle.singleton.EmitSprites(fuel.fuelAmount, Camera.main.WorldToScreenPoint(fuel.transform.position));
            StaticParticleSystem.singleton.EmitOil(fuel.transform.position);
            SoundManager.singleton.PlayFX(SoundManager.singleton.fuelPickup, true, 100, transform.position);
        }

		Destroy (fuel.gameObject);
	}

    protected override void OutOfBounds () {
        // Unlike PlayerDieEvent, this leaves the velocity and the explosion as they are.
        alive = false;
        PlayerManager.singleton.PlayerDied();
    }

    private void BoostEffect () {
        // The flames change only when the button state differs from the last call, and they follow
        // the button even when an empty budget or boostDist blocks boosting.
        bool boostPressed = PlayerManager.singleton.boostButton.GetPressed ();
        if (boostPressed != boostPressedLastFrame && boostFlames) {
            if (boostPressed) {
                boostFlames.StartFlames ();
            } else {
                boostFlames.EndFlames ();
            }
        }
        boostPressedLastFrame = boostPressed;
    }

}
