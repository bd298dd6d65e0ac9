/*
 * Drives a rigidbody with WASD at 5 units per second and records the horizontal angle to whatever
 * it hits.
 */
using UnityEngine;

public class CollisionTester : MonoBehaviour
{
    // Start is called before the first frame update

    public float angle;
    Vector3 inputVec;
    Vector2 v2;
    Rigidbody rb;
    void Start()
    {
        inputVec = new Vector3();
        v2 = new Vector2();
        rb = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.A))
        {
            inputVec.x = -5.0f;
        }
        else if (Input.GetKey(KeyCode.D))
        {
            inputVec.x = 5.0f;
        }
        else
        {
            inputVec.x = 0;
        }

        if (Input.GetKey(KeyCode.W))
        {
            inputVec.z = 5.0f;
        }
        else if (Input.GetKey(KeyCode.S))
        {            
            inputVec.z = -5.0f;
        }
        else
        {
            inputVec.z = 0;
        }

        // Velocity is overwritten every frame with y left at 0. A takes priority over D, and W
        // over S, when both keys of a pair are held.
        rb.velocity = inputVec;
    }

    private void OnCollisionEnter(Collision col)
    {
        v2.x = col.transform.position.x - transform.position.x;
        v2.y = col.transform.position.z - transform.position.z;
        v2.Normalize();

        // The angle is unsigned, from 0 to 180, measured from +z on the XZ plane. A body directly
        // to the right gives the direction (1, 0) and an angle of 90.
        angle = Vector2.Angle(Vector2.up, v2);
    }
}
