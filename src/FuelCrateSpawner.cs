using UnityEngine;

public class FuelCrateSpawner : MonoBehaviour
{
    public FuelCrate crate;
    public GameObject go;
    public Vector3 localpos;

    // Start is called before the first frame update
    void Start()
    {
        Debug.Log("spawning crate");
        // A crate assigned in the inspector is reused; otherwise one is spawned from the prefab.
        if (go == null)
        {
            go = Instantiate(crate.gameObject, transform.position, transform.rotation) as GameObject;
        }
        go.transform.parent = transform;
        // The child's offset from the spawner is localpos, as set in the inspector.
        go.transform.localPosition = localpos;
    }
}
