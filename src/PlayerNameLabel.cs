/*
 * Sets the same text on the VR, PC and spectator name labels. Online it sends the text as an RPC,
 * and offline it calls the handler directly.
 */
using Photon.Pun;
using UnityEngine;

public class PlayerNameLabel : MonoBehaviour
{
    [SerializeField] TextMesh labelVR;
    [SerializeField] TextMesh labelPC;
    [SerializeField] TextMesh labelSpectator;
    [SerializeField] PhotonView photonView;

    public void UpdateLabel(string text)
    {
        if (NetworkSync.PlayingOnline)
        {
            // RpcTarget.All includes the sender, so the local labels also update through the RPC.
            photonView.RPC("UpdateLabelRPC", RpcTarget.All, text);
        }
        else
        {
            UpdateLabelRPC(text);
        }
    }

    [PunRPC] public void UpdateLabelRPC(string text)
    {
        labelVR.text = text;
        labelPC.text = text;
        labelSpectator.text = text;

    }
}
