/*
 * Scene-side bridge that fills the shared ResourceControllerScriptableObject asset on load. Awake
 * resets it with MyAwake and pushes in inspector references plus a new, empty nav-path cache, and
 * Start forwards to the asset's Start. Fixed maps collect flags at once, while procedural maps
 * wait for OnGenerateMapComplete to be called after generation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResourceControllerScriptableObjectSpawner : MonoBehaviour {

	public Text pcPopulationLabel;
	public Text vrPopulationLabel;

	public Transform VRTownHall;
	public Transform PCTownHall;
	public Transform AITownHall;
	public GameObject gameOverScreenPC;
	public GameObject gameOverScreenVR;
	public TeamStats teamStats;
	
	public TextMesh SteamVRCoinsTextMesh;
	public TextMesh OVRCoinsTextMesh;
	public Text PCCoinsText;
	public ResourceControllerScriptableObject resourceController;

	public bool isProceduralMap;
	
	public BucketGrid unitBucketGrid;
	public BucketGrid flagBucketGrid;
	public BucketGrid tileBucketGrid;
	public BucketGrid fogBucketGrid;

	public List<UnityEngine.AI.NavMeshPath> navMeshPaths;

	public List<Material> teamMaterials;
	public BuildingPlacerStorage buildingPlacerStorage;
	public GameOverChecker gameOverChecker;

	void Awake() {
		// MyAwake runs first so its resets happen before the references below are assigned.
		resourceController.MyAwake();

		resourceController.pcPopulationLabel = pcPopulationLabel;
		resourceController.vrPopulationLabel = vrPopulationLabel;
		resourceController.SteamVRCoinsTextMesh = SteamVRCoinsTextMesh;
		resourceController.OVRCoinsTextMesh = OVRCoinsTextMesh;
		resourceController.PCCoinsText = PCCoinsText;
		resourceController.gameOverScreenPC = gameOverScreenPC;
		resourceController.gameOverScreenVR = gameOverScreenVR;
		resourceController.buildingPlacerStorage = buildingPlacerStorage;

		// A new list on each load, so cached paths from an earlier scene are not reused.
		navMeshPaths = new List<UnityEngine.AI.NavMeshPath>();
		resourceController.navMeshPaths = navMeshPaths;

		resourceController.gameOverChecker = gameOverChecker;
		resourceController.teamStats = teamStats;
		if (unitBucketGrid == null) {
			// Unassigned grids are looked up by object name; the named object must exist with a
			// BucketGrid, since the asset's setter needs a non-null grid.
			unitBucketGrid = GameObject.Find("UnitBucketGrid").GetComponent<BucketGrid>();
		}

		if (flagBucketGrid == null) {
			flagBucketGrid = GameObject.Find("FlagBucketGrid").GetComponent<BucketGrid>();
		}

		resourceController.unitBucketGrid = unitBucketGrid;
		resourceController.flagBucketGrid = flagBucketGrid;
		resourceController.tileBucketGrid = tileBucketGrid;
		resourceController.fogBucketGrid = fogBucketGrid;
		if (!isProceduralMap) {
			resourceController.OnGenerateMapComplete();
		}
	}

	void Start() {
		resourceController.Start();
	}

	public void OnGenerateMapComplete() {
		resourceController.OnGenerateMapComplete();
	}
}
