/*
 * Lays out and slowly builds a walled base around a flag. A one-time call picks a random polygon,
 * pushes each corner outward until just before water, and queues a building, a turret and a wall
 * line per corner. A 5-second timer then spawns one queued item per tick while the flag is fully
 * captured by an AI team. Queuing checks free space against the unit bucket grid; the spawn itself
 * happens later through the global unit spawner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIFlexibleFortificationBuilder : MonoBehaviour
{
      public ResourceControllerScriptableObject resourceController;

      /// <summary>
      /// Static, so shared by every instance; each Start assigns them again with the same lookups.
      /// </summary>
      private static Transform hutPrefab;
      private static Transform wallPrefab;
      private static Transform turretPrefab;
      private static Transform gatePrefab;
      private static Transform catapultFactoryPrefab;
      private static Transform archerHutPrefab;
      private static Transform stablePrefab;

      private BucketGrid unitBucketGrid;
      public float timeToBuildBuilding;
      private bool placeGate;
      private GlobalUnitSpawner unitSpawner;
      private FlagController flag;
      
      private const float wallWidth = 1;
      private int segments;
      private float angleIncrement;
      private Vector3[] positions;

      /// <summary>
      /// Created only in CreateFortification, so QueueSpawnUnit needs that call to have run first.
      /// </summary>
      private Queue<SpawnInfo> spawnQueue;
      private bool initialized;

      private class SpawnInfo {
            public Transform prefab;
            public Vector3 position;
            public Quaternion rotation;
            public Vector3 scale;

            public SpawnInfo(Transform prefab, Vector3 position, Quaternion rotation, Vector3 scale) {
                  this.prefab = prefab;
                  this.position = position;
                  this.rotation = rotation;
                  this.scale = scale;
            }
      }

      
      
      // Use this for initialization
      void Start () {
            unitBucketGrid = resourceController.unitBucketGrid;
            flag = GetComponent<FlagController>();
            hutPrefab = resourceController.GetBuildingPrefab("hut");
            wallPrefab = resourceController.GetBuildingPrefab("wall");
            turretPrefab = resourceController.GetBuildingPrefab("turret");
            gatePrefab = resourceController.GetBuildingPrefab("gate");
            catapultFactoryPrefab = resourceController.GetBuildingPrefab("catapult factory");
            archerHutPrefab = resourceController.GetBuildingPrefab("archer house");
            stablePrefab = resourceController.GetBuildingPrefab("stable");
            unitSpawner = resourceController.globalUnitSpawner;

            // Random.value lies in [0, 1], giving 4 to 9 corners (10 only at exactly 1); e.g. 0.5
            // gives 7 corners spaced about 51.4 degrees apart.
            segments = (int)(UnityEngine.Random.value * 6f + 4f);
            angleIncrement = 360f / segments;
            positions = new Vector3[segments];
            
      }

      public void QueueSpawnUnit(Transform unitPrefab, Vector3 spawnPosition, Quaternion rotation, Vector3 scale, float buildingRadius) {
            // Space is tested when the item is queued, against the grid at that moment, and is not
            // tested again when Timer spawns it.
            if (unitBucketGrid.PositionEmpty(spawnPosition, new BucketGrid.SearchFilter(), buildingRadius)) {
                  SpawnInfo spawnInfo = new SpawnInfo(unitPrefab, spawnPosition, rotation, scale);
                  spawnQueue.Enqueue(spawnInfo);
            }
      }
      
      public void CreateFortification() {
            // Runs only once per component; later calls return at once.
            if (initialized) {
                  return;
            }

            initialized = true;
            spawnQueue = new Queue<SpawnInfo>();
            
            float[] distance = new float[segments];
            for (int i = 0; i < segments; i++) {
                  positions[i] = transform.position;
                  
                  // Samples outward in half-unit steps from 1 to 6.5 along (-cos, -sin) of the
                  // corner's angle, stopping at the first water sample; each land sample sets the
                  // corner one unit short of it. Water first at 3 leaves the corner 1.5 units out,
                  // water at 1 leaves it on the flag, and no water leaves it 5.5 units out.
                  for (float j = 1; j < 7; j += 0.5f) {
                        if (MapUtils.WaterAtPoint(transform.position + new Vector3(j * -Mathf.Cos(i * angleIncrement * Mathf.Deg2Rad), 0, j * -Mathf.Sin(i * angleIncrement * Mathf.Deg2Rad)))) {
                              break;
                        }
                        
                        Vector3 landPoint = transform.position + new Vector3((j - 1) * -Mathf.Cos(i * angleIncrement * Mathf.Deg2Rad), 0, (j - 1) * -Mathf.Sin(i * angleIncrement * Mathf.Deg2Rad));
                        positions[i] = landPoint;
                        distance[i] = Vector3.Distance(transform.position, landPoint);
                        
                  }
                  
            }
            
            
            // Only corners 0 to segments-2 get a building, placed halfway between the flag and the
            // corner; each pass also queues the wall to the next corner and a turret on the
            // corner.
            for (int i = 0; i < segments - 1; i++) {
                  Transform buildingPrefab;
                  // Odds: hut 20%, catapult factory 40%, stable 30%, archer house 10%.
                  float choice = UnityEngine.Random.value;
                  if (choice > 0.8f) {
                        buildingPrefab = hutPrefab;
                  } else if (choice > 0.4f) {
                        buildingPrefab = catapultFactoryPrefab;
                  } else if (choice > 0.1f) {
                        buildingPrefab = stablePrefab;
                  } else {
                        buildingPrefab = archerHutPrefab;
                  }

                  // Spawn building
                  

                  QueueSpawnUnit(buildingPrefab, (transform.position + positions[i])/2, Quaternion.identity, Vector3.one, resourceController.buildingPlacerStorage.GetBuildingRadius(buildingPrefab.name));


                  // ---- WALL CREATION ----
                  CreateWallLine(positions[i], positions[i + 1], placeGate);
                  // Gates alternate between consecutive walls, starting with none because
                  // placeGate begins false.
                  placeGate = !placeGate;

                  // ---- TURRET ----
                  QueueSpawnUnit(turretPrefab, positions[i], Quaternion.identity, Vector3.one, resourceController.buildingPlacerStorage.GetBuildingRadius(turretPrefab.name));

            }
                  // ---- WALL CREATION ----
                  CreateWallLine(positions[positions.Length - 1], positions[0], false);

                  // The closing wall from the last corner back to the first never gets a gate, and
                  // the last corner's turret is queued here because the loop stops one short.
                  QueueSpawnUnit(turretPrefab, positions[positions.Length - 1], Quaternion.identity, Vector3.one, resourceController.buildingPlacerStorage.GetBuildingRadius(turretPrefab.name));
            
            
            
            Invoke("Timer", 5);
      }

      void Timer() {
            // Rescheduled before the checks, so the tick keeps running even while nothing can be
            // spawned.
            Invoke("Timer", 5);
            // Items leave the queue in order, one per tick, and only while the flag is fully
            // captured and its team is an AI player.
            if (spawnQueue.Count > 0 && flag.captured >= flag.capturedMax && flag.team.teamID.isAIPlayer) {
                  SpawnInfo spawnInfo = spawnQueue.Dequeue();
                  unitSpawner.SpawnUnit(spawnInfo.prefab, spawnInfo.position, flag.team.teamID, spawnInfo.rotation).transform.localScale = spawnInfo.scale;
            }
      }

      public void CreateWallLine(Vector3 point1, Vector3 point2, bool placeGateInCenter)
      {

            // Negating atan2 turns the x-z heading into a Unity yaw, so rotating by angle about Y
            // lays a piece's local x axis along the line from point1 to point2.
            float angle = -Mathf.Atan2(point2.z - point1.z, point2.x - point1.x) * Mathf.Rad2Deg;
            // Pieces are one wall width apart, capped at 10: a 4.7-unit line gives tilesBetween 5,
            // and the loop places 4 pieces.
            float tilesBetween = Mathf.Min((int) (Vector3.Distance(point1, point2)/wallWidth), 10) + 1;
            
            float x = point1.x;
            float y = point1.y;
            float y2 = point2.y;
            float z = point1.z;
            
            //Offset to make wall pieces not overlap
            x -= Mathf.Cos(-Mathf.Deg2Rad * angle) * wallWidth / 3;
            // Starting a third of a width behind point1 and advancing a full width before each
            // placement puts pieces at 0.67, 1.67, 2.67 and so on along the line; y stays at
            // point1's height.
            z -= Mathf.Sin(-Mathf.Deg2Rad * angle) * wallWidth / 3;

            for (int j = 0; j < tilesBetween - 1; j++) {

                  if (j < tilesBetween) {
                              
                        Vector3 rot = new Vector3(0, angle, 0);
                        x += Mathf.Cos(-Mathf.Deg2Rad * angle) * wallWidth;
                        z += Mathf.Sin(-Mathf.Deg2Rad * angle) * wallWidth;



                        var spawnPos = new Vector3(x, y, z);
                        rot = new Vector3(0, angle, 0);
                        Vector3 scale = Vector3.one;
                        Transform prefab;
                        // With a gate requested, the piece at index (int)(tilesBetween/2 - 1)
                        // becomes the gate, e.g. index 1 of 4 when tilesBetween is 5.
                        if (placeGateInCenter && j == (int)(tilesBetween / 2 - 1)) {
                              prefab = gatePrefab;
                              rot = new Vector3(0, angle, 0);
                        } else {
                              prefab = wallPrefab;
                              // Wall pieces get up to 3 degrees of random yaw either way and a 1.2
                              // x-scale.
                              rot = new Vector3(0, angle + UnityEngine.Random.value * 6 - 3, 0);
                              scale = new Vector3(1.2f, 1f, 1f);
                        }
                        // Every piece, gate or wall, is checked for space using the turret's
                        // building radius.
                        QueueSpawnUnit(prefab, spawnPos, Quaternion.Euler(rot), scale, resourceController.buildingPlacerStorage.GetBuildingRadius(turretPrefab.name));
                  }
            }
      }
}
