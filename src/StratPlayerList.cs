/*
 * Scene-wide registry and factory for StratPlayers. Start builds a seven-colour palette, reads the
 * AI setting and creates players: online only for the local Photon player (VR and PC when enabled,
 * AI only on the master client), offline one per enabled type. AddPlayer instantiates the prefab
 * through NetworkSync.Create, fills in its fields, sets its colour and wires the VR or PC placer,
 * selector and camera rig to it. The players list is made in Awake and filled by each
 * StratPlayer's own Start, so it exists before any player registers.
 */
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;
using Photon.Realtime;
using UnityEngine.UI;

public class StratPlayerList : MonoBehaviour
{
    public int playerCount;
    public int aiPlayers;
    public List<StratPlayer> players { get; private set; }

    /// <summary>
    /// Online, IDs come from the actor number times three plus a per-type offset: VR 0, PC 1, AI 2,
    /// so actor 1's PC player gets 4. Offline, the arguments are ignored and each call takes the
    /// next counter value, so IDs follow call order.
    /// </summary>
    public int GetPlayerID(int photonActor, StratPlayer.TeamType teamType)
    {
        int ID = 0;
        if (NetworkSync.PlayingOnline)
        {
            ID = photonActor * 3;
            if (teamType == StratPlayer.TeamType.PC) { ID += 1; }
            if (teamType == StratPlayer.TeamType.AI) { ID += 2; }
        }
        else
        {
            ID = spawnedPlayers++;
        }
        return ID;
    }

    int spawnedPlayers = 0;

    List<Color> colors;

    private void Awake()
    {
        players = new List<StratPlayer>();
    }

    [SerializeField]
    ResourceControllerScriptableObject resourceController;
    [SerializeField]
    PhotonView photonView;
    [SerializeField]
    VRBuildingPlacer vrBuildingPlacer;
    [SerializeField]
    PCBuildingPlacer pcBuildingPlacer;
    [SerializeField]
    VRUnitSelector vrUnitSelector;
    [SerializeField]
    PCUnitSelector pcUnitSelector;
    [SerializeField]
    PlayerAvatarSpawner avatarSpawner;

    public Color GetPlayerColor(int photonActor, StratPlayer.TeamType teamType)
    {
        int ID = GetPlayerID(photonActor, teamType);

        // IDs past the palette get a random opaque colour; for example, actor 2's PC player has ID
        // 7, beyond the seven entries.
        if (ID >= 0 && ID < colors.Count)
        {
            return colors[ID];
        }
        else
        {
            if(ID < 0)
            {
                Debug.LogError("ID =  " + ID);
            }
            return new Color(Random.value, Random.value, Random.value, 1);
        }
    }

    private void Start()
    {
        colors = new List<Color>();

        colors.Add(Color.blue);
        colors.Add(Color.red);
        colors.Add(Color.yellow);
        colors.Add(Color.green);
        colors.Add(Color.magenta);
        colors.Add(Color.cyan);
        colors.Add(Color.gray);

        // Unity returns 0 when the key is missing, so AI players then add nothing to playerCount.
        aiPlayers = PlayerPrefs.GetInt("aiPlayerEnabled");

        playerCount = NetworkSync.PlayerCount + aiPlayers;

        if (NetworkSync.PlayingOnline)
        {
            foreach (Player player in PhotonNetwork.PlayerList)
            {
                if (player.IsLocal)
                {
                    if (resourceController.vrPlayerEnabled)
                    {
                        AddPlayer(player, StratPlayer.TeamType.VR, resourceController.gameOverScreenVR, GetPlayerColor(player.ActorNumber, StratPlayer.TeamType.VR));
                    }
                    if (resourceController.pcPlayerEnabled)
                    {
                        AddPlayer(player, StratPlayer.TeamType.PC, resourceController.gameOverScreenPC, GetPlayerColor(player.ActorNumber, StratPlayer.TeamType.PC));
                    }
                    if (NetworkSync.IsMasterClient && resourceController.aiPlayerEnabled)
                    {
                        AddPlayer(player, StratPlayer.TeamType.AI, null, GetPlayerColor(player.ActorNumber, StratPlayer.TeamType.AI));
                    }
                }
            }
        }
        else
        {
            // Because offline IDs are sequential, the colours follow creation order: PC blue, VR
            // red, AI yellow when all three are enabled, whatever actor numbers are passed.
            if (resourceController.pcPlayerEnabled)
            {
                AddPlayer(null, StratPlayer.TeamType.PC, resourceController.gameOverScreenPC, GetPlayerColor(1, StratPlayer.TeamType.PC));
            }
            if (resourceController.vrPlayerEnabled)
            {
                AddPlayer(null, StratPlayer.TeamType.VR, resourceController.gameOverScreenVR, GetPlayerColor(0, StratPlayer.TeamType.VR));
            }
            if (resourceController.aiPlayerEnabled)
            {
                AddPlayer(null, StratPlayer.TeamType.AI, null, GetPlayerColor(2, StratPlayer.TeamType.AI));
            }
        }
    }

