using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places one spawn point per player on dry land above y = 0, at least minDistance apart, then
/// spawns the local players. Online only the master client places them.
/// </summary>
public class SpawnPointGenerator : MonoBehaviour
{
    public Transform spawnPointPrefab;
    // Null on the baked map; the points are then kept in spawnPoints below.
    public MapGeneratorTileSpawner tileSpawner;
    public float minDistance = 40;
    public int attempts = 500;
    public float searchHalfWidth = 100;
    public StratPlayerList stratPlayerList;

    List<Vector3> spawnPoints = new List<Vector3>();

    public void GenerateSpawnPoints()
    {
        if (NetworkSync.IsMasterClient)
        {
            for (int player = 0; player < stratPlayerList.players.Count; player++)
            {
                // A player whose attempts all fail gets no spawn point.
                for (int attempt = 0; attempt < attempts; attempt++)
                {
                    float x = Random.Range(-searchHalfWidth, searchHalfWidth);
                    float z = Random.Range(-searchHalfWidth, searchHalfWidth);
                    Vector3 land = MapUtils.LandAtPosition(new Vector3(x, 0, z));
                    if (MapUtils.WaterAtPoint(land) || land.y <= 0 || !FarEnoughFromOthers(land))
                    {
                        continue;
                    }
                    if (tileSpawner == null)
                    {
                        spawnPoints.Add(land);
                    }
                    else
                    {
                        tileSpawner.spawnPoints.Add(land);
                    }
                    NetworkSync.Create(spawnPointPrefab, land, Quaternion.identity);
                    break;
                }
            }
        }
        stratPlayerList.SpawnAllLocalPlayers();
    }

    bool FarEnoughFromOthers(Vector3 point)
    {
        if (tileSpawner != null)
        {
            return tileSpawner.SpawnPointIsFarEnoughFromOthers(point, minDistance);
        }
        for (int i = 0; i < spawnPoints.Count; i++)
        {
            if (Vector3.Distance(point, spawnPoints[i]) < minDistance)
            {
                return false;
            }
        }
        return true;
    }
}
