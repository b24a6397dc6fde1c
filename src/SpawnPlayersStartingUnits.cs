using UnityEngine;
using Photon.Pun;

/// <summary>
/// On the StratPlayer prefab. Claims a free spawn point for this side, moves the side's camera rig
/// onto it and starts its spawn timer.
/// </summary>
public class SpawnPlayersStartingUnits : MonoBehaviour
{
    public void StartSpawn()
    {
        StratPlayer stratPlayer = GetComponent<StratPlayer>();

        SpawnTeam spawnTeam = null;
        SpawnTeam[] spawnTeams = FindObjectsOfType<SpawnTeam>();
        for (int i = 0; i < spawnTeams.Length; i++)
        {
            if (spawnTeams[i].team.teamID == null)
            {
                spawnTeam = spawnTeams[i];
                break;
            }
        }
        if (spawnTeam == null)
        {
            Debug.LogError("No free spawn point for " + gameObject.name, gameObject);
            return;
        }
        // Claimed at once, so the next side looking for a free point skips this one.
        spawnTeam.team.teamID = stratPlayer;

        if (stratPlayer.cameraRig != null)
        {
            // Onto the spawn point's ground, so a rig kept on the ground starts there.
            stratPlayer.cameraRig.position = spawnTeam.transform.position;
        }

        if (NetworkSync.PlayingOnline)
        {
            spawnTeam.GetComponent<PhotonView>().RPC("StartSpawnTimerRPC", RpcTarget.All, stratPlayer.photonView.ViewID);
        }
        else
        {
            spawnTeam.StartSpawnTimer(5f, stratPlayer);
        }
    }
}
