/*
 * Creates units through NetworkSync and assigns each one to a StratPlayer. The other SpawnUnit
 * overloads end in the one that takes a StratPlayer and a rotation, either defaulting the rotation
 * to identity or reading the player from a Team. When online, the owner's PhotonView is passed to
 * the spawned Team so the assignment can be synced.
 */
using UnityEngine;
using Photon.Pun;

public class GlobalUnitSpawner : MonoBehaviour
{
    int unitsSpawned;

    RaycastHit hitInfo;
    Vector3 testFromHeight = new Vector3(0f, 15f, 0f);

    public GameObject SpawnUnit(Transform unitPrefab, Vector3 spawnPosition, StratPlayer stratPlayer)
    {
        return SpawnUnit(unitPrefab, spawnPosition, stratPlayer, Quaternion.identity);
    }

    public GameObject SpawnUnit(Transform unitPrefab, Vector3 spawnPosition, Team team, Quaternion rotation)
    {
        return SpawnUnit(unitPrefab, spawnPosition, team.teamID, rotation);
    }

    public GameObject SpawnUnit(Transform unitPrefab, Vector3 spawnPosition, StratPlayer stratPlayer, Quaternion rotation)
    {
        GameObject spawnedUnit = NetworkSync.Create(unitPrefab, spawnPosition, rotation).gameObject;

        spawnedUnit.GetComponent<Team>().teamID = stratPlayer;
        spawnedUnit.GetComponent<ThreadableTransform>().gameObjectName = spawnedUnit.name;

        if (NetworkSync.PlayingOnline)
        {
            PhotonView playerView = stratPlayer.GetComponent<PhotonView>();
            spawnedUnit.GetComponent<Team>().SyncStratPlayer(playerView);
        }

        // unitsSpawned counts every unit created through this instance.
        unitsSpawned++;

        return spawnedUnit;
    }
}
