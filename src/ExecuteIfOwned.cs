/*
 * Five seconds after Start, fires the configured UnityEvent once, and only on the client whose
 * PhotonView reports IsMine.
 */
using UnityEngine;
using UnityEngine.Events;
using Photon.Pun;
using UnityEngine.AI;

public class ExecuteIfOwned : MonoBehaviour
{
    public UnityEvent action;

    PhotonView photonView;

    // Start is called before the first frame update
    void Start()
    {
        photonView = GetComponent<PhotonView>();
        Invoke("Action", 5);
    }

    void Action()
    {
        if (photonView.IsMine)
        {
            action.Invoke();
        }
    }
}
