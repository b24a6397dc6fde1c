/*
 * Holds the PC and VR interface roots; ReturnToMainMenu starts loading the MainMenu scene
 * asynchronously, disconnects from Photon and hides both roots.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameOverUI : MonoBehaviour
{
    public GameObject pcui;
    public GameObject vrui;
    private Photon.Pun.PhotonView _photonView;

    // Start is called before the first frame update
    void Start()
    {

    }

    public void ReturnToMainMenu()
    {
        SceneManager.LoadSceneAsync("MainMenu");
        Photon.Pun.PhotonNetwork.Disconnect();
        DisableAllUI();
    }

    void DisableAllUI()
    {
        pcui.SetActive(false);
        vrui.SetActive(false);
    }
}
