/*
 * Writes the cost of buildingPrefab into this object's TextMesh once at start, looked up by prefab
 * name in the first BuildingPlacerStorage found in the scene.
 */
using UnityEngine;

public class BuildingCostLabel : MonoBehaviour
{
    public Transform buildingPrefab;
    private BuildingPlacerStorage buildingPlacerStorage;

    private TextMesh textMesh;
    // Start is called before the first frame update
    void Start()
    {
        buildingPlacerStorage = FindObjectOfType<BuildingPlacerStorage>();
        textMesh = GetComponent<TextMesh>();
        textMesh.text = "" + buildingPlacerStorage.GetBuildingCost(buildingPrefab.name);
    }
}
