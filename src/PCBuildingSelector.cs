/*
 * Builds one UI button for each entry in the inherited building storage on start. Each button
 * shows a scaled copy of the building's model, its name and its cost, and clicking it passes that
 * entry's index to the PC building placer. The buttons and models go on the "PCOnly" layer, and
 * their shadows are turned off.
 */
using UnityEngine;
using UnityEngine.UI;

public class PCBuildingSelector : BuildingSelector
{
    public Transform buttonPrefab;
    public PCBuildingPlacer pcBuildingPlacer;

    protected override void Start()
    {
        // The base setup runs before the loop reads buildingPlacerStorage.
        base.Start();

        for (int i = 0; i < buildingPlacerStorage.buildings.Length; i++)
        {
            Transform buildingButton = Instantiate(buttonPrefab, transform.position, Quaternion.identity);
            buildingButton.gameObject.layer = LayerMask.NameToLayer("PCOnly");
            buildingButton.SetParent(transform);
            buildingButton.localScale = Vector3.one;
            buildingButton.localRotation = Quaternion.identity;

            // A C# for loop shares one variable across all iterations, so a lambda that captured i
            // would see its final value, Length, on every button; finalI gives each lambda its own
            // index.
            int finalI = i;
            buildingButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                SetPlacingBuilding(finalI);
            });

            Text buildingNameLabel = TransformUtils.GetChildByName("BuildingNameLabel", buildingButton).GetComponent<Text>();
            Text buildingCostLabel = TransformUtils.GetChildByName("BuildingCostLabel", buildingButton).GetComponent<Text>();

            Transform buildingModel = Instantiate(buildingPlacerStorage.buildings[i].modelPrefab, buildingButton.position, Quaternion.identity);
            buildingModel.gameObject.layer = LayerMask.NameToLayer("PCOnly");
            TransformUtils.SetLayerRecursively(buildingModel.gameObject, LayerMask.NameToLayer("PCOnly"));
            Transform modelPivot = TransformUtils.GetChildByName("BuildingModelPivot", buildingButton);
            buildingModel.parent = modelPivot;
            buildingModel.localPosition = Vector3.zero;
            // Model scale is 25 times the entry's iconScale; for example, an iconScale of 0.4
            // gives a local scale of 10 on each axis.
            buildingModel.localScale = Vector3.one * 25f * buildingPlacerStorage.buildings[i].iconScale;
            buildingModel.localRotation = Quaternion.identity;

            buildingNameLabel.text = buildingPlacerStorage.buildings[i].prefab.name;
            buildingCostLabel.text = "" + buildingPlacerStorage.buildings[i].cost;

            // The model is parented under the button's pivot, so this also returns the model's
            // renderers.
            MeshRenderer[] meshRenderers = buildingButton.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer meshRenderer in meshRenderers)
            {
                meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            }
        }
    }

    private void SetPlacingBuilding(int buildingIndex)
    {
        pcBuildingPlacer.SetPlacingBuilding(buildingIndex);
    }
}
