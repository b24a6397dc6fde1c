/*
 * Moves an object along a NavMeshPathCustom corner by corner. When the NavMeshAgent has no path
 * and is usable, it is given the next corner as its destination; otherwise the object is moved
 * directly with MoveTowards at the agent's speed. segment tracks the current leg and advances once
 * the object comes within speed units of the next corner. Reaching the end fires onReachedTarget
 * and clears the path, and Start needs a NavMeshAgent on the same object.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

public class NavMeshAgentCustom : MonoBehaviour
{
    NavMeshPathCustom _path;
    /// <summary>
    /// Start overwrites this with the agent's speed; it serves both as the movement rate and as the
    /// distance at which a corner counts as reached.
    /// </summary>
    float speed = 3;
    float segmentPosition;
    /// <summary>
    /// Index of the corner the current leg starts from; the leg heads for corner segment+1.
    /// </summary>
    int segment;
    public UnityEvent onReachedTarget;
    public UnityEvent onStartMoving;


    LineRenderer debugPathRenderer;
    bool showDebugPath = false;
    
    string reasonForPath = "No reason";

    public NavMeshPathCustom path {
        get{
            return _path;
        }
    }

    /// <summary>
    /// Resets progress to the first leg; onStartMoving fires only for a path with at least one
    /// corner, and the debug line is drawn only when showDebugPath is set.
    /// </summary>
    public void SetPath(NavMeshPathCustom path, string reasonForPathChange){
        segment = 0;
        segmentPosition = 0;
        _path = path;
        reasonForPath = reasonForPathChange;
        if(_path != null) {
            if(_path.corners.Count > 0) {
                onStartMoving.Invoke();
            }
        }
        if(showDebugPath ) {
            // if debug path renderer null, aquire or create it
            if(debugPathRenderer == null) {
                debugPathRenderer = gameObject.GetComponent<LineRenderer>();
                if(debugPathRenderer == null) {
                    debugPathRenderer = gameObject.AddComponent<LineRenderer>();
                }
                debugPathRenderer.enabled = true;
            }
            // update the line renderer
            if(path != null) {
                if(path.corners != null) {
                    debugPathRenderer.positionCount = path.corners.Count;
                    debugPathRenderer.SetPositions(path.corners.ToArray());
                }
            }
        }
    }

    NavMeshAgent agent;

    void Awake() {
        // Replaces any listeners set in the inspector with an empty event; onStartMoving keeps its
        // serialized listeners.
        onReachedTarget = new UnityEvent();
    }

    // Start is called before the first frame update
    void Start()
    {
        if(showDebugPath) {
            Debug.Log("showDebugPath " + gameObject.name, gameObject);
            debugPathRenderer = gameObject.AddComponent<LineRenderer>();
        }
        // Starts with no path, so Update returns early until SetPath receives a path with corners.
        SetPath(null, "Initialize");
        agent = GetComponent<NavMeshAgent>();
        speed = agent.speed;
    }

    /// <summary>
    /// True when segment is at least Count-1; with 3 corners that means segment 2, where the target
    /// index is clamped to the last corner.
    /// </summary>
    bool OnFinalSegmentOfPath() {
        return segment >= path.corners.Count - 1;
    }

    // Update is called once per frame
    void Update()
    {
        if(showDebugPath && debugPathRenderer == null) {
            debugPathRenderer = gameObject.AddComponent<LineRenderer>();
            debugPathRenderer.positionCount = path.corners.Count;
            debugPathRenderer.SetPositions(path.corners.ToArray());
        }
        if(path == null || path.corners.Count == 0) { 
            return;
        }

        // Targets the corner after segment, clamped to the last corner once segment reaches it.
        Vector3 target = path.corners[Mathf.Min(segment+1, path.corners.Count-1)];

        // Navmeshagent isn't enabling it's position changing
        if(agent.hasPath == false) {
            // There are troubles with doing this, mainly where it doesn't seem to set the path on the higher lod version of the navmeshagent
            // Do this instead - use movetowards from my script


            if(agent.isActiveAndEnabled && agent.isOnNavMesh) {
                // Runs only while the agent has no path, so the destination is not reissued every
                // frame.
                agent.SetDestination(target);
            } else {
                // Used when the agent is disabled or off the mesh: steps toward the target by
                // speed times frame time.
                transform.position = Vector3.MoveTowards(transform.position, target, Time.deltaTime * speed);
                if(OnFinalSegmentOfPath()) {
                    // Arrival means being within one frame's travel; at speed 3 and 60 fps that is
                    // 0.05 units.
                    if(Vector3.Distance(transform.position, target) < Time.deltaTime*speed) {
                        onReachedTarget.Invoke();
                        SetPath(null, "Reached end of path");
                    }
                }
            }
        }

        if(path != null && OnFinalSegmentOfPath() == false) {
            // A corner counts as reached within speed units, which is 3 units at speed 3.
            if(Vector3.Distance(transform.position, path.corners[segment+1]) < speed) {
                segment++;
                // After advancing, the next corner becomes the agent's destination; without a
                // usable agent, the object is snapped to the nearest navmesh point within 100
                // units.
                if(segment < path.corners.Count - 1) {
                    if(agent.isActiveAndEnabled && agent.isOnNavMesh) {
                        agent.SetDestination(path.corners[segment + 1]);
                    } else {
                        // Keep the character on the nav mesh
                        NavMeshHit hit;
                        if(NavMesh.SamplePosition(transform.position, out hit, 100f, NavMesh.AllAreas)) {
                            transform.position = hit.position;
                        }
                    }
                }
                // Faces the next corner whenever one remains.
                if (segment < path.corners.Count - 1) {
                    transform.LookAt(path.corners[segment + 1]);
                }
            }
        } else {
            // On the last leg, completion is checked only while the agent is usable.
            if(agent.isActiveAndEnabled && agent.isOnNavMesh) {
                // The end is reached when the agent reports a finite remaining distance, a
                // complete path and zero velocity, or when the object is within one frame's travel
                // of the target.
                if((agent.remainingDistance == Mathf.Infinity == false
                    && agent.pathStatus == NavMeshPathStatus.PathComplete
                    && agent.velocity.magnitude == 0) // When unit has reached end of path for navmeshagent
                    || Vector3.Distance(transform.position, target) < Time.deltaTime*speed) // When unit has reached end of path using movetowards
                {
                    onReachedTarget.Invoke();
                    SetPath(null, "Reached end of path");
                }
            }
        }
    }
}
