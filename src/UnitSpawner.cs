/*
 * Spawns units of one prefab for this building's team on the master client, counting a timer down
 * each frame while the building is not under construction. When the timer runs out, or the
 * resource controller requests instant spawning, it checks the team-wide cap and this spawner's
 * own limit on living units. If both allow it, it nudges idle recent units forward and asks the
 * global spawner for a new unit. The timer then resets to spawnInterval, or to one second under
 * the faster-spawning cheat.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitSpawner : MonoBehaviour
{

    public Transform unitPrefab;
    [SerializeField] private float spawnInterval;
    [SerializeField] private ResourceControllerScriptableObject resourceController;
    private int maxUnitsPerTeam;
    /// <summary>
    /// Overwritten in Start, where the cheat applies to every team; after each timer expiry it
    /// applies only to the local human player's team.
    /// </summary>
    private float spawnTimer = 10f;
    [SerializeField] private int maxUnitsToSpawn = 1;
    private Health health;
    private GameSettings gameSettings;
    private GlobalUnitSpawner globalUnitSpawner;
    private Team team;
    List<UnitController> spawnedUnits;
    public Transform spawnPoint;
    private Photon.Pun.PhotonView photonView;
    // Start is called before the first frame update
    void Start()
    {
        if (NetworkSync.IsMasterClient == false)
        {
            this.enabled = false;
            return;
        }
        photonView = GetComponent<Photon.Pun.PhotonView>();
        spawnedUnits = new List<UnitController>();
        team = GetComponent<Team>();
        globalUnitSpawner = resourceController.globalUnitSpawner;
        gameSettings = resourceController.gameSettings;
        health = GetComponent<Health>();
        maxUnitsPerTeam = gameSettings.maxUnitsPerTeam;
        if (gameSettings.cheatCodeFasterSpawning)
        {
            spawnTimer = 1f;
        }
        else
        {
            spawnTimer = spawnInterval;
        }
    }


    bool TeamReachedUnitCap()
    {
        bool reachedUnitCap = false;
        if (team.teamID.units.Count >= maxUnitsPerTeam)
        {
            reachedUnitCap = true;
        }
        return reachedUnitCap;
    }

    private Vector3 GetNewSpawnPosition()
    {
        Vector3 newSpawnPosition;


        // add some random offset to spawn position

        float x = Random.value - .5f;
        float z = Random.value - .5f;

        // Without a spawn point the unit goes one unit ahead of the building along its yaw, with x
        // and z tilting that direction by under half a degree; with one, x and z shift it by up to
        // half a unit on each axis.
        if (spawnPoint == null)
        {
            newSpawnPosition = transform.position + Quaternion.Euler(0 + x, transform.localEulerAngles.y, 0 + z) * new Vector3(0, 0, 1);
        }
        else
        {
            newSpawnPosition = spawnPoint.position + new Vector3(x, 0, z);
        }

        return newSpawnPosition;
    }

    private void TellPreviouslySpawnedUnitsToMoveForward()
    {
        // Null entries are removed in place, and i-- keeps the element that RemoveAt shifts down
        // from being skipped.
        int pastUnitCount = spawnedUnits.Count;
        for (int i = 0; i < pastUnitCount; i++)
        {
            if (spawnedUnits[i] != null)
            {
                // Only idle units within 5 units of the building are sent one unit along the
                // building's forward direction.
                if (Vector3.Distance(spawnedUnits[i].transform.position, transform.position) < 5f && spawnedUnits[i].HasTarget == false)
                {
                    spawnedUnits[i].GetComponent<UnitController>().Target(spawnedUnits[i].transform.position + transform.forward, 0, true, 0, 0);
                }
            }
            else
            {
                spawnedUnits.RemoveAt(i);
                pastUnitCount = spawnedUnits.Count;
                i--;
            }
        }
    }

    private void SpawnUnit(Vector3 newSpawnPosition)
    {
        spawnedUnits.Add(globalUnitSpawner.SpawnUnit(unitPrefab, newSpawnPosition, team.teamID).GetComponent<UnitController>());
    }

    /// <summary>
    /// Limits how many living units this spawner keeps, independent of the team unit cap
    /// </summary>
    private bool ReachedMaxSpawnableUnits()
    {
        // Null and destroyed units are dropped before counting; with maxUnitsToSpawn 1 and its
        // single unit destroyed, the list empties and spawning resumes.
        int pastUnitCount = spawnedUnits.Count;
        for (int i = 0; i < pastUnitCount; i++)
        {
            if (spawnedUnits[i] == null || spawnedUnits[i].transform.GetComponent<Health>().destroyed)
            {
                spawnedUnits.RemoveAt(i);
                i--;
                pastUnitCount--;
            }
        }
        return spawnedUnits.Count >= maxUnitsToSpawn;
    }

    // Update is called once per frame
    void Update()
    {
        if (health.underConstruction == false)
        {
            spawnTimer -= Time.deltaTime;

            if (spawnTimer <= 0 || resourceController.spawnInstantly == true)
            {
                // Because of short-circuiting, ReachedMaxSpawnableUnits, which prunes the list,
                // runs only while the team is under its cap.
                if (TeamReachedUnitCap() == false && ReachedMaxSpawnableUnits() == false)
                {
                    TellPreviouslySpawnedUnitsToMoveForward();
                    SpawnUnit(GetNewSpawnPosition());
                }

                // The timer resets even when nothing spawned, so a capped spawner retries one
                // interval later.
                if (gameSettings.cheatCodeFasterSpawning && team.teamID.isLocalHumanPlayer == true)
                {
                    spawnTimer = 1f;
                }
                else
                {
                    spawnTimer = spawnInterval;
                }
            }

        }

    }
}
