/*
 * Base vehicle behaviour driven from FixedUpdate: while alive, it moves the rigidbody through
 * either the classic collision path or the force-based path chosen by PlayerManager, sways the
 * mesh with sideways speed, bobs the body, counts down invulnerability and checks bounds; when not
 * alive it defers to CarDieUpdate. Collisions and triggers write the shared collisionVec and
 * externalForce fields, call TakeDamage and fire the die event, whose listener VehicleDestroied
 * freezes the vehicle and schedules its destruction. Start creates the events and caches the
 * components that all of these handlers use. Subclasses override the virtual hooks for internal
 * force, fuel, death and out-of-bounds handling.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Kind of effect requested from ExplosionManager; vehicle-to-vehicle hits request SPARKS.
/// </summary>
public enum ExplosionType
{
    SPARKS,
    EXPLOSION
}

public class Vehicle : MonoBehaviour 
{
    protected Rigidbody rb;

    /// <summary>
    /// Set by collisions; while it is true under classic movement, CollisionUpdate drives velocity
    /// from collisionVec until the push decays.
    /// </summary>
    protected bool colliding;
    protected Vector3 collisionVec;
    /// <summary>
    /// Accumulated push that NewMovement adds to velocity; GetExternalForce shrinks it by a factor
    /// of 0.8 each step and zeroes it below a magnitude of 0.1.
    /// </summary>
    public Vector3 externalForce;

    protected UnityEvent vechicleCollisonEvent;
    protected DieEvent vechicleDieEvent;

    public int hp;
    /// <summary>
    /// Records hp at Start, so damage and repair can be expressed as a fraction for hpFire.
    /// </summary>
    public int startHP;
    /// <summary>
    /// Multiplies the force this vehicle deals, divides vehicle pushes it receives, scales wall
    /// bounces, and is compared with obstacle thresholds to choose between death, damage or passing
    /// through.
    /// </summary>
    public float hugeness = 1;
    public bool alive = true;

    public ParticleSystem explosion;
    public ParticleSystem[] tracks;

    /// <summary>
    /// Seconds left during which obstacle triggers are ignored; Start sets it to 1 and FixedUpdate
    /// counts it down.
    /// </summary>
    public float invulnerable;

    /// <summary>
    /// Last Tile touched by a non-vehicle collision.
    /// </summary>
    public Tile currentTile;

    protected BoxCollider bc;   

    protected VechicleHPFire hpFire;

    protected Transform mesh;
    public Transform body;
    public Vector3 bodyMovement;
    /// <summary>
    /// Rest position of body; the bob offset is added to it each step, so the offset never
    /// accumulates.
    /// </summary>
    private Vector3 initLocal;
   

    /// <summary>
    /// Smoothed yaw in degrees, eased toward the x velocity.
    /// </summary>
    float rot;

    /// <summary>
    /// Read only through GetInputTimer, which rounds it up and clamps it to 1–3 as a multiplier on
    /// the push this vehicle gives others.
    /// </summary>
    [SerializeField]
    protected float inputTimer;

    /// <summary>
    /// Name of the collider or object that caused death; empty until then.
    /// </summary>
    public string killerObjectName;

	protected virtual void Start () 
    {
        rb  = GetComponent<Rigidbody>();

        vechicleCollisonEvent = new UnityEvent();

        vechicleDieEvent = new DieEvent();
        // Death paths Invoke this event, so wiring the listener here is what makes
        // VehicleDestroied run.
        vechicleDieEvent.AddListener(VehicleDestroied);

        // The explosion stays hidden until VehicleDestroied activates it.
        explosion.gameObject.SetActive(false);

        bc = GetComponentInChildren<BoxCollider>();

        // Uses the first MeshRenderer found on this object or its children; that renderer's first
        // child, if any, becomes the bobbing body and replaces any body set in the inspector.
        mesh = GetComponentInChildren<MeshRenderer>().transform;

        if(mesh.childCount > 0)
        {
            body = mesh.GetChild(0);
        }

        if(body)
        {
            initLocal = body.localPosition;
        }

        bodyMovement = Vector3.zero;
        rot = 0;

        hpFire = GetComponentInChildren<VechicleHPFire>();

        // The hp set in the inspector becomes the full-health reference.
        startHP = hp;

        // Grants one second of immunity to obstacle triggers after spawning.
        invulnerable = 1;

        externalForce = Vector3.zero;

        AudioSource[] audS = GetComponentsInChildren<AudioSource>();

        foreach(AudioSource aud in audS)
        {
            // Routes every child audio source through the shared SFX mixer group;
            // AudioMixerManager.singleton must already exist when this Start runs.
            aud.outputAudioMixerGroup = AudioMixerManager.singleton.sfxGroup;
        }

        killerObjectName = string.Empty;
	}
	
	void FixedUpdate () 
    {
		if(alive)
        {
            // Classic mode sets velocity from collision state alone; the other mode sums internal
            // and external forces.
            if(PlayerManager.singleton.useClassicMovement) //using old movement
            {
                if(colliding)
                {
                    CollisionUpdate();
                }else
                {
                    NoCollisionUpdate();
                }
            }else //using new movement
            {
                NewMovement();
            }

            // Yaw eases toward the x velocity: with a 0.02 s step, t is 0.2, so from 0 toward a
            // velocity of 5 the first step gives 1 degree.
            rot = Mathf.Lerp(rot, rb.velocity.x, Time.deltaTime * 10);
            mesh.rotation = Quaternion.Euler(0, rot, 0);

            if(body != null)
            {    
                // Sine bob with amplitude 0.05 at 20 rad/s; assigning rather than adding keeps it
                // centered on initLocal.
                bodyMovement.y = Mathf.Sin(Time.time * 20) / 20;
                body.localPosition = bodyMovement + initLocal;
            }

            if(invulnerable > 0)
            {
                invulnerable -= Time.fixedDeltaTime;
            }  

            AssessOutOfBounds();  
            
        }else
        {
            CarDieUpdate();
        }

        // Checked on every step whether alive or not: track particles emit only while y is below
        // 0.75.
        ChangeTrackEmision((transform.position.y < .75f));
	}

    /// <summary>
    /// Shrinks the collision push by 25% per step and keeps gravity's vertical speed: an x push of
    /// 10 becomes 7.5, then about 5.6. The state ends when the whole vector falls below 0.25;
    /// because y velocity counts toward that magnitude, a falling vehicle stays in the collision
    /// state.
    /// </summary>
    protected virtual void CollisionUpdate()
    {
        collisionVec *= .75f;
        collisionVec.y = rb.velocity.y;
        
        if(collisionVec.magnitude < .25f)
        {
            colliding = false;
            return;
        }

        rb.velocity = collisionVec;
    }

    protected virtual void NoCollisionUpdate()
    {
        // In classic mode without a collision, the base vehicle is held still.
        rb.velocity = Vector3.zero;
    }

    protected virtual void NewMovement()
    {
        // Gravity is folded into externalForce as -30 per second, so it decays with the 0.8 factor
        // like any push; with a 0.02 s step, y settles at -2.4, where (y - 0.6) * 0.8 = y.
        AddExternalForce(0, -30 * Time.deltaTime, 0);
        
            
        // Velocity is rebuilt from these two terms each step, overwriting whatever the physics
        // engine applied.
        rb.velocity = GetExternalForce() + GetInternalForce();
    }

    /// <summary>
    /// Changes externalForce in place, so calling it more than once per step makes the push decay
    /// faster.
    /// </summary>
    protected virtual Vector3 GetExternalForce()
    {
        externalForce *= .8f;

        if(externalForce.magnitude < 0.1f)
        {
            externalForce = Vector3.zero;
        }

        return externalForce;
    }

    /// <summary>
    /// The base vehicle has no self-propulsion; subclasses supply their own here.
    /// </summary>
    protected virtual Vector3 GetInternalForce()
    {
        return Vector3.zero;
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        Vehicle veh = collision.gameObject.GetComponent<Vehicle>();

        if(veh)
        {
            // Offset to the other vehicle on the ground plane, using x and z.
            Vector2 vec = new Vector2();
            vec.x =veh.transform.position.x - transform.position.x;
            vec.y = veh.transform.position.z - transform.position.z;

            // Angle from world +z: under 35 or over 150 degrees the other vehicle lies roughly
            // along the z axis and the push uses the forward axis; otherwise it uses the right
            // axis.
            float angle = Vector2.Angle(Vector2.up, vec);
            
            // Combined speed-based force of both vehicles, each capped at 9 times its hugeness.
            float force = GetCollisionForce() + veh.GetCollisionForce();

            if(angle > 150 || angle < 35)
            {
                // The sign is picked from world positions so that the push points away from the
                // other vehicle, and the force is doubled.
                collisionVec = (transform.position.z > veh.transform.position.z ? transform.forward : -transform.forward) * force * 2f;
            }else
            {
                collisionVec = (transform.position.x > veh.transform.position.x ? transform.right : -transform.right) * force * 2f;
            }

            // Divided by own hugeness, then multiplied by the other vehicle's timer of 1 to 3:
            // force 18 doubled to 36, with hugeness 2 gives 18, and with a timer of 3 gives 54.
            collisionVec /= hugeness;

            collisionVec *= veh.GetInputTimer();
       
            colliding = true;
            vechicleCollisonEvent.Invoke();

            // The same vector starts the classic collision state and is added to externalForce, so
            // it serves both movement modes.
            AddExternalForce(collisionVec);

            //sparks
            ExplosionManager.singleton.CreateExplosion(ExplosionType.SPARKS, collision.contacts[0].point, transform.position.x > veh.transform.position.x ? 0 : 180);

            SoundManager.singleton.PlayCarCarFX(transform.position);
        }else
        {
            // Non-vehicle hit: remember the tile, and treat Wall-tagged colliders as a damaging
            // sideways bounce.
            Tile t = collision.gameObject.GetComponent<Tile>();
            if(t)
            {
                currentTile = t;
            }

            if(collision.collider.tag == "Wall")
            {
                // A fixed push of 10 away from the wall, multiplied by hugeness, unlike vehicle
                // hits, which divide by it.
                if(collision.gameObject.transform.position.x < transform.position.x)
                {
                    collisionVec.x = -10;
                }else
                {
                    collisionVec.x = 10;
                }

                collisionVec.x *= hugeness;

                Debug.Log("Wall collision");
                colliding = true;
                vechicleCollisonEvent.Invoke();


                // Damage comes before the death check, so the hit that takes hp below 1 also
                // triggers death.
                TakeDamage();
                AddExternalForce(collisionVec);

                // Dies once hp falls below 1; the die event receives the wall collider, which
                // VehicleDestroied parents the vehicle to.
                if(hp < 1)
                {
                    killerObjectName = collision.collider.name;
                    vechicleDieEvent.Invoke(collision.collider);
                }
            }
        }
    }

    void OnTriggerEnter(Collider trigger)
    {
        Obstacle ob = trigger.gameObject.GetComponent<Obstacle>();
        // During invulnerability an obstacle is skipped and the trigger falls through to the Fuel
        // and Repair tag checks.
        if(ob != null && !(invulnerable > 0))
        {
            // The obstacle is notified with the contact point whichever hugeness band applies.
            ob.Collision(trigger.ClosestPointOnBounds(transform.position));

            

            // Three bands by hugeness: below minHugeness the obstacle is lethal head-on, below
            // maxHugeness it damages, and at or above maxHugeness the vehicle passes through with
            // only the notification.
            if(hugeness < ob.minHugeness)
            {
                Vector3 closest = trigger.ClosestPointOnBounds(transform.position);
                Vector3 dir = closest - transform.position;
                float angle = Vector3.Angle(dir, transform.forward);
                Debug.Log("Angle is " + angle.ToString());

                // More than 30 degrees off forward counts as a glancing hit, giving damage plus a
                // sideways push of 10; within 30 degrees it is instant death.
                if(angle > 30)
                {
                    TakeDamage();

                    if(hp < 1)
                    {
                        killerObjectName = trigger.gameObject.name;
                        vechicleDieEvent.Invoke(trigger);
                    }

                    float xMul = 0;
                    // The sideways push points away from the obstacle's x position.
                    if(transform.position.x < ob.transform.position.x)
                    {
                        xMul = -10;
                    }else
                    {
                        xMul = 10;
                    }

                    AddExternalForce(xMul, 0, 0);
                }else
                {
                    killerObjectName = trigger.gameObject.name;
                    vechicleDieEvent.Invoke(trigger);
                    SoundManager.singleton.PlayCarRockFX(transform.position);
                }
            }else if(hugeness < ob.maxHugeness)
            {
                TakeDamage();

                // The middle band slows the vehicle with a backward push of 50 along z.
                AddExternalForce(0, 0, -50f);

                if(hp < 1)
                {
                    killerObjectName = trigger.gameObject.name;
                    vechicleDieEvent.Invoke(trigger);
                }else
                {
                    // A surviving vehicle breaks through: the obstacle's renderers and box
                    // collider are turned off, so it cannot trigger again.
                    ob.DisableRenderers();
                    ob.bc.enabled = false;
                }

                SoundManager.singleton.PlayCarWoodFX(transform.position);

                
            }
        }else if(trigger.tag == "Fuel")
        {
            //add fuel
            CollectFuel(trigger.gameObject.GetComponent<FuelCrate>());

            // The Fuel-tagged object is expected to carry a FuelCrate; only one flagged as a crate
            // completes the tutorial task.
            if(TutorialPanel.singleton && trigger.gameObject.GetComponent<FuelCrate>().isCrate)
            {
                TutorialPanel.singleton.CompleteTask("PickupCrate");
            }
        }else if(trigger.tag == "Repair" && this is PlayerVehicle)
        {
            // Repair pickups apply only to PlayerVehicle, add one hp up to startHP, and are
            // destroyed even when health is already full.
            if(hp < startHP)
            {
                hp++;

                if(hpFire)
                {
                    hpFire.Evaluate((float)hp / (float)startHP);                    
                }
            }

            StaticParticleSystem.singleton.EmitWrenches(trigger.transform.position);
            SoundManager.singleton.PlayRepair(trigger.transform.position);

            Destroy(trigger.gameObject);
        }
    }

    /// <summary>
    /// Speed capped at 9, then scaled by hugeness: a speed of 12 with hugeness 1.5 gives 13.5.
    /// </summary>
    public float GetCollisionForce()
    {
        float f = rb.velocity.magnitude;
        if(f > 9)
        {
            f = 9;
        }
        return f * hugeness;
    }

    /// <summary>
    /// Death handler: parents the wreck to the killing collider, turns the box collider into a
    /// trigger, makes the rigidbody kinematic, disables this script (which stops FixedUpdate), and
    /// destroys the object after 2 seconds.
    /// </summary>
    void VehicleDestroied(Collider col)
    {
        if(TutorialPanel.singleton)
        {
            TutorialPanel.singleton.CompleteTask("KillEnemy");
        }

        explosion.gameObject.SetActive(true);
        alive = false;
        rb.isKinematic = true;
        transform.SetParent(col.transform);
        Destroy(this.gameObject, 2f);
        bc.isTrigger = true;
        explosion.gameObject.SetActive(true);
        this.enabled = false;
  
    }

    /// <summary>
    /// Lowers hp by one with no lower bound; hpFire receives the remaining fraction, so 2 of 4
    /// gives 0.5.
    /// </summary>
    protected virtual void TakeDamage()
    {
        hp--;

        if(hpFire)
        {
            float perc = (float)hp / (float)startHP;
            hpFire.Evaluate(perc);
        }
    }

    /// <summary>
    /// Left empty in the base class; subclasses override it.
    /// </summary>
    protected virtual void CarDieUpdate()
    {

    }

    protected virtual void CollectFuel(FuelCrate fuel)
    {
                
    }

    /// <summary>
    /// Rounds up, then clamps: 0.2 gives 1, 1.5 gives 2, and 7 gives 3.
    /// </summary>
    public float GetInputTimer()
    {
        return Mathf.Clamp(Mathf.Ceil(inputTimer), 1f, 3f);
    }

    void AssessOutOfBounds()
    {
        // Out of bounds means y below -3 or x outside the range -25 to 25.
        if(transform.position.y < -3 || transform.position.x < -25 || transform.position.x > 25)
        {
            OutOfBounds();
        }
    }

    /// <summary>
    /// The default response removes the whole object; Unity applies Destroy after the current
    /// frame.
    /// </summary>
    protected virtual void OutOfBounds()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Null entries in tracks are skipped; the emission module struct writes through to its
    /// particle system, so setting enabled on the copy takes effect.
    /// </summary>
    protected void ChangeTrackEmision(bool val)
    {
        foreach(ParticleSystem ps in tracks)
        {
            if(ps)
            {
                var emm = ps.emission;
                emm.enabled = val;
            }
        }
    }

    /// <summary>
    /// Both overloads accumulate into externalForce, which GetExternalForce later consumes and
    /// decays.
    /// </summary>
    protected void AddExternalForce(float x, float y, float z)
    {
        externalForce.x += x;
        externalForce.y += y;
        externalForce.z += z;
    }

    protected void AddExternalForce(Vector3 force)
    {
        externalForce += force;
    }
}
