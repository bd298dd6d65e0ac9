using UnityEngine;

// Class for emitting particles that we want to clean up from the scene when they've faded out
public class StaticParticleSystem : MonoBehaviour
{
    /// <summary>
    /// Each effect reuses one particle system that is moved to the hit spot, so particles already
    /// in flight move with it if its simulation space is local.
    /// </summary>
    public static StaticParticleSystem singleton;

    public ParticleSystem oil;
    public ParticleSystem wrenches;
    public ParticleSystem crates;

    void Awake()
    {
        singleton = this;
    }

    public void EmitOil(Vector3 pos)
    {
        oil.transform.position = pos;
        // The int max is exclusive, so this emits 7 to 15 particles; the other two emit 3 to 6.
        oil.Emit(Random.Range(7, 16));
    }
    public void EmitWrenches(Vector3 pos)
    {
        wrenches.transform.position = pos;
        wrenches.Emit(Random.Range(3, 7));
    }
    public void EmitCrates(Vector3 pos)
    {
        crates.transform.position = pos;
        crates.Emit(Random.Range(3, 7));
    }
}
