/*
 * Represents one track tile that spawns obstacles, decorative doodads and whole prefab chunks as
 * its own children, so they move with it. It records what it spawns so ClearObstacles can destroy
 * it all before the tile is reused. The lists are created on first use. Start caches each
 * renderer's material so AssignNewTexture can retexture the tile.
 */
using UnityEngine;
using System.Collections.Generic;


public class Tile : MonoBehaviour 
{
	public Rigidbody rb;

	private List<Obstacle> obstacles;
	private List<GameObject> doodads;

	public float tileLength;
	public float obsSpawnX;

	public Renderer[] rens;
	public Material[] mats;

	void Awake()
	{
		this.rb = GetComponent<Rigidbody>();
	}

	void Start()
	{
		this.rens = GetComponentsInChildren<Renderer>();

		if (this.rens.Length > 0)
		{
			this.mats = new Material[this.rens.Length];
			for (int i = 0; i < this.rens.Length; ++i)
			{
				// Renderer.material gives this renderer its own material instance, so later
				// texture changes affect this tile only.
				this.mats[i] = this.rens[i].material;
			}
		}
	}

	/// <summary>
	/// Either list may still be null if nothing of that kind was spawned; both are emptied so the
	/// tile can be filled again.
	/// </summary>
	public void ClearObstacles()
	{
		if(obstacles != null)
		{
			foreach(Obstacle o in obstacles)
			{
				Destroy(o.gameObject);
			}
			
			obstacles.Clear ();
		}
		
		if(doodads != null)
		{
			foreach(GameObject g in doodads)
			{
				Destroy(g);
			}
			
			doodads.Clear ();
		}
	}

	/// <summary>
	/// Places a copy at a random X in [-obsSpawnX, obsSpawnX] and Z in [0, tileLength] from the
	/// tile origin; with 5 and 20 that spans a 10-by-20 area.
	/// </summary>
	public void CreateObstacle(Obstacle obs)
	{
		Vector3 pos = new Vector3();
		
		pos.x = Random.Range(-obsSpawnX, obsSpawnX);
		pos.z = Random.Range(0, tileLength);
		pos += transform.position;
		GameObject go = Instantiate(obs.gameObject, pos, obs.transform.rotation) as GameObject;
		go.transform.SetParent(transform);
		
		if(this.obstacles == null)
		{
			this.obstacles = new List<Obstacle>();
		}
		
		this.obstacles.Add(go.GetComponent<Obstacle>());
	}

	public void CreatedDoodad(GameObject doodad)
	{
		Vector3 pos = new Vector3();
		pos.x = Random.Range(-this.obsSpawnX, this.obsSpawnX);
		pos.z = Random.Range(0, this.tileLength);
		pos += transform.position;
		// The prefab's own position is added as an offset, and each doodad gets a random yaw.
		GameObject go = Instantiate(doodad, pos + doodad.transform.position, Quaternion.Euler(0, Random.Range(0, 360.0f), 0)) as GameObject;
		go.transform.SetParent(transform);
		
		if(this.doodads == null)
		{
			this.doodads = new List<GameObject>();
		}
		
		this.doodads.Add(go);
	}

	public void CreatePrefabChunk(GameObject chunk)
	{
		GameObject go = Instantiate(chunk, transform.position, Quaternion.identity) as GameObject;
		go.transform.SetParent(transform);

		if(this.doodads == null)
		{
			this.doodads = new List<GameObject>();
		}

		this.doodads.Add(go);

		if(this.obstacles == null)
		{
			this.obstacles = new List<Obstacle>();
		}

		// A chunk is recorded as a doodad for cleanup, while its Obstacle children are also listed
		// so GetObstacleArray reports them.
		this.obstacles.AddRange(go.GetComponentsInChildren<Obstacle>());
	}

	public Obstacle[] GetObstacleArray()
	{
		if(this.obstacles == null)
		{
			this.obstacles = new List<Obstacle>();
		}

		// Returns a copy, empty when nothing was spawned.
		return this.obstacles.ToArray();
	}

	/// <summary>
	/// mats is filled in Start, so this needs Start to have run.
	/// </summary>
	public void AssignNewTexture(Texture texture)
	{
		for(int i = 0; i < this.mats.Length; ++i)
		{
			this.mats[i].mainTexture = texture;
		}
	}
}
