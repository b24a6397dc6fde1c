/*
 * Spawns an avatar for a StratPlayer at this object's position, then sets its name label and team
 * and enables its TeamColorSetter. When online it creates the avatar through NetworkSync, and
 * offline it uses a plain Instantiate. If it is online but not yet in a Photon room, it waits one
 * second and tries again.
 */
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

public class PlayerAvatarSpawner : MonoBehaviour
{
    [SerializeField] Transform avatarPrefab;
    
    public void SpawnAvatar(StratPlayer stratPlayer)
    {
        if (NetworkSync.PlayingOnline)
        {
            if (PhotonNetwork.InRoom)
            {
                Transform newAvatarVR = NetworkSync.Create(avatarPrefab, transform.position, Quaternion.identity);
                SetNewAvatarStartState(newAvatarVR, stratPlayer);
            }
            else
            {
                // The coroutine calls SpawnAvatar again, so this repeats every second with no
                // limit until a room is joined.
                StartCoroutine(SpawnAvatarDelayed(stratPlayer));
            }
        }
        else
        {
            Transform newAvatarVR = Instantiate(avatarPrefab, transform.position, Quaternion.identity);
            SetNewAvatarStartState(newAvatarVR, stratPlayer);
        }
    }

    IEnumerator SpawnAvatarDelayed(StratPlayer stratPlayer)
    {
        yield return new WaitForSeconds(1f);
        SpawnAvatar(stratPlayer);
    }

    void SetNewAvatarStartState(Transform newAvatar, StratPlayer stratPlayer)
    {
        newAvatar.GetComponent<PlayerNameLabel>().UpdateLabel(stratPlayer.Name);
        // teamID is given the StratPlayer object itself.
        newAvatar.GetComponent<Team>().teamID = stratPlayer;
        newAvatar.GetComponent<Team>().SyncStratPlayer(stratPlayer.photonView);            
        newAvatar.GetComponent<TeamColorSetter>().enabled = true;

    }
}
