using UnityEngine;

/// <summary>
/// The PC side's unit selector; StratPlayerList sets its side.
/// </summary>
public class PCUnitSelector : UnitSelector
{
    public StratPlayer stratPlayer;
}
