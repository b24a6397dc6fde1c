/*
 * Wraps Photon so callers can run the same code online or offline, using the "playingOnline"
 * PlayerPrefs flag.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;

//Assigns operations to the server or local depending on if we are online or not
public class NetworkSync : MonoBehaviour {    
    void Start(){
       
    }
    public static bool PlayingOnline{
        get{
            // Any value other than 1, including a missing key, counts as offline. Reading the
            // property also switches Photon to offline mode in that case.
            bool playingOnline = (PlayerPrefs.GetInt("playingOnline") == 1);
            if (!playingOnline) {
                PhotonNetwork.OfflineMode = true;
            }
            return playingOnline;
            }
        set{
            PlayerPrefs.SetInt("playingOnline", System.Convert.ToInt32(value));
            PhotonNetwork.OfflineMode = !value;
            }

    }

    public static bool IsMasterClient {
        get {
            // Offline the local player always counts as master, so master-only code such as map
            // generation still runs.
            return ((PhotonNetwork.IsMasterClient) || (!PlayingOnline));
        }
    }

    public static Transform Create(Transform obj, Vector3 position, Quaternion rotation) {
        if(PlayingOnline){
            // Online, PhotonNetwork.Instantiate looks the prefab up by name, so obj.name must
            // match a prefab Photon can load.
            return PhotonNetwork.Instantiate(obj.name,position,rotation).transform;
        }else{
            return Instantiate(obj,position,rotation).transform;
        }
    }

    public static int PlayerCount {
        get {
            return PhotonNetwork.PlayerList.Length;
        }
    }
}
