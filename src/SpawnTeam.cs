/*
 * After an RPC names a player, the owning client waits five seconds and then spawns ten units for
 * that player in a five-by-two grid, at most once per player, and deactivates this spawner. Only
 * the client that owns the player's PhotonView sets the team and schedules the spawn.
 */
using UnityEngine;
using Photon.Pun;

public class SpawnTeam : MonoBehaviour
{
    public Transform unitPrefab;
    public Transform townHallPrefab;
    public Team team;

    GlobalUnitSpawner unitSpawner;

    void Spawn ()
    {
        if (team.teamID.spawned)
        {
            return;
        }

        team.teamID.spawned = true;

        unitSpawner = GameObject.FindObjectOfType<GlobalUnitSpawner>();

        int counter = 0;
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                // counter stays 0, so the x offsets run 0, 0.4, 0.8, 1.2 and 1.6, and the z
                // offsets are 0 or 0.4.
                Vector3 spawnPos = transform.position + new Vector3(counter + i * 0.4f, 0f, j * 0.4f);

                GameObject spawnedUnit = unitSpawner.SpawnUnit(unitPrefab, spawnPos, team.teamID);
            }
        }

        gameObject.SetActive(false);
    }

    [PunRPC]
    public void StartSpawnTimerRPC(int playerViewID)
    {
        StratPlayer stratPlayer = PhotonView.Find(playerViewID).GetComponent<StratPlayer>();

        StartSpawnTimer(5f, stratPlayer); // chief spawning delay. Has to sync across players.
    }

    public void StartSpawnTimer(float waitTime, StratPlayer stratPlayer)
    {
        if (!stratPlayer.photonView.IsMine)
        {
            return;
        }

        team.teamID = stratPlayer;

        Invoke("SpawnTimer", waitTime);
    }

    void SpawnTimer ()
    {
        Spawn();
    }
}
