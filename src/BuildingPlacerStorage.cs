using System.Collections;
using UnityEngine;

/// <summary>
/// Lookup tables keyed by lowercased prefab name, so names are matched case-insensitively.
/// </summary>
public class BuildingPlacerStorage : MonoBehaviour
{
    public Building[] buildings;

    private Hashtable buildingCostTable;
    private Hashtable buildingIndexTable;

    private Hashtable buildingRadiusTable;
    private Hashtable buildingMustBeOnCoastTable;

    // Use this for initialization
	void Start () {
        buildingCostTable = new Hashtable ();
        buildingIndexTable = new Hashtable ();
        buildingRadiusTable = new Hashtable ();
        buildingMustBeOnCoastTable = new Hashtable();

        int buildingCount = buildings.Length;

        // Hashtable.Add throws on a duplicate key, so two prefab names that differ only in case
        // stop Start partway.
        for (int i = 0; i < buildingCount; i++) {
            buildingCostTable.Add (buildings [i].prefab.name.ToLower (), buildings [i].cost);
            // Index into buildings; the selection wheel shows this building as option index + 1,
            // since option 0 is "Select".
            buildingIndexTable.Add (buildings [i].prefab.name.ToLower (), i);
            buildingRadiusTable.Add (buildings [i].prefab.name.ToLower (), buildings [i].radius);
            buildingMustBeOnCoastTable.Add(buildings[i].prefab.name.ToLower(), buildings[i].mustBeOnCoast);
        }
    }

    public int GetBuildingCost(string buildingName) {
        // An unknown name returns null from the indexer, and unboxing null to int throws.
        return (int)buildingCostTable [buildingName.ToLower()];
    }

    public float GetBuildingRadius(string buildingName) {
        // Only logs the missing name; the unboxing on the next line still throws for it.
        if(!buildingRadiusTable.ContainsKey(buildingName.ToLower())) {
            Debug.LogError("Buildings doesn't contain an entry for " + buildingName, gameObject);
        }
        return (float)buildingRadiusTable[buildingName.ToLower()];
    }

    public int GetBuildingIndex(string buildingName) {
        return (int)buildingIndexTable [buildingName.ToLower ()];
    }

    public bool GetBuildingMustBeOnCoast(string buildingName) {
        return (bool)buildingMustBeOnCoastTable[buildingName.ToLower()];
    }


    [System.Serializable]
    public struct Building {
        public Transform prefab; // the building prefab that will be placed into the world
        public Transform modelPrefab; // the model that will be spawned and fallow the mouse cursor , subsequently turned into prefab building if successfully placed

        public int cost; // how much this building cost when player places it into the world

        public bool lineDraw; // protective wall is drawn as a line of segments while the player drags

        public bool enabled; // active in building selection

        public float iconScale; // size of the model in radial selection
        public bool mustBeOnCoast;
        public float radius;
    }
}
