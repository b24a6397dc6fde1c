/*
 * Clears fog of exploration around the local human player's units. One second after enabling, it
 * reads the fog grid from the resource controller and checks the team. If the unit belongs to the
 * local human player, it polls every 0.2 s and removes and destroys the nearest fog object within
 * 20 units.
 */
using UnityEngine;
using Photon.Pun;

public class Explore : MonoBehaviour
{
    BucketGrid fogBucketGrid;
    /// <summary>
    /// Starts true so the first tick searches before the unit has moved. It stays true while each
    /// tick still finds fog, so fog is cleared one piece per tick until none is in range.
    /// </summary>
    bool remainingFogs = true;
    [SerializeField]
    ResourceControllerScriptableObject resourceController;
    Vector3 lastPos;
    Team team;
    PhotonView photonView;


    public void SetResourceController(ResourceControllerScriptableObject resourceController)
    {
        this.resourceController = resourceController;
        fogBucketGrid = resourceController.fogBucketGrid;
    }

    public void Start()
    {

    }

    private void OnEnable()
    {
        Invoke("SetTeamAndStartExploreTimer", 1);
    }

    /// <summary>
    /// Only the local human player's units start the timer, so other teams never clear fog.
    /// fogBucketGrid is taken from resourceController here, before the first tick.
    /// </summary>
    public void SetTeamAndStartExploreTimer()
    {
        SetResourceController(resourceController);
        photonView = GetComponent<PhotonView>();

        team = GetComponent<Team>();
        if (team.teamID.isLocalHumanPlayer)
        {
            Invoke("ExploreTimer", .2f);
        }
    }

    void ExploreTimer()
    {
        // Searches only if the unit moved more than 0.5 since the last search or the last search
        // found fog. Example: a unit at rest after a miss has distance 0 and remainingFogs false,
        // so the tick does nothing.
        if (Vector3.Distance(transform.position, lastPos) > 0.5f || remainingFogs)
        {
            var nearest = fogBucketGrid.getNearestObject(transform.position, 20);
            if (nearest != null)
            {
                fogBucketGrid.QueueRemoveBucketable(nearest);
                Destroy(nearest.gameObject);
                remainingFogs = true;
            }
            else
            {
                remainingFogs = false;
            }
            // Updated only when a search ran, so movement is measured from the last search
            // position.
            lastPos = transform.position;
        }
        Invoke("ExploreTimer", .2f);
    }
}
