/*
 * Flips the PC player UI on or off and enables the assigned camera only while that UI is active.
 */
using UnityEngine;
using Photon.Pun;

public class VRViewToggler : MonoBehaviour
{
    [SerializeField] private CameraControllerPC ccpc;
    public GameObject cameraRigPC;
    public GameObject pcPlayerUI;
    [SerializeField] private new Camera camera;

    public void Start() {
        Camera cam = cameraRigPC.GetComponent<Camera>();
    }

    public void SetVRVisible() {
        pcPlayerUI.SetActive(!pcPlayerUI.activeSelf);
        camera.enabled = pcPlayerUI.activeSelf;
    }
}
