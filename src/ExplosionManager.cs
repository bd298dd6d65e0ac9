/*
 * Plays a sparks or explosion effect by moving one shared particle system to the requested place
 * and emitting ten particles from it, so every call reuses the same two systems.
 */
using UnityEngine;

public class ExplosionManager : MonoBehaviour
{
    public static ExplosionManager singleton;

    public ParticleSystem sparks;

    public ParticleSystem explosion;

    private void Awake()
    {
        singleton = this;
    }

    public void CreateExplosion(ExplosionType type, Vector3 position)
    {
        CreateExplosion(type, position, 0);
    }
    /// <summary>
    /// Any other ExplosionType reaches the default case and emits nothing; the shorter overload
    /// passes a y rotation of 0.
    /// </summary>
    public void CreateExplosion(ExplosionType type, Vector3 position, float yRotation)
    {
        switch (type)
        {
            case ExplosionType.SPARKS:
                sparks.transform.position = position;
                sparks.transform.rotation = Quaternion.Euler(0, yRotation, 0);
                sparks.Emit(10);
                break;
            case ExplosionType.EXPLOSION:
                explosion.transform.position = position;
                explosion.transform.rotation = Quaternion.Euler(0, yRotation, 0);
                explosion.Emit(10);
                break;
            default:
                break;
        }
    }


}
