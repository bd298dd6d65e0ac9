/*
 * Swaps itself for one prefab instance at its own position, under the same parent, using the
 * prefab's rotation.
 */
using UnityEngine;

public class PrefabSpawner : MonoBehaviour
{
    [Tooltip("The prefab to spawn")]
    public GameObject prefab;

    void Start()
    {
        GameObject newPrefab = Instantiate(prefab, transform.position, prefab.transform.rotation) as GameObject;
        newPrefab.transform.parent = transform.parent;
        // Only the spawner object is removed; the new instance stays in the scene.
        Destroy(gameObject);
    }
}
