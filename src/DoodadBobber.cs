using UnityEngine;

public class DoodadBobber : MonoBehaviour
{
    // Start is called before the first frame update
    private Vector3 localPos;
    private float initYPos;

    void Start()
    {
        localPos = new Vector3();
        initYPos = transform.localPosition.y;
        transform.rotation = Quaternion.identity;
    }

    // Update is called once per frame
    void Update()
    {
        // Yaw swings between -45 and +45 degrees. Height runs from initYPos to initYPos + 1 and
        // back, because (1 - cos) / 2 spans 0 to 1. Local x and z are held at 0.
        transform.localRotation = Quaternion.Euler(0, Mathf.Sin(Time.time * 2f) * 45f, 0);
        localPos.y = ((1.0f - Mathf.Cos(Time.time * 3)) / 2) + initYPos;
        transform.localPosition = localPos;
    }
}
