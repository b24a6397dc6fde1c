using UnityEngine;

/// <summary>
/// Marks a camera rig as the rig of the PC or VR side; StratPlayerList looks them up by teamType.
/// </summary>
public class StratPlayerCameraRigSetter : MonoBehaviour
{
    public StratPlayer.TeamType teamType;
}
