using UnityEngine;

/// <summary>
/// Casts a ray along this object's forward each frame. On a hit it stores the hit and moves
/// hitDot there; on a miss the last hit is kept.
/// </summary>
public class Pointer : MonoBehaviour
{
    public RaycastHit hitInfo;
    public bool hitInfoInitialized;
    public Transform hitDot;
    public float maxDistance = 1000;
    public LayerMask layerMask;

    void Update()
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.position, transform.forward, out hit, maxDistance, layerMask))
        {
            hitInfo = hit;
            hitInfoInitialized = true;
            hitDot.position = hit.point;
        }
    }
}
