using UnityEngine;

/// <summary>
/// The VR building wheel. Option i sits on a circle of radius 0.1 in the wheel's local XY plane,
/// 360/optionsCount*i degrees clockwise from the top, so turning the wheel that far about z brings
/// option i to the top. Each option is counter-turned to stand upright there.
/// </summary>
public class VRBuildingSelector : BuildingSelector
{
    const float radius = 0.1f;
    const float nameLabelRadius = 0.17f;
    const float costLabelRadius = 0.14f;
    const float selectedScale = 1.5f;

    // The "Select" object's own scale, read before the wheel rescales it.
    Vector3 selectObjectScale;

    protected override void Start()
    {
        base.Start();
        InstantiateLabels();
        InstantiateBuildingModels();
        selectObjectScale = selectObject[0].localScale;
        ActivateSelectedLabels(0);
    }

    float GetAngle(int i)
    {
        return 360f / optionsCount * i;
    }

    // Unit direction from the wheel's centre to option i.
    Vector3 GetDirection(int i)
    {
        float angle = GetAngle(i) * Mathf.Deg2Rad;
        return new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0);
    }

    protected override Vector3 GetBuildingPosition(int i)
    {
        return GetDirection(i) * radius;
    }

    protected override Quaternion GetBuildingRotation(int i)
    {
        return Quaternion.Euler(0, 0, -GetAngle(i));
    }

    // Both labels sit outside the option, the cost label below the name label.
    protected override Vector3 GetNameLabelPosition(int i)
    {
        return GetDirection(i) * nameLabelRadius;
    }

    protected override Vector3 GetCostLabelPosition(int i)
    {
        return GetDirection(i) * costLabelRadius;
    }

    protected override Quaternion GetNameLabelRotation(int i)
    {
        return GetBuildingRotation(i);
    }

    protected override Quaternion GetCostLabelRotation(int i)
    {
        return GetBuildingRotation(i);
    }

    protected override Vector3 GetBuildingScale(int i, int selected)
    {
        Vector3 scale = selectObjectScale;
        if (i > 0)
        {
            scale = Vector3.one * buildingPlacerStorage.buildings[i - 1].iconScale;
        }
        if (i == selected)
        {
            scale *= selectedScale;
        }
        return scale;
    }

    public override void UpdateBuildingScales(int selected)
    {
        for (int i = 0; i < optionsCount; i++)
        {
            selectObject[i].localScale = GetBuildingScale(i, selected);
        }
    }
}
