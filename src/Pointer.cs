using UnityEngine;

/// <summary>
/// Casts a ray along this object's forward each frame. On a hit it stores the hit and moves
/// hitDot there; on a miss it holds no hit (hitInfo.transform is null).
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
        if (Physics.Raycast(transform.position, transform.forward, out hitInfo, maxDistance, layerMask))
        {
            hitInfoInitialized = true;
            hitDot.position = hitInfo.point;
        }
    }
}
