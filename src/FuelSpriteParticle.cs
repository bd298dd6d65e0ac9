/*
 * Keeps a pool of fuel sprites. EmitSprites takes them from the front of the list and sends them
 * toward the target; each returning sprite is appended to the list and plays the source's clip
 * once.
 */
using System.Collections.Generic;
using UnityEngine;

public class FuelSpriteParticle : MonoBehaviour
{
    public static FuelSpriteParticle singleton;

    public List<FuelSprite> particles;

    public Transform target;

    private AudioSource source;

    private void Awake()
    {
        singleton = this;
    }

    void Start()
    {
        source = GetComponent<AudioSource>();

        foreach (FuelSprite p in particles)
        {
            p.Init(this);
        }
    }

    public void EmitSprites(int count, Vector3 pos)
    {
        // count must not exceed the number of sprites left in the pool, since particles[0] is read
        // on each pass.
        for (int i = 0; i < count; ++i)
        {
            FuelSprite p = particles[0];
            particles.RemoveAt(0);
            p.Emit(pos, target.position);
        }
    }

    public void ReturnSprite(FuelSprite sprite)
    {
        particles.Add(sprite);
        source.PlayOneShot(source.clip);
    }

}
