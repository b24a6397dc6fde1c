/*
 * Links a unit or building to its owning StratPlayer and optionally registers it with the resource
 * controller. Setting the owner refreshes the object's team colours. SyncStratPlayer sends the
 * owner's view ID by RPC so every client resolves the same StratPlayer. Counted objects register
 * one second after Start.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;

using Photon.Realtime;

public class Team : MonoBehaviour
{
    public TeamStats teamStats;

    public bool countsTowardsMaxUnitCount; // needed during init for networked spawning
    public bool countsTowardsMaxBuildingCount;

    public ResourceControllerScriptableObject resourceController;
    PhotonView photonView;

    public int playerPhotonViewID;

    bool setColors = true;

    StratPlayer _teamID;
    /// <summary>
    /// Every assignment, including the RPC path, recolours the object through its TeamColorSetter
    /// when one is attached.
    /// </summary>
    public StratPlayer teamID {
        get
        {
            return _teamID;
        }
        set { 
            _teamID = value;
            UpdateTeamColors();
        }
    }

    void UpdateTeamColors()
    {
        TeamColorSetter teamColorSetter = GetComponent<TeamColorSetter>();
        if (teamColorSetter != null)
        {
            teamColorSetter.SetTextureColors();
        }
    }

    public Team(StratPlayer stratPlayer)
    {
        teamID = stratPlayer;
    }

    public bool Equals(Team team)
    {
        // Teams compare by StratPlayer reference, so two objects with no owner count as the same
        // team.
        if (teamID == team.teamID)
        {
            return true;
        }
        return false;
    }

    public static bool SameTeam(Team team1, Team team2)
    {
        return team1.teamID == team2.teamID;
    }

    public StratPlayer stratPlayer { get { return teamID; } }

    public void SyncStratPlayer(PhotonView stratPlayerPhotonView)
    {
        if (photonView == null)
        {
            photonView = GetComponent<PhotonView>();
        }
        photonView.RPC("SetStratPlayerFromPhotonView", RpcTarget.All, stratPlayerPhotonView.ViewID);
    }

    [PunRPC]
    public void SetStratPlayerFromPhotonView(int viewID)
    {
        // Expects the view ID to exist on this client and carry a StratPlayer.
        PhotonView stratPlayerPhotonView = PhotonView.Find(viewID);
        teamID = stratPlayerPhotonView.transform.GetComponent<StratPlayer>();
    }

    public bool isLocalHumanPlayer
    {
        get
        {
            return stratPlayer.isLocalHumanPlayer;
        }
    }

    void Start()
    {
        photonView = GetComponent<PhotonView>();
        teamStats = resourceController.teamStats;


        // Runs once per object, one second after Start, adding it to the unit list, building list
        // or both.
        if (countsTowardsMaxUnitCount || countsTowardsMaxBuildingCount)
        {
            Invoke("IncrementUnitCounterAlarm", 1.0f);
        }
    }

    private void IncrementUnitCounterAlarm()
    {
        if (countsTowardsMaxUnitCount)
        {
            AddToUnitsList();
        }
        if (countsTowardsMaxBuildingCount)
        {
            AddToBuildingsList();
        }

    }

    void AddToUnitsList()
    {
        resourceController.AddUnit(this, transform);
    }

    void AddToBuildingsList()
    {
        resourceController.AddBuilding(this, transform);
    }

    public static StratPlayer NoTeam;
}
