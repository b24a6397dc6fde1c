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
    // AI sides' units ask their brain for orders this often, in seconds.
    const float aiOrderInterval = 3f;
    float aiOrderTimer;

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
        aiOrderTimer = Random.value * aiOrderInterval;
        if (isWaterUnit && transport != null && IsAIUnitOnMaster())
        {
            team.teamID.aiBrain.AddBoat(transform);
        }
    }

    void Update()
    {
        dudDetector.DetectDud();
        if (IsAIUnitOnMaster())
        {
            aiOrderTimer -= Time.deltaTime;
            if (aiOrderTimer <= 0f)
            {
                aiOrderTimer = aiOrderInterval;
                TakeAIOrder();
            }
        }
    }

    bool IsAIUnitOnMaster()
    {
        return team.teamID != null && team.teamID.isAIPlayer && NetworkSync.IsMasterClient;
    }

    /// <summary>
    /// An idle land unit heads for the nearest flag its side doesn't fully hold while its brain
    /// attacks. Across water it asks for a dock near itself until its side has a boat, then boards
    /// the nearest one.
    /// </summary>
    void TakeAIOrder()
    {
        AIBrain brain = team.teamID.aiBrain;
        if (HasTarget || isWaterUnit || brain.aiState != AIBrain.AIState.Attacking)
        {
            return;
        }
        GameObject flag = brain.GetNthNearestUncapturedBase(team, transform.position, 0);
        if (flag == null)
        {
            return;
        }
        Vector3 target = flag.transform.position;
        if (MapUtils.IsLandPath(transform.position, target))
        {
            Target(target, 0, false, 0, 0);
            return;
        }
        Transform boat = brain.NearestBoat(transform.position);
        if (boat == null)
        {
            brain.RequestDock(transform.position);
        }
        else
        {
            GetComponent<UnitTransportInteraction>().TargetEnterVehicle(boat.GetComponent<Transport>(), target);
        }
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
