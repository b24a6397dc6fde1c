using UnityEngine;

/// <summary>
/// The VR side's unit selector; StratPlayerList sets its side.
/// </summary>
public class VRUnitSelector : UnitSelector
{
    public StratPlayer stratPlayer;
}
