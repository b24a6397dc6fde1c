using UnityEngine;

/// <summary>
/// The VR side's unit selector; StratPlayerList sets its side. While the wheel is on "Select", a
/// trigger press and release over own units selects them; over anything else it sends the
/// selection there, or has it board the own transport pointed at.
/// </summary>
public class VRUnitSelector : UnitSelector
{
    public StratPlayer stratPlayer;
    public VRController vrController;
    public Pointer pointer;

    Vector3 pressPoint;

    void Update()
    {
        if (stratPlayer == null || pointer.hitInfo.transform == null)
        {
            return;
        }
        if (vrController.GetTriggerDown())
        {
            pressPoint = pointer.hitInfo.point;
        }
        if (vrController.GetTriggerUp())
        {
            System.Collections.Generic.List<UnitController> units = UnitsBetween(stratPlayer, pressPoint, pointer.hitInfo.point);
            // With a selection, a transport pointed at is boarded rather than selected.
            bool atTransport = selectedUnits.Count > 0 && pointer.hitInfo.transform.GetComponentInParent<Transport>() != null;
            if (units.Count > 0 && !atTransport)
            {
                selectedUnits = units;
            }
            else
            {
                SendSelection(stratPlayer, pointer.hitInfo);
            }
        }
    }
}
