/*
 * Represents one participant in a match (AI, PC, VR or online) and holds its coins, unit and
 * building lists, team colour and material, and keeps its UI labels in step. Coin and colour
 * changes go through Photon RPCs when playing online, so every client applies the same value. The
 * PhotonView, owning Player, population label, material, max unit count and scene StratPlayerList
 * are looked up once on first use and then cached. On Start the player registers itself in the
 * StratPlayerList, resets its lists and enables its AIBrain only for AI players.
 */
using Photon.Pun;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Photon.Realtime;
using System.Linq;

public class StratPlayer : MonoBehaviour
{
    Player _photonPlayer;
    public Team team;

    public enum TeamType { PC, VR, AI, Online };
    public TeamType teamType = TeamType.Online;
    public string Name
    {
        get
        {
            // The checks run in order, so an AI player is named "AI Player" even online, and an
            // online human uses the Photon nickname before falling back to a VR or PC name.
            if (teamType == TeamType.AI)
            {
                return "AI Player";
            }
            if (NetworkSync.PlayingOnline && photonPlayer != null)
            {
                return photonPlayer.NickName;
            }
            if (teamType == TeamType.VR)
            {
                return "VR Player";
            }
            if (teamType == TeamType.PC)
            {
                return "PC Player";
            }
            return "No name";
        }
    }

    public Player photonPlayer
    {
        get
        {
            // Falls back to the PhotonView owner when nothing was assigned; it stays cached once
            // non-null, and while still null the lookup and log repeat on every read.
            if (_photonPlayer == null)
            {
                _photonPlayer = photonView.Owner;

                if (_photonPlayer == null)
                    Debug.Log("_photonPlayer == null!!! " + gameObject.name, gameObject);
            }

            return _photonPlayer;
        }
        set { _photonPlayer = value; }
    }
    public Transform cameraRig;

    public GameObject gameOverScreen;
    public List<Transform> _units;
    int _maxUnitsPerTeam = 0;
    public List<Transform> buildings;
    public bool finishedLoading;

    public ResourceControllerScriptableObject resourceController;
    public Text coinsLabel;
    public Text _populationLabel;
    public TextMesh coinsLabelMesh;

    public List<Transform> units
    {
        get { return _units; }
        set
        {
            _units = value;
            UpdatePopulationLabels();
        }
    }

    /// <summary>
    /// Shows "count / max", for example "3 / 20"; only PC and VR players get a label, so for other
    /// types this does nothing.
    /// </summary>
    public void UpdatePopulationLabels()
    {
        if (populationLabel != null)
        {
            populationLabel.text = _units.Count + " / " + maxUnitsPerTeam;
        }
    }

    int maxUnitsPerTeam
    {
        get
        {
            // Zero marks "not yet read", so a GameSettings value of zero makes every read repeat
            // the scene search.
            if (_maxUnitsPerTeam == 0)
            {
                _maxUnitsPerTeam = FindObjectOfType<GameSettings>().maxUnitsPerTeam;
            }
            return _maxUnitsPerTeam;
        }
    }
    int _coins = 250;
    public int coins
    {
        get
        {
            return _coins;
        }
        // The setter never writes _coins itself; the new value lands only when SyncCoins runs, for
        // example coins -= 50 from 250 sends 200 to all clients.
        set {
            if (NetworkSync.PlayingOnline)
            {
                photonView.RPC("SyncCoins", RpcTarget.All, value);
            }
            else
            {
                SyncCoins(value);
            }
        }
    }

    [PunRPC]
    public void SyncCoins(int newCoins)
    {
        _coins = newCoins;
        UpdateCoinsLabel();
    }

    public Text populationLabel
    {
        get
        {
            // PC and VR players take the label from the shared resource controller; AI and Online
            // players stay null.
            if (_populationLabel == null)
            {
                if (teamType == TeamType.PC && _populationLabel == null)
                {
                    _populationLabel = resourceController.pcPopulationLabel;
                }
                if (teamType == TeamType.VR && _populationLabel == null)
                {
                    _populationLabel = resourceController.vrPopulationLabel;
                }
            }
            return _populationLabel;
        }
    }

