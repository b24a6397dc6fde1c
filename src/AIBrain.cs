/*
 * Drives an AI player's high-level choices: it alternates between attacking and defending on
 * timers, keeps lists of its boats and docks for nearest lookups, builds docks on nearby shoreline
 * through the shared unit spawner, and ranks flags by distance to pick bases not yet fully held by
 * a given team. Flags are gathered once in Start, so flags created later are never ranked.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIBrain : MonoBehaviour {
    
    [SerializeField] private Transform dockPrefab;
    public List <Transform> boats;
    public List<Transform> docks;
    [SerializeField] private ResourceControllerScriptableObject resourceController;
    public Transform debugSphere;
    public StratPlayer stratPlayer;

    public enum AIState {
        Attacking, Defending
    };

    public AIState aiState;
    private GameObject[] Flags;

    void Start() {
        aiState = AIState.Attacking;
        Flags = GameObject.FindGameObjectsWithTag("Flag");
        stratPlayer = GetComponent<StratPlayer>();
        boats = new List<Transform>();
        docks = new List<Transform>();
        // The first switch comes 100 seconds after Start; ChangeAIState then reschedules itself
        // every 60 seconds, so the state keeps alternating for the object's lifetime.
        Invoke("ChangeAIState", 100f);
    }

    void ChangeAIState() {
        if (aiState == AIState.Attacking) {
            aiState = AIState.Defending;
        }
        else {
            aiState = AIState.Attacking;
        }

        Invoke("ChangeAIState", 60);
    }

    public void AddBoat(Transform boat) {
        boats.Add(boat);
    }

    public Transform NearestBoat(Vector3 position) {
        return TransformUtils.NearestTransformInList(position, boats);
    }

    public Transform NearestDock(Vector3 position) {
        return TransformUtils.NearestTransformInList(position, docks);
    }
    
    public Transform RequestDock(Vector3 requestedBuildPosition) {
        // A zero vector is treated as no water point found, which ends the request.
        Vector3 waterPoint = MapUtils.NearestWaterPoint(requestedBuildPosition);
        if (waterPoint == Vector3.zero) {
            return null;
        }
        Vector3 position = waterPoint;
        Transform nearestDock = NearestDock(position);
        // Any existing dock closer than 3 units to the chosen water point blocks a new one.
        if (nearestDock != null && Vector3.Distance(nearestDock.position, position) < 3) {
            return null; // Dock nearby, return null dock!
        }

        float waterDirection = MapUtils.DirectionToWaterAtPoint(position);
        // -1 is treated as no water direction; then the nearest dock is returned instead, which
        // may be null or more than 3 units away.
        if (waterDirection != -1) {
            //Build the dock
            GameObject dock = resourceController.globalUnitSpawner.SpawnUnit(dockPrefab, position, stratPlayer);
            dock.transform.rotation = Quaternion.Euler(0f, waterDirection, 0f);
            docks.Add(dock.transform);
            return dock.transform;
        }
        return nearestDock;

    }

    
    public GameObject GetNthNearestUncapturedBase(Team team, Vector3 position, int n) {
        PriorityQueue queue = new PriorityQueue();
        for (int i = 0; i < Flags.Length; i++) {
            FlagController flagController = Flags[i].GetComponent<FlagController>();
            float distance = Vector3.Distance(Flags[i].transform.position, position);
            // A flag qualifies if its Team differs from the given team or its capture count is
            // below the maximum; the priority is the negated distance, so nearer flags get larger
            // values.
            if (flagController.GetComponent<Team>().Equals(team) == false || flagController.captured < flagController.capturedMax) {
                queue.Enqueue(Flags[i], -distance);
            }
            
        }

        // n is zero-based: n = 0 returns the first dequeued flag and n = 2 the third; n at or
        // above the count returns null.
        if (n >= queue.Count) {
            return null;
        }
        for (int i = 0; i < n; i++) {
            queue.Dequeue();
        }

        return queue.Dequeue() as GameObject;
    }
}
