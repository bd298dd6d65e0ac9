/*
 * Holds two groups of ground-tile meshes with their colour sets, and hands out random obstacles,
 * doodads, prefab blocks and textures from whichever group is active. AltObstacleManager points
 * currentCollection at either defaultCollection or cityCollection. These are class instances, so
 * the pointer shares the object, and the colour set picked by RandomiseSet stays stored on that
 * collection. ChangeTerrain moves the pointer, shows only the matching meshes, picks a new set,
 * then asks GroundManager to retexture every tile. Every Get method reads
 * currentCollection.currentSet, so RandomiseSet must have run first, which Awake ensures.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class AltObstacleCollection
{
    [SerializeField]
    public List<AltColourSet> colourSets;
    public GameObject[] canyonMeshObjects;
    public AltColourSet currentSet;

    /// <summary>
    /// Toggles every mesh in canyonMeshObjects; a null entry would throw.
    /// </summary>
    public void ShowTiles(bool show)
    {
        foreach (GameObject go in canyonMeshObjects)
        {
            go.SetActive(show);
        }
    }
}

/// <summary>
/// One visual theme: a texture plus the pools that the Get methods draw from. Each list used by a
/// Get method must be non-empty, because Random.Range(0, 0) returns 0 and indexing an empty list
/// throws.
/// </summary>
[Serializable]
public class AltColourSet
{
    public Texture texture;
    public List<Obstacle> smallObs;
    public List<Obstacle> mediumObs;
    public List<Obstacle> largeObs;
    public List<GameObject> doodads;
    public List<GameObject> prefabBlocks;
    public List<GameObject> rarePrefabBlocks;
    public List<GameObject> cratePrefabBlocks;
}

/// <summary>
/// This is a variant of the ObstacleManager, which works with multiple ObstacleCollections.
/// </summary>
public class AltObstacleManager : MonoBehaviour
{
    [Tooltip("Dont add any content to this one, this is for the GroundManager to access the tile")]
    public AltObstacleCollection currentCollection;

    [SerializeField]
    private AltObstacleCollection defaultCollection;

    [SerializeField]
    private AltObstacleCollection cityCollection;

    public static AltObstacleManager singleton;

    /// <summary>
    /// Last terrain handled by ChangeTerrain; comparing against it makes repeated calls with the
    /// same terrain do nothing.
    /// </summary>
    private CarEntity.TERRAIN prevTerrain;
    void Awake()
    {
        singleton = this;
        //make sure the group of tiles we dont use arent rendered
        currentCollection = defaultCollection;
        // Picks a set here in Awake so Get calls made from other scripts' Start, such as
        // GroundManager.ResetGame, find currentSet already filled.
        RandomiseSet();
        cityCollection.ShowTiles(false);
        currentCollection.ShowTiles(true);
    }
    public Texture GetCurrentTexture()
    {
        return currentCollection.currentSet.texture;
    }

    public GameObject GetCratePrefabBlock()
    {
        // Random.Range with int bounds excludes the max, so with 4 crate blocks it yields an index
        // from 0 to 3; the other Get methods work the same way.
        return currentCollection.currentSet.cratePrefabBlocks[UnityEngine.Random.Range(0, currentCollection.currentSet.cratePrefabBlocks.Count)];
    }

    public GameObject GetRarePrefabBlock()
    {
        return currentCollection.currentSet.rarePrefabBlocks[UnityEngine.Random.Range(0, currentCollection.currentSet.rarePrefabBlocks.Count)];
    }

    public GameObject GetPrefabBlock()
    {
        return currentCollection.currentSet.prefabBlocks[UnityEngine.Random.Range(0, currentCollection.currentSet.prefabBlocks.Count)];
    }

    public GameObject GetDoodad()
    {
        return currentCollection.currentSet.doodads[UnityEngine.Random.Range(0, currentCollection.currentSet.doodads.Count)];
    }

    public Obstacle GetSmallObs()
    {
        return currentCollection.currentSet.smallObs[UnityEngine.Random.Range(0, currentCollection.currentSet.smallObs.Count)];
    }

    public Obstacle GetMediumObs()
    {
        return currentCollection.currentSet.mediumObs[UnityEngine.Random.Range(0, currentCollection.currentSet.mediumObs.Count)];
    }

    public Obstacle GetLargeObs()
    {
        return currentCollection.currentSet.largeObs[UnityEngine.Random.Range(0, currentCollection.currentSet.largeObs.Count)];
    }

    public void RandomiseSet()
    {
        // Overwrites currentSet on the object currentCollection refers to, so the default and city
        // collections each keep their own last pick.
        currentCollection.currentSet = currentCollection.colourSets[UnityEngine.Random.Range(0, currentCollection.colourSets.Count)];
    }

    public void ChangeTerrain(CarEntity.TERRAIN nterrain)
    {
        //if the prev terrain was not the same
        if (prevTerrain != nterrain)
        {
            prevTerrain = nterrain;
            //if we need to swap
            if (prevTerrain == CarEntity.TERRAIN.CITY)
            {
                // The outgoing collection is hidden before the pointer moves, otherwise its meshes
                // would stay rendered alongside the city ones.
                cityCollection.ShowTiles(true);
                currentCollection.ShowTiles(false);
                currentCollection = cityCollection;
            }
            else
            {
                cityCollection.ShowTiles(false);
                currentCollection = defaultCollection;
                currentCollection.ShowTiles(true);
            }

            // Must follow the pointer swap so the new set comes from the new collection's
            // colourSets; the retexture below reads that set.
            RandomiseSet();
            GroundManager.singleton.ChangeTextureOnAllTiles();
        }
    }
}
