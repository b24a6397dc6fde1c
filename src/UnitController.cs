using UnityEngine;
using UnityEngine.AI;
using Photon.Pun;

public class UnitController : MonoBehaviour
{
    public Team team;
    public Transport transport;
    public bool isWaterUnit;
    public NavMeshAgent agent;
    public PhotonView photonView;
    NavMeshAgentCustom navMeshAgentCustom;
    DudDetector dudDetector;

    /// <summary>
    /// True from Target until the path's end is reached.
    /// </summary>
    public bool HasTarget { get; private set; }

    void Awake()
    {
        team = GetComponent<Team>();
        transport = GetComponent<Transport>();
        agent = GetComponent<NavMeshAgent>();
        photonView = GetComponent<PhotonView>();
        navMeshAgentCustom = GetComponent<NavMeshAgentCustom>();
    }

    void Start()
    {
        // NavMeshAgentCustom.Awake replaces its event, so subscribe here.
        navMeshAgentCustom.onReachedTarget.AddListener(OnReachedTarget);
        dudDetector = new DudDetector(this);
    }

    void Update()
    {
        dudDetector.DetectDud();
    }

    void OnReachedTarget()
    {
        HasTarget = false;
    }

    /// <summary>
    /// Paths are shared through the resource controller's cache. With no path to position the
    /// current one is kept.
    /// </summary>
    public void Target(Vector3 position, int _unused, bool _unused2, float pathOffsetX, float pathOffsetZ)
    {
        ResourceControllerScriptableObject resourceController = team.resourceController;
        NavMeshPath path = resourceController.GetAlreadyComputedPath(transform.position, position);
        if (path == null)
        {
            path = new NavMeshPath();
            if (!NavMesh.CalculatePath(transform.position, position, NavMesh.AllAreas, path))
            {
                return;
            }
            resourceController.AddNavMeshPath(path);
        }
        NavMeshPathCustom customPath = new NavMeshPathCustom();
        customPath.AddPointsFromNavMeshPath(path, pathOffsetX, pathOffsetZ);
        HasTarget = true;
        navMeshAgentCustom.SetPath(customPath, "Target");
    }
}
