/*
 * Acts as a shared asset that scene components read for common references, coins, flags, bucket
 * grids, building prefabs and cached nav paths. ResourceControllerScriptableObjectSpawner fills it
 * on each scene load: MyAwake resets per-session spawn flags, scene references are pushed in,
 * Start finds the global managers and sets coins to 250, and OnGenerateMapComplete collects the
 * flags that NearestFlag scans. As an asset, its fields live on between scenes in one session
 * until these calls overwrite them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "ResourceController", menuName = "ScriptableObjects/ResourceControllerScriptableObject", order = 1)]
public class ResourceControllerScriptableObject : ScriptableObject {
	[Header("CHEAT CODES")]
	[Space(10)]
	public bool spawnInstantly;


    [Header("GLOBAL VARS")]
	[Space(0)]
	public int VRCoins = 0;
	[Header("GLOBAL VARS")]
	[Space(0)]
	public int PCCoins = 0;
	[Header("GLOBAL VARS")]
	[Space(0)]
	public int AICoins = 0;
	public int[] teamCoins;
	
	
	public Material[] teamMaterial;
	public StratPlayerList stratPlayerList;
	
	public GameObject gameOverScreenPC;
	public GameObject gameOverScreenVR;
	public TeamStats teamStats;
	
	public Text PCCoinsText;
	public TextMesh SteamVRCoinsTextMesh;
	public TextMesh OVRCoinsTextMesh;
	public Text pcPopulationLabel;
	public Text vrPopulationLabel;
	
	string gameOverScreen;

	//post initialized
	public AudioManager audioManager;
	public GameSettings gameSettings;
	List<FlagController> flags;
	public GlobalUnitController globalUnitController;
	public BuildingPlacerStorage buildingPlacerStorage;
	public GlobalUnitSpawner globalUnitSpawner;
	public GameOverChecker gameOverChecker;
	public string chosenMapSceneName;
	public int spawnedPlayers;
	public Transform floatingTextPrefab;

	private BucketGrid _unitBucketGrid;
	private string _unitBucketGridName;
	private BucketGrid _flagBucketGrid;
	private string _flagBucketGridName;
	
	private BucketGrid _tileBucketGrid;
	private string _tileBucketGridName;
	
	private BucketGrid _fogBucketGrid;
	private string _fogBucketGridName;
	
	public List<NavMeshPath> navMeshPaths;
	
	public bool spawnedVrPlayer;
	public bool spawnedPcPlayer;
	public bool spawnedAiPlayer;
	public Transform spawnedVrPlayerT;
	public Transform spawnedAiPlayerT;
	public Transform spawnedPcPlayerT;
	public bool pcPlayerEnabled;
	public bool vrPlayerEnabled;
	public bool aiPlayerEnabled;


	// Create a setter and getter to have a backing
	// field so that the Serializer doesn't try to
	// serialize the bucket grid.
	public BucketGrid unitBucketGrid {
		get {
			return _unitBucketGrid;
		}
		// The setter reads value.gameObject without a null check, so only a non-null grid may be
		// assigned; the same holds for flagBucketGrid and fogBucketGrid.
		set {
			_unitBucketGrid = value;
			_unitBucketGridName = _unitBucketGrid.gameObject.name;
		}
	}
	
	public void CreateFloatingText(string floatingText, Color color, Vector3 position, StratPlayer stratPlayer) {
		FloatingText.CreateFloatingText(floatingTextPrefab, floatingText, color, position, stratPlayer);
	}

	public BucketGrid flagBucketGrid {
		get {
			return _flagBucketGrid;
		}
		set { 
			_flagBucketGrid = value;
			_flagBucketGridName = _flagBucketGrid.gameObject.name;
		}
	}
	
	public BucketGrid tileBucketGrid {
		get {
			return _tileBucketGrid;
		}
		set {
			_tileBucketGrid = value;
			// Null is accepted here but logged as an error.
			if (_tileBucketGrid != null) {
				_tileBucketGridName = _tileBucketGrid.gameObject.name;
			} else {
				Debug.LogError("Tile BucketGrid not set!" +
				               "Make sure it is assigned in ResourceControllerScriptableObjectSpawner in the inspector.");
			}
		}
	}
	
	public BucketGrid fogBucketGrid {
		get {
			return _fogBucketGrid;
		}
		set {
			_fogBucketGrid = value;
			_fogBucketGridName = _fogBucketGrid.gameObject.name;
		}
	}

	/// <summary>
	/// Names must match exactly; anything else logs an error and returns null.
	/// </summary>
	public BucketGrid GetBucketgridByName(string name) {
		switch (name) {
			case "UnitBucketGrid":
				return unitBucketGrid;
			case "FlagBucketGrid":
				return flagBucketGrid;
			case "TileBucketGrid":
				return tileBucketGrid;
			case "FogBucketGrid":
				return fogBucketGrid;
		}

		Debug.LogError("Unhandled bucketgrid name: " + name);
		return null;
	}
	
	public NavMeshPath GetAlreadyComputedPath(Vector3 startPoint, Vector3 endPoint) {
		var count = navMeshPaths.Count;
		// Returns the first stored path, in insertion order, whose first corner lies within 1 unit
		// of startPoint and whose last corner lies within 1 unit of endPoint; each stored path
		// needs at least one corner.
		for (int i = 0; i < count; i++) {
			int cornersCount = navMeshPaths[i].corners.Length;
			if (Vector3.Distance(startPoint, navMeshPaths[i].corners[0]) < 1f && 
			    Vector3.Distance(endPoint, navMeshPaths[i].corners[cornersCount - 1]) < 1f) {
				return navMeshPaths[i];
			}
		}

		return null;
	}

	public void AddNavMeshPath(NavMeshPath navMeshPath) {
		navMeshPaths.Add(navMeshPath);
	}

	public Material GetTeamMaterial(int teamID) {
		// teamID is used directly as the array index, so it must be within teamMaterial's bounds.
		return teamMaterial[teamID];
	}

	public FlagController NearestFlag(Vector3 point) {
		FlagController nearest = null;
		float nearestDistance = float.MaxValue;
		// flags is created by FindFlags, so OnGenerateMapComplete must run first; null entries are
		// skipped, and with no usable flag the result is null.
		foreach (FlagController flag in flags) {
			if (flag == null) {
				continue;
			}
			var distance = Vector3.Distance(flag.transform.position, point);
			if (distance < nearestDistance) {
				nearestDistance = distance;
				nearest = flag;
			}
		}

		return nearest;
	}

	public void MyAwake() {
		stratPlayerList = GameObject.FindObjectOfType<StratPlayerList>();
		spawnedPlayers = 0;
		spawnedVrPlayer = false;
		spawnedPcPlayer = false;
		spawnedAiPlayer = false;
		gameOverScreen = "GameOver";
		// PlayerPrefs.GetInt returns 0 for a missing key, so an unset option reads as disabled.
		pcPlayerEnabled = PlayerPrefs.GetInt("pcPlayerEnabled") == 1;
		vrPlayerEnabled = PlayerPrefs.GetInt("vrPlayerEnabled") == 1;
		aiPlayerEnabled = PlayerPrefs.GetInt("aiPlayerEnabled") == 1;
	}

	public void Start() {
		globalUnitController = GameObject.FindObjectOfType<GlobalUnitController>();
		globalUnitSpawner = GameObject.FindObjectOfType<GlobalUnitSpawner>();
		teamStats = GameObject.FindObjectOfType<TeamStats>();
		audioManager = GameObject.FindObjectOfType<AudioManager>();
		gameSettings = GameObject.FindGameObjectWithTag("GameSettings").GetComponent<GameSettings>();
		VRCoins = 250;
		PCCoins = 250;
		AICoins = 250;
	}

	public void OnGenerateMapComplete() {
		FindFlags();
	}

	void FindFlags() {
		// The list is reused and cleared on later calls, so flags added earlier through AddFlag
		// are replaced by a fresh scene scan.
		if (flags == null) {
			flags = new List<FlagController>();
		}
		flags.Clear();

		FlagController[] flgs = FindObjectsOfType<FlagController>();
		int length = flgs.Length;
		for (int i = 0; i < length; i++) {
			flags.Add(flgs[i]);
		}
	}

	public void AddFlag(FlagController flag) {
		flags.Add(flag);
	}

	public Transform GetBuildingPrefab(string prefabName) {
		int count = buildingPlacerStorage.buildings.Length;
		for (int i = 0; i < count; i++) {
			// Only the stored name is lowercased, so prefabName must already be lowercase: "hut"
			// matches a prefab named Hut, but "Hut" matches nothing. The first match wins.
			if (buildingPlacerStorage.buildings[i].prefab.name.ToLower() == prefabName) {
				return buildingPlacerStorage.buildings[i].prefab;
			}
		}

		Debug.LogError("Couldn't find prefab with name " + prefabName);
		return null;
	}

	public void onTownHallDestroy() {
	}

	public void AddCoins(Team team, int coins) {
		// Coins are kept on the StratPlayer, not in the VRCoins, PCCoins or AICoins fields.
		team.stratPlayer.coins += coins;
	}

	void updateUnitsLabel(Team team) {
		team.stratPlayer.UpdatePopulationLabels();
	}

	public void AddUnit(Team team, Transform unit) {
		// A team without a StratPlayer is ignored, with no log.
		if (team.stratPlayer != null) {
			team.stratPlayer.units.Add(unit);
			updateUnitsLabel(team);
		}
	}

	public void AddBuilding(Team team, Transform building) {
		if (team != null) {
			if (team.stratPlayer != null) {
				// A null building is logged and not added.
				if (building != null) {
					team.stratPlayer.buildings.Add(building);
				} else {
					Debug.LogError("Team is null");
				}
			} else {
				Debug.LogError("Team stratPlayer is null " + team.transform.name);
			}
		}
		else {
			Debug.LogError("Team is null");
		}
	}

	void updateVRCoinLabel() {
		if (SteamVRCoinsTextMesh != null) {
			SteamVRCoinsTextMesh.text = "" + VRCoins;
		}

		if (OVRCoinsTextMesh != null) {
			OVRCoinsTextMesh.text = "" + VRCoins;
		}
	}

	void updatePCCoinLabel() {
		PCCoinsText.text = "Coins: " + PCCoins;
	}
	
	public bool CanAfford(int costCoins, StratPlayer team) {
		// Equality is enough: 100 coins can afford a cost of 100.
		return (team.coins >= costCoins);
	}

	public int GetEnemyCount(Team team) {
		var playerCount = stratPlayerList.players.Count;
		int count = 0;
		for (int i = 0; i < playerCount; i++)
		{
			// Players are compared by reference, and every other player's units and buildings
			// count; e.g. two rivals with 5+2 and 3+0 give 10.
			if (team.stratPlayer != stratPlayerList.players[i])
			{
				count += (stratPlayerList.players[i].units.Count + stratPlayerList.players[i].buildings.Count);
			}
		}

		return count;
	}

	public bool SpawnedAllPlayers() {
		int playerCount = stratPlayerList.players.Count;
		// An empty player list returns true.
		for (int i = 0; i < playerCount; i++) {
			if (!stratPlayerList.players[i].spawned) {
				return false;
			}
		}

		return true;
	}
}
