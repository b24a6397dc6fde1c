/*
 * Waits at a flag and hands base-building to AIFlexibleFortificationBuilder once. A coroutine loop
 * fires Build every timeToBuildBuilding seconds, and Build calls CreateFortification the first
 * time createStep is 0 while the flag is fully captured by an AI team. BuildOld holds a
 * step-per-call layout of four buildings in a square and a ring of walls, turrets and one gate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;


public class AIFortificationBuilder : MonoBehaviour
{
    /// <summary>
    /// -1 keeps Build idle; Build acts only at exactly 0 and then moves the step to 1, so the
    /// hand-off happens once.
    /// </summary>
    public int createStep = -1;
    private FlagController flag;
    private float buildTimer;
    private GlobalUnitSpawner unitSpawner;
    private Team team;

    private Transform hutPrefab;
    private Transform wallPrefab;
    private Transform turretPrefab;
    private Transform gatePrefab;
    private Transform catapultFactoryPrefab;
    private Transform archerHutPrefab;
    private Transform stablePrefab;
    
    public ResourceControllerScriptableObject resourceController;
    public float timeToBuildBuilding;

    private bool justSpawnedGate = false;
    // Use this for initialization
    void Start()
    {
        hutPrefab = resourceController.GetBuildingPrefab("hut");
        wallPrefab = resourceController.GetBuildingPrefab("wall");
        turretPrefab = resourceController.GetBuildingPrefab("turret");
        gatePrefab = resourceController.GetBuildingPrefab("gate");
        catapultFactoryPrefab = resourceController.GetBuildingPrefab("catapult factory");
        archerHutPrefab = resourceController.GetBuildingPrefab("archer house");
        stablePrefab = resourceController.GetBuildingPrefab("stable");

        flag = GetComponent<FlagController>();
        unitSpawner = resourceController.globalUnitSpawner;
        team = GetComponent<Team>();

        //Setup timer
        StartBuildTimer(timeToBuildBuilding);

    }

    void StartBuildTimer(float waitTime)
    {
        IEnumerator coroutine = BuildTimer(waitTime);
        StartCoroutine(coroutine);
        return;
    }

    /// <summary>
    /// Each pass starts a fresh coroutine after Build, so building is retried at a fixed interval
    /// for the component's lifetime.
    /// </summary>
    IEnumerator BuildTimer(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        Build();
        StartBuildTimer(timeToBuildBuilding);
    }

    void Build() {
        if (createStep == 0 && team.teamID.isAIPlayer && flag.captured >= flag.capturedMax) {
            createStep = 1;
            // Requires an AIFlexibleFortificationBuilder on the same GameObject.
            gameObject.GetComponent<AIFlexibleFortificationBuilder>().CreateFortification();
        }
    }
    
    void BuildOld()
    {
        
        // Losing AI control resets the step to -1, which stops further placement.
        if (createStep > -1 && team.teamID.isAIPlayer == false) {
            createStep = -1;
        }
        if (createStep > -1 && flag.captured >= flag.capturedMax)
        {
            double size = 34;
            double numHuts = 4;
            double wallSep = 3;
            double hutSep = 1.5; //hut separation goes [numHuts] times from center

            //Algorithm begin
            if (createStep < numHuts)
            {
                // Steps 0 to 3 place one building each at 45, 135, 225 and 315 degrees, 1.5 units
                // from the flag, with odds of hut 20%, catapult factory 40%, stable 30%, archer
                // house 10%.
                double dir = 360.0 / numHuts * createStep + 45;
                Vector3 buildPos = BuildingSpawnPosition(dir, hutSep);
                Quaternion rot = BuildingSpawnRotation(dir);
                
                //Create hut
                var rand = UnityEngine.Random.value;
                if (rand > 0.8f) {
                    unitSpawner.SpawnUnit(hutPrefab, buildPos, team, rot);
                } else if (rand > 0.4f) {
                    unitSpawner.SpawnUnit(catapultFactoryPrefab, buildPos, team, rot);
                } else if (rand > 0.1f) {
                    unitSpawner.SpawnUnit(stablePrefab, buildPos, team, rot);
                } else {
                    unitSpawner.SpawnUnit(archerHutPrefab, buildPos, team, rot);
                }

                createStep++;
            } else if (createStep < size + numHuts)
            {
                // Steps 4 to 37 spread slots of about 10.6 degrees on a 3-unit ring; step 7 sits
                // at 74.1 degrees and step 8 at 84.7.
                double dir = 360.0 / size * createStep;
                Vector3 buildPos = BuildingSpawnPosition(dir, wallSep);
                Quaternion rot = BuildingSpawnRotation(dir);
                //Create wall
                if (Math.Abs(dir) > 20 && Math.Abs(dir - 90) > 20 && Math.Abs(dir - 180) > 20 && Math.Abs(dir - 270) > 20)
                {
                    unitSpawner.SpawnUnit(wallPrefab, buildPos, team, rot);
                }
                else if (Math.Abs(dir) > 10 && Math.Abs(dir - 90) > 10 && Math.Abs(dir - 180) > 10 && Math.Abs(dir - 270) > 10) 
                {
                    unitSpawner.SpawnUnit(turretPrefab, buildPos, team, rot);
                }
                else if (justSpawnedGate == false) {
                    unitSpawner.SpawnUnit(gatePrefab, buildPos, team, rot);
                    justSpawnedGate = true;
                }
                createStep++;
            }



        }

    }

    private Vector3 BuildingSpawnPosition(double dir, double separation)
    {
        // Offset by separation along (cos dir, sin dir) in x-z and set 0.25 below the flag.
        Vector3 ret = new Vector3((float)(Math.Cos(dir*Mathf.Deg2Rad) 
            * separation + transform.position.x), transform.position.y - 0.25f,
                ((float)(Math.Sin(dir * Mathf.Deg2Rad) * separation + transform.position.z)));
        return ret;
    }
    private Quaternion BuildingSpawnRotation(double dir)
    {
        // Random.Range with int arguments yields -10 to 9, so the yaw is 90 - dir plus a
        // whole-degree jitter.
        Quaternion ret = Quaternion.Euler(0, (float) (-dir + 90 + UnityEngine.Random.Range(-10, 10)), 0);
        return ret;
    }
}
