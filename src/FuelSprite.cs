/*
 * Moves a pooled fuel sprite from where it was emitted toward a target, then hands it back to its
 * FuelSpriteParticle pool once it is within 10 units.
 */
using UnityEngine;
using UnityEngine.UI;

public class FuelSprite : MonoBehaviour
{

    private Vector3 velocity;
    private Vector3 targetPos;
    private FuelSpriteParticle manager;

    private float speed;
    public float minSpeed;
    public float maxSpeed;

    public void Init(FuelSpriteParticle nManager)
    {
        manager = nManager;
        gameObject.SetActive(false);
    }

    public void Emit(Vector3 position, Vector3 nTargetPos)
    {
        gameObject.SetActive(true);
        transform.position = position;
        targetPos = nTargetPos;
        velocity = UnityEngine.Random.onUnitSphere * 20;
        velocity.z = 0;
        speed = Random.Range(minSpeed, maxSpeed);
    }

    private void Update()
    {
        Vector3 accel = targetPos - transform.position;
        velocity += accel;
        // Each frame covers speed times deltaTime of the remaining gap. At speed 5 and 0.02 s per
        // frame, a sprite 200 units away moves 20 and ends up 180 away.
        transform.position += accel * Time.deltaTime * speed;

        if (Vector3.Distance(transform.position, targetPos) < 10)
        {
            manager.ReturnSprite(this);
            gameObject.SetActive(false);
        }
    }
}
