using UnityEngine;

/// <summary>
/// The PC camera rig's controller; only its type is used (VRViewToggler's reference).
/// </summary>
public class CameraControllerPC : MonoBehaviour
{
}
