/*
 * Scrolls a ring of ground tiles toward the camera and refills each tile with obstacles, doodads,
 * crates and pickups as it wraps to the front. Each frame, Update moves all tiles back by
 * moveSpeed and warps one tile that has passed z -100 to just beyond the furthest tile. It then
 * clears that tile, retextures it from AltObstacleManager and picks new content. Content depends
 * on playerPlaying and inTutorial: idle and tutorial tiles get only the plain fill, while play
 * adds timed crate blocks, rare blocks, prefab chunks or random obstacles, plus fuel and repair
 * pickups. ResetGame lays the tiles out and restarts the timers.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class GroundManager : MonoBehaviour {
	public Tile[] groundTiles;
	public float tileSizeZ;
	public float moveSpeed;
	public bool gameRunning = true;
	public float randObsMinX;
	public float randObsMaxX;
	public Tile tileToWarp;
	public Tile furthestTile;
	public Tile currentTile;

	public static GroundManager singleton;

	public bool playerPlaying;

	public bool inTutorial = false;

	public FuelCrate lowCrate;

	public GameObject fuelCan;
	public GameObject doubleFuelCan;
	public GameObject repairObj;

	public int createCount;
	public float crateSpawnTimer;
	public int groundTextureIndex = 0;
	/// <summary>
	/// Warps left before the colour set is rerolled; counts down once per warped tile.
	/// </summary>
	public int tilesTillTextureSwap;

	public Transform highScoreBar;

	[Tooltip("This controls the likleyhood that it will create a random tile or choose a prefab chunk, set to 0.0 for random and 1.0 for chunks")]
	[Range(0.0f,1.0f)]
	public float randomControl;
	/// <summary>
	/// Warps left before a rare prefab block; counts down only while the player plays outside the
	/// tutorial.
	/// </summary>
	private int rareBlockTimer;

	bool showingHighScoreBar = false;

	public bool useDoubleCans = false;
	public Button doubleFuelButton;
	public GameObject blocker;

	public AltObstacleManager altObsManager;

	void Start () {
		singleton = this;

		groundTiles = GetComponentsInChildren<Tile>();
		tilesTillTextureSwap = 20;

		// ResetGame needs groundTiles filled above, and it draws content from altObsManager, whose
		// set was picked in its Awake.
		ResetGame ();
		showingHighScoreBar = false;
		highScoreBar.gameObject.SetActive (false);
	} 

	public void IsInTutorial(bool inTut)
	{
		inTutorial = inTut;
	}

	void Update () {
		if (gameRunning)
		{
			tileToWarp = null;
			furthestTile = null;

			// tileToWarp ends as the last tile in array order past the threshold, so at most one
			// tile wraps per frame; furthestTile is measured after each tile's move.
			foreach (Tile tile in groundTiles) {
				tile.rb.MovePosition(tile.rb.position += transform.forward * -moveSpeed * Time.deltaTime);

				if (tile.rb.position.z < -100)
				{
					tileToWarp = tile;
				}
				if (furthestTile == null) {
					furthestTile = tile;
				} else if (furthestTile.rb.position.z < tile.rb.position.z) {
					furthestTile = tile;
				}
			}

			if (tileToWarp != null) {
				// Placing it one tileSizeZ ahead of the furthest tile keeps the ring gapless:
				// furthest at z 80 with tileSizeZ 20 puts it at z 100.
				tileToWarp.rb.position = furthestTile.rb.position + transform.forward * tileSizeZ;
					
				tileToWarp.ClearObstacles();

				tilesTillTextureSwap--;
				// Int Random.Range(15,30) gives 15 to 29 warps until the next reroll.
				if(tilesTillTextureSwap < 1)
				{
					altObsManager.RandomiseSet();
					tilesTillTextureSwap = UnityEngine.Random.Range(15,30);
				}

				tileToWarp.AssignNewTexture(altObsManager.GetCurrentTexture());

				if(playerPlaying && !inTutorial)
				{
					rareBlockTimer--;

					// The crate timer is in seconds and drains in Update, so crates come later
					// each time: createCount 1 gives 60 s, after the first crate createCount 2
					// gives 120 s, then 180 s.
					if(crateSpawnTimer < 0)
					{
						tileToWarp.CreatePrefabChunk(altObsManager.GetCratePrefabBlock());
						createCount += 1;
						crateSpawnTimer = 60.0f * createCount;
						CreateRandomTileContent(tileToWarp,0,0,0,1);
					}
					else if(rareBlockTimer < 1)
					{
						rareBlockTimer = UnityEngine.Random.Range(10,20);
						tileToWarp.CreatePrefabChunk(altObsManager.GetRarePrefabBlock());
					}
					else
					{
						// randomControl is the chance of a prefab chunk: at 0.3, about 30% of
						// ordinary warps get a chunk and the rest get 3 to 5 random small
						// obstacles.
						if(UnityEngine.Random.value < randomControl)
						{
							CreatePrefabChunk(tileToWarp);
						}
						else
						{ 
							CreateRandomTileContent(tileToWarp,3,6,0,1);
						}
					}

					CreateFuelCans(tileToWarp);
				}
				else
				{
					CreateRandomTileContent(tileToWarp,0,0,0,1);
				}
			}

			// The crate timer runs only during real play, so idle and tutorial time doesn't bring
			// the next crate nearer.
			if(playerPlaying && !inTutorial)
			{
				crateSpawnTimer -= Time.deltaTime;
			}

			if(showingHighScoreBar)
			{
				highScoreBar.position += transform.forward * -moveSpeed * Time.deltaTime;
				if(highScoreBar.position.z < -40)
				{
					highScoreBar.gameObject.SetActive(false);
				}
			}
		}
	}

	public void SpawnTutorialFuel()
	{
		// All five cans go on furthestTile, so Update must have run at least once to set it.
		for(int i = 0; i < 5; i++)
		{
			furthestTile.CreatedDoodad(fuelCan);
		}
	}

	public void SpawnTutorialCrate()
	{
		furthestTile.CreatePrefabChunk(AltObstacleManager.singleton.GetCratePrefabBlock());
		createCount += 1;
		crateSpawnTimer = 60.0f * createCount;
		// Same crate step as in Update, except this tile gets 4 to 7 doodads.
		CreateRandomTileContent(furthestTile,0,0,4,8);
	}

	public void EndGame()
	{
		gameRunning = false;
		showingHighScoreBar = false;
		highScoreBar.gameObject.SetActive (false);
	}

	public Vector3 AvoidObjects(Vehicle vehicle)
	{
		return Vector3.zero;
	}

	public void BeginPlaying()
	{
		if (!playerPlaying) {
			playerPlaying = true;
			EnemyManager.singleton.StartCreatingEnemies ();
		}
	}

	public void ResetGame()
	{
		createCount = 1;
		crateSpawnTimer = 60.0f;
		playerPlaying = false;
		gameRunning = true;
		Vector3 newPos = new Vector3 ();

		for (int i = 0; i < groundTiles.Length; i++) {
			// Tiles start three lengths behind the origin: with tileSizeZ 20, tile 0 sits at z -60
			// and tile 5 at z 40.
			newPos.z = i * tileSizeZ - 3 * tileSizeZ;
			groundTiles [i].rb.MovePosition(newPos);
			groundTiles [i].ClearObstacles ();

			CreateRandomTileContent(groundTiles [i],0,0,4,8);
		}

		rareBlockTimer = UnityEngine.Random.Range(10,20);
		tilesTillTextureSwap = 20;
	}

	public void ContinueGame()
	{
		playerPlaying = true;
		gameRunning = true;
	}

	/// <summary>
	/// Both max bounds are exclusive: (3,6,0,1) gives 3 to 5 small obstacles and no doodads, and
	/// (0,0,4,8) gives no obstacles and 4 to 7 doodads.
	/// </summary>
	void CreateRandomTileContent(Tile tile, int minObs, int maxObs, int minDoodad, int maxDoodad)
	{
		int value = UnityEngine.Random.Range(minObs,maxObs);

		for(int i = 0; i < value; i++)
		{
			tile.CreateObstacle(altObsManager.GetSmallObs());
		}

		value = UnityEngine.Random.Range(minDoodad,maxDoodad);

		for(int i = 0; i < value; i++)
		{
			tile.CreatedDoodad(altObsManager.GetDoodad());
		}
	}

	void CreatePrefabChunk(Tile tile)
	{
		tile.CreatePrefabChunk(altObsManager.GetPrefabBlock());
		// Adds 0 to 2 doodads around the chunk.
		var value = UnityEngine.Random.Range(0,3);
		for(int i = 0; i < value; i++)
		{
			tile.CreatedDoodad(altObsManager.GetDoodad());
		}
	}

	void CreateFuelCans(Tile tile)
	{
			// Adds 0 to 2 cans per tile, each a double can while useDoubleCans is on.
			var value = UnityEngine.Random.Range(0,3);
			for(int i = 0; i < value; i++)
			{
				if(useDoubleCans)
				{
					tile.CreatedDoodad(doubleFuelCan);
				}
				else
				{
			 		tile.CreatedDoodad(fuelCan);
				}
			}

		// A repair pickup has a one-in-two chance, and only while the player car is below its
		// starting hp.
		if(PlayerManager.singleton.playerCar.hp < PlayerManager.singleton.playerCar.startHP && (UnityEngine.Random.Range(0,2) == 1))
		{
			tile.CreatedDoodad(repairObj);
		}
	}

	public void StartHighScoreBar(float seconds)
	{
		if (playerPlaying) {
			// Placed moveSpeed*seconds along forward and moving back at the tiles' speed, the bar
			// reaches the origin after the given seconds: speed 20 and 5 s start it 100 units out.
			highScoreBar.position = transform.forward * moveSpeed * seconds;
			showingHighScoreBar = true;
			highScoreBar.gameObject.SetActive (true);
		}
	}

	public void EnableDoubleFuel()
	{
		// Making the button non-interactable stops a second activation; DisableDoubleFuel makes it
		// interactable again but leaves blocker hidden.
		useDoubleCans = true;
		blocker.SetActive(false);
		doubleFuelButton.interactable = false;
	}

	public void DisableDoubleFuel()
	{
		useDoubleCans = false;
		doubleFuelButton.interactable = true;
	}

	public void ChangeTextureOnAllTiles()
	{
		foreach (Tile tile in groundTiles)
		{
			// ChangeTerrain calls this right after picking the new set, so every tile takes the
			// new texture at once instead of only on its next warp.
			tile.AssignNewTexture(altObsManager.currentCollection.currentSet.texture);
		}
	}
}
