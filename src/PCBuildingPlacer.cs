using UnityEngine;

/// <summary>
/// Places buildings with the mouse: the pointer follows the PC camera's ray through the mouse, the
/// left button places and the right button cancels.
/// </summary>
public class PCBuildingPlacer : BuildingPlacer
{
    public Camera pcCamera;

    void Update()
    {
        if (Input.GetMouseButtonDown(1))
        {
            SetPlacingBuilding(-1);
        }

        Ray ray = pcCamera.ScreenPointToRay(Input.mousePosition);
        pointer.transform.position = ray.origin;
        pointer.transform.rotation = Quaternion.LookRotation(ray.direction);

        PlaceBuilding(Input.GetMouseButtonDown(0), Input.GetMouseButton(0), Input.GetMouseButtonUp(0), 0f, pcCamera.transform.position);
    }
}