    /// <summary>
    /// Binds the label for this player's type from the resource controller if none is set, then
    /// writes the coin count to whichever label kinds exist.
    /// </summary>
    public void UpdateCoinsLabel()
    {
        if (teamType == TeamType.VR && coinsLabelMesh == null)
        {
            coinsLabelMesh = resourceController.OVRCoinsTextMesh;
        }

        if (teamType == TeamType.PC && coinsLabel == null)
        {
            coinsLabel = resourceController.PCCoinsText;
        }

        if (coinsLabel != null)
        {
            coinsLabel.text = "" + _coins;
        }

        if (coinsLabelMesh != null)
        {
            coinsLabelMesh.text = "" + _coins;
        }
    }

    public Color testColor;
    [SerializeField]
    public Color color
    {
        get { return _color; }
        // The material is recoloured locally at once; only the controlling client (a local human,
        // or the master client for an AI) broadcasts, buffered so clients joining later also
        // receive it.
        set
        {
            _color = value;
            testColor = _color;
            material.color = _color;
            if (isLocalHumanPlayer || (isAIPlayer && NetworkSync.IsMasterClient))
            {
                photonView.RPC("SetColorRPC", RpcTarget.AllBufferedViaServer, _color.r, _color.g, _color.b);
            }
        }
    }

    [PunRPC]
    void SetColorRPC(float r, float g, float b)
    {
        Debug.Log("Set color for StratPlayer with photon view ID " + photonView.ViewID + " rgb = [" + r + "," + g + "," + b + "]", gameObject);
        _color = new Color(r, g, b, 1.0f);
        material.color = _color;
    }
    Color _color;

    [SerializeField]
    Shader shader;

    public Material material
    {
        get
        {
            // Created once from the serialized shader and started with the current colour; a
            // missing shader is logged but construction still goes ahead.
            if (_material == null)
            {
                if (shader == null)
                {
                    Debug.LogError("Need to set shader to use in StratPlayer prefab");
                }
                _material = new Material(shader);
                _material.color = color;
            }
            return _material;
        }
    }
    Material _material;

    public bool spawned;

    public AIBrain aiBrain;

    PhotonView _photonView;
    public PhotonView photonView
    {
        get
        {
            if (_photonView == null)
            {
                _photonView = GetComponent<PhotonView>();
            }
            return _photonView;
        }
        set
        {
            _photonView = value;
        }
    }

    StratPlayerList _stratPlayerList;
    StratPlayerList stratPlayerList
    {
        get
        {
            if (_stratPlayerList == null)
            {
                _stratPlayerList = FindObjectOfType<StratPlayerList>();
                if (_stratPlayerList == null)
                {
                    Debug.LogError("No StratPlayerList found iin scene", gameObject);
                }
            }
            return _stratPlayerList;
        }
    }

    void Start()
    {
        // Registers in the scene list before the unit list exists, so the population label is
        // first updated here with zero units; the coins label shows the starting coins.
        stratPlayerList.players.Add(this);
        units = new List<Transform>();
        UpdateCoinsLabel();
        buildings = new List<Transform>();

        aiBrain = GetComponent<AIBrain>();
        aiBrain.enabled = (teamType == TeamType.AI);
    }

    public bool isAIPlayer { get { return teamType == TeamType.AI; } }

    public bool isLocalHumanPlayer {
        get
        {
            // PC and VR players always count as local; an Online player counts only when this
            // client owns its PhotonView.
            return (teamType == TeamType.VR || teamType == TeamType.PC || (teamType == TeamType.Online && photonView.IsMine));
        }
    }

    /// <summary>
    /// Expects the view ID to exist and carry a StratPlayer.
    /// </summary>
    public static StratPlayer GetStratPlayerByViewID(int viewID)
    {
        return PhotonView.Find(viewID).GetComponent<StratPlayer>();
    }
}
