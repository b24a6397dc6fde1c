/*
 * Attaches this object to the right-hand controller transform for whichever VR platform the
 * switcher reports. It then zeroes its local position and resets its world rotation.
 */
using UnityEngine;

public class Hand : MonoBehaviour
{
    
    private VRPlatformSwitcher vrPlatformSwitcher;
    public Transform hand;
    // Start is called before the first frame update
    void Start()
    {
        vrPlatformSwitcher = FindObjectOfType<VRPlatformSwitcher>();
        if (vrPlatformSwitcher.platform == VRPlatformSwitcher.Platform.OVR)
        {
            hand = TransformUtils.FindTransform("RightHandAnchor");
        }
        if (vrPlatformSwitcher.platform == VRPlatformSwitcher.Platform.SteamVR)
        {
            hand = TransformUtils.FindTransform("Controller (right)");
        }
        // For any other platform, hand keeps its inspector value, and a null value unparents the
        // object.
        transform.parent = hand;
        transform.localPosition = Vector3.zero;
        transform.rotation = Quaternion.identity;
    }
}
