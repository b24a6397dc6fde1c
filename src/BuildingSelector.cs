/*
 * Base class for a radial building menu whose layout comes from overridden position, rotation and
 * scale methods. Start reads the building list from the resource controller's storage and must run
 * before InstantiateLabels or InstantiateBuildingModels, which depend on optionsCount and
 * selectObject. Those two methods create one name label, one cost label and one model per option.
 * Option 0 is a "Select" entry, and options 1 to n mirror storage buildings 0 to n-1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuildingSelector : MonoBehaviour {


    public ResourceControllerScriptableObject resourceControllerScriptableObject;
    public BuildingPlacerStorage buildingPlacerStorage;


    public Transform labelPrefab;
    /// <summary>
    /// Models for each option, in option order; index 0 is the first child of this transform.
    /// </summary>
    protected List<Transform> selectObject;
    protected int buildingsCount;
    protected int optionsCount;

    private Transform[] nameLabel;
    private Transform[] costLabel;


	// Use this for initialization
	protected virtual void Start () {

        buildingPlacerStorage = resourceControllerScriptableObject.buildingPlacerStorage;


        buildingsCount = buildingPlacerStorage.buildings.Length;
        // The extra option is the "Select" entry at index 0.
        optionsCount = buildingsCount + 1;
        selectObject = new List<Transform>();
    }

    /// <summary>
    /// The loop starts at 1, so the index 0 labels are never toggled here; any selection outside 1
    /// to optionsCount-1 hides every building label.
    /// </summary>
    public void ActivateSelectedLabels(int selected) {
        for (int i = 1; i < optionsCount; i++) {
            nameLabel[i].gameObject.SetActive(i == selected);
            costLabel[i].gameObject.SetActive(i == selected);
        }
    }

    /// <summary>
    /// Subclasses can override this to scale labels on top of the base factor of 0.002.
    /// </summary>
    public virtual float GetLabelScaleScalar() {
        return 1;
    }

    protected void InstantiateLabels() {
        nameLabel = new Transform[optionsCount];
        costLabel = new Transform[optionsCount];
        for (int i = 0; i < optionsCount; i++) {
            nameLabel[i] = Instantiate(labelPrefab, transform.position, Quaternion.identity);
            costLabel[i] = Instantiate(labelPrefab, transform.position, Quaternion.identity);
            nameLabel[i].localScale = Vector3.one *0.002f*GetLabelScaleScalar();
            costLabel[i].localScale = Vector3.one * 0.002f * GetLabelScaleScalar();
            // Parenting keeps world transform, so the scale set above acts as a world scale and is
            // converted relative to the selector.
            nameLabel[i].parent = transform;
            costLabel[i].parent = transform;

            TextMesh nameText = nameLabel[i].GetComponent<TextMesh>();
            TextMesh costText = costLabel[i].GetComponent<TextMesh>();
            // Index 0 shows "Select" with an empty cost; every other index shows building i-1's
            // prefab name and cost.
            if (i == 0) {
                nameText.text = "Select";
                costText.text = "";
            } else {
                nameText.text = buildingPlacerStorage.buildings[i - 1].prefab.name;
                costText.text = "" + buildingPlacerStorage.buildings[i - 1].cost;
            }
            nameLabel[i].localPosition = GetNameLabelPosition(i);
            nameLabel[i].localRotation = GetNameLabelRotation(i);
            costLabel[i].localPosition = GetCostLabelPosition(i);
            costLabel[i].localRotation = GetCostLabelRotation(i);
        }
    }

    
    protected void InstantiateBuildingModels() {
        for (int i = 0; i < optionsCount; i++) {
            Transform optionObject;

            if(i == 0) {
                // Option 0 reuses the existing first child, so the selector needs at least one
                // child before this runs.
                optionObject = transform.GetChild(0);
            } else {
                // Each building model is spawned at the selector, parented to it, then sized by
                // that building's iconScale.
                optionObject = Instantiate(buildingPlacerStorage.buildings[i - 1].modelPrefab, transform.position, Quaternion.identity);
                optionObject.parent = transform;
                optionObject.localScale = buildingPlacerStorage.buildings[i - 1].iconScale * Vector3.one;
            }
            
            // Adding in loop order keeps the list index equal to the option index i.
            selectObject.Add(optionObject);
            selectObject[i].localPosition = GetBuildingPosition(i);
            selectObject[i].localRotation = GetBuildingRotation(i);
        }
    }

    /// <summary>
    /// Each layout method here logs an error and returns zero or identity unless a subclass
    /// overrides it.
    /// </summary>
    protected virtual Vector3 GetNameLabelPosition(int i) {
        Debug.LogError("GetNameLabelPosition not implemented");
        return Vector3.zero;
    }

    protected virtual Vector3 GetCostLabelPosition(int i) {
        Debug.LogError("GetCostLabelPosition not implemented");
        return Vector3.zero;
    }

    protected virtual Vector3 GetBuildingPosition(int i) {
        Debug.LogError("GetBuildingPosition not implemented");
        return Vector3.zero;
    }

    protected virtual Vector3 GetBuildingScale(int i, int selected) {
        Debug.LogError("GetBuildingScale not implemented");
        return Vector3.zero;
    }

    protected virtual Quaternion GetNameLabelRotation(int i) {
        Debug.LogError("GetLabelRotation not implemented");
        return Quaternion.identity;
    }

    protected virtual Quaternion GetCostLabelRotation(int i) {
        Debug.LogError("GetLabelRotation not implemented");
        return Quaternion.identity;
    }

    protected virtual Quaternion GetBuildingRotation(int i) {
        Debug.LogError("GetBuildingRotation not implemented");
        return Quaternion.identity;
    }

    /// <summary>
    /// The swiper calls this every frame with the selected option; overrides resize the models
    /// here.
    /// </summary>
    public virtual void UpdateBuildingScales(int selected) {
        Debug.LogError("UpdateBuildingScales not implemented");
    }
}
