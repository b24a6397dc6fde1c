/*
 * Copies the three player-enable PlayerPrefs flags into the local Photon player's custom
 * properties as booleans. Each flag is true only when its stored value is exactly 1.
 */
using System.Collections;
using ExitGames.Client.Photon;
using UnityEngine;
using Photon.Pun;

public class SetPlayerProperties : MonoBehaviour
{
    public void SetPropertiesFromPlayerPrefs()
    {
        ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
        hash.Add("vrPlayerEnabled", PlayerPrefs.GetInt("vrPlayerEnabled") == 1);
        hash.Add("pcPlayerEnabled", PlayerPrefs.GetInt("pcPlayerEnabled") == 1);
        hash.Add("aiPlayerEnabled", PlayerPrefs.GetInt("aiPlayerEnabled") == 1);
        PhotonNetwork.LocalPlayer.SetCustomProperties(hash);
    }
}