    public void AddPlayer(Player photonPlayer, StratPlayer.TeamType teamType, GameObject gameOverScreen, Color teamColor)
    {
        Transform newTransform = NetworkSync.Create(stratPlayerPrefab, transform.position, Quaternion.identity);
        if (photonPlayer != null)
        {
            newTransform.name = "StratPlayer" + photonPlayer.ActorNumber + " " + teamType.ToString();
        }
        StratPlayer stratPlayer = newTransform.GetComponent<StratPlayer>();
        stratPlayer.photonPlayer = photonPlayer;
        stratPlayer.gameOverScreen = gameOverScreen;
        stratPlayer.teamType = teamType;

        // Set after teamType, because the colour setter uses the type to decide whether to
        // broadcast the colour RPC.
        stratPlayer.color = teamColor;

        stratPlayer.resourceController = resourceController;

        // Only VR and PC players take over the scene's placer, selector and camera rig; AI players
        // get none.
        if (teamType == StratPlayer.TeamType.VR)
        {
            vrBuildingPlacer.team = stratPlayer;
            vrUnitSelector.stratPlayer = stratPlayer;
            stratPlayer.cameraRig = vrCameraRig;
            avatarSpawner.SpawnAvatar(stratPlayer);
        }
        if (teamType == StratPlayer.TeamType.PC)
        {
            pcBuildingPlacer.team = stratPlayer;
            pcUnitSelector.stratPlayer = stratPlayer;
            stratPlayer.cameraRig = pcCameraRig;
        }
    }


    StratPlayerCameraRigSetter[] _cameraRigSetters;
    StratPlayerCameraRigSetter[] cameraRigSetters
    {
        get
        {
            if (_cameraRigSetters == null)
            {
                // Searched once, so setters added to the scene later are not seen.
                _cameraRigSetters = FindObjectsOfType<StratPlayerCameraRigSetter>();
            }
            return _cameraRigSetters;
        }
    }

    Transform _vrCameraRig;
    Transform vrCameraRig
    {
        get {
            int cameraRigSettersLength = cameraRigSetters.Length;
            // Scans every read; the last matching setter wins, and the previous value is kept when
            // none matches.
            for (int i = 0; i < cameraRigSettersLength; i++)
            {
                if (cameraRigSetters[i].teamType == StratPlayer.TeamType.VR)
                {
                    _vrCameraRig = cameraRigSetters[i].transform;
                }
            }
            return _vrCameraRig;
        }
    }

    Transform _pcCameraRig;
    Transform pcCameraRig
    {
        get
        {
            int cameraRigSettersLength = cameraRigSetters.Length;
            // Same rule as the VR rig: last matching setter wins, and the earlier value stays when
            // none is found.
            for (int i = 0; i < cameraRigSettersLength; i++)
            {
                if (cameraRigSetters[i].teamType == StratPlayer.TeamType.PC)
                {
                    _pcCameraRig = cameraRigSetters[i].transform;
                }
            }
            return _pcCameraRig;
        }
    }

    public void SpawnAllLocalPlayers()
    {
        FlowDebug.Add("StratPlayerList.SpawnAllLocalPlayers()", 1);
        FlowDebug.Add("SpawnAllLocalPlayers players.Count = " + players.Count + " " + gameObject.name, 1);
        foreach (StratPlayer player in players)
        {
            // Starting units are spawned only by the client that controls each player, matching
            // the rule for broadcasting colour.
            if (player.isLocalHumanPlayer || (player.isAIPlayer && NetworkSync.IsMasterClient))
            {
                player.GetComponent<SpawnPlayersStartingUnits>().StartSpawn();
            }
        }
    }

    public StratPlayer GetLocalPlayerOfType(StratPlayer.TeamType teamType)
    {
        // Returns the first local human of the type, or null when there is none.
        foreach (StratPlayer player in players)
        {
            if (player.isLocalHumanPlayer && player.teamType == teamType)
            {
                return player;
            }
        }
        return null;
    }

    public Transform stratPlayerPrefab;
}
