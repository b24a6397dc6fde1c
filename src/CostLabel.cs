using UnityEngine;
using UnityEngine.UI;

public class CostLabel : MonoBehaviour
{
    public string itemName;
    private BuildingPlacerStorage buildingCosts;

    // Start is called before the first frame update
    void Start()
    {
        buildingCosts = FindObjectOfType<BuildingPlacerStorage>();
        // Case-insensitive lookup that needs BuildingPlacerStorage.Start to have run and itemName
        // to be listed.
        GetComponent<Text>().text = "" + buildingCosts.GetBuildingCost(itemName);
    }
}
