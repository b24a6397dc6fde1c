using UnityEngine;

/// <summary>
/// Places buildings with the VR controller's trigger, turned by the hand's yaw.
/// </summary>
public class VRBuildingPlacer : BuildingPlacer
{
    public VRController vrController;
    public Transform hand;

    void Update()
    {
        PlaceBuilding(vrController.GetTriggerDown(), vrController.GetTrigger(), vrController.GetTriggerUp(), hand.eulerAngles.y, hand.position);
    }
}
