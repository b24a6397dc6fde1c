using UnityEngine;

/// <summary>
/// Says which VR runtime's rig the scene uses, so Hand can find that rig's right-hand anchor.
/// </summary>
public class VRPlatformSwitcher : MonoBehaviour
{
    public enum Platform { OVR, SteamVR }
    public Platform platform;
}
