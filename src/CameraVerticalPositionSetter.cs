/*
 * Each frame, casts a ray straight down from 3 units above the object, reaching up to 10 units
 * into the Ground and Water layers, and moves the object halfway toward the hit point, so its
 * height eases onto the surface.
 */
using UnityEngine;

public class CameraVerticalPositionSetter : MonoBehaviour
{
    private LayerMask groundMask;
    // Use this for initialization
    void Start()
    {
        groundMask = LayerMask.GetMask("Ground", "Water");
        SetHeightFromRaycast();
    }

    // Update is called once per frame
    void Update()
    {
        SetHeightFromRaycast();
    }

    public void SetHeightFromRaycast() {
        RaycastHit hit;
        if(Physics.Raycast(transform.position + new Vector3(0,3,0), Vector3.down, out hit, 10f, groundMask)) {
            transform.position = Vector3.Lerp(transform.position, hit.point, 0.5f);
        }
    }
}
