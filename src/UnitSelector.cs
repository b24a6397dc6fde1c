using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the PC and VR unit selectors. BuildingPlacer turns it off while a building is being
/// placed, so the same input selects and sends units while none is picked.
/// </summary>
public class UnitSelector : MonoBehaviour
{
    public List<UnitController> selectedUnits = new List<UnitController>();
    // A press and release closer than this is a click, which picks the nearest unit within reach.
    const float clickReach = 1.5f;
    // Sent units stand this far apart around the target, so they don't stack.
    const float spacing = 0.6f;

    /// <summary>
    /// The side's active units inside the ground rectangle the two points span, or for a click the
    /// one nearest the point within reach.
    /// </summary>
    protected List<UnitController> UnitsBetween(StratPlayer side, Vector3 pressPoint, Vector3 releasePoint)
    {
        List<UnitController> found = new List<UnitController>();
        bool click = Vector3.Distance(pressPoint, releasePoint) < clickReach;
        float nearestDistance = clickReach;
        for (int i = 0; i < side.units.Count; i++)
        {
            Transform unit = side.units[i];
            if (unit == null || !unit.gameObject.activeSelf)
            {
                continue;
            }
            Vector3 p = unit.position;
            if (click)
            {
                float distance = Vector2.Distance(new Vector2(p.x, p.z), new Vector2(releasePoint.x, releasePoint.z));
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    found.Clear();
                    found.Add(unit.GetComponent<UnitController>());
                }
            }
            else if (p.x >= Mathf.Min(pressPoint.x, releasePoint.x) && p.x <= Mathf.Max(pressPoint.x, releasePoint.x)
                && p.z >= Mathf.Min(pressPoint.z, releasePoint.z) && p.z <= Mathf.Max(pressPoint.z, releasePoint.z))
            {
                found.Add(unit.GetComponent<UnitController>());
            }
        }
        return found;
    }

    /// <summary>
    /// Sends the selection to the hit point, each unit with its own offset; pointing at an own
    /// transport, the land units board it instead.
    /// </summary>
    protected void SendSelection(StratPlayer side, RaycastHit hit)
    {
        Transport transport = hit.transform.GetComponentInParent<Transport>();
        if (transport != null && transport.team.teamID != side)
        {
            transport = null;
        }
        int columns = Mathf.CeilToInt(Mathf.Sqrt(selectedUnits.Count));
        for (int i = 0; i < selectedUnits.Count; i++)
        {
            UnitController unit = selectedUnits[i];
            if (unit == null)
            {
                continue;
            }
            if (transport != null && !unit.isWaterUnit)
            {
                unit.GetComponent<UnitTransportInteraction>().TargetEnterVehicle(transport);
            }
            else
            {
                unit.Target(hit.point, 0, false, (i % columns - (columns - 1) / 2f) * spacing, (i / columns - (columns - 1) / 2f) * spacing);
            }
        }
    }
}
