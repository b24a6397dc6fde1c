using UnityEngine;

/// <summary>
/// Base of the PC and VR unit selectors. BuildingPlacer turns it off while a building is being
/// placed.
/// </summary>
public class UnitSelector : MonoBehaviour
{
}
