using UnityEngine;

/// <summary>
/// The PC side's unit selector; StratPlayerList sets its side. With the pointer that
/// PCBuildingPlacer turns along the mouse, the left button's drag or click selects own units and
/// the right button sends them to the point under the mouse.
/// </summary>
public class PCUnitSelector : UnitSelector
{
    public StratPlayer stratPlayer;
    public Pointer pointer;

    Vector3 pressPoint;
    // The right button's press that cancels a picked building turns this selector on: it sends
    // nothing on that frame.
    int enabledFrame;

    void OnEnable()
    {
        enabledFrame = Time.frameCount;
    }

    void Update()
    {
        if (stratPlayer == null || pointer.hitInfo.transform == null)
        {
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            pressPoint = pointer.hitInfo.point;
        }
        if (Input.GetMouseButtonUp(0))
        {
            selectedUnits = UnitsBetween(stratPlayer, pressPoint, pointer.hitInfo.point);
        }
        if (Input.GetMouseButtonDown(1) && Time.frameCount != enabledFrame)
        {
            SendSelection(stratPlayer, pointer.hitInfo);
        }
    }
}
