/*
 * Builds a square grid of terrain tiles and shares the random inputs so that every client
 * generates the same map. On the master, or offline, Generate picks noise offsets and a seed from
 * the time of day. Online it sends them to everyone through a buffered RPC; offline it calls
 * SpawnFlatWorld directly. SpawnFlatWorld creates mapWidthInTiles squared tiles and runs each
 * tile's MapGenerator, and about 0.1 s later OnFinishGeneratingMap asks the SpawnPointGenerator
 * for spawn points. A one-second timer then enables at most one queued NavMeshSourceTag per tick.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Photon.Pun;

public class MapGeneratorTileSpawner : MonoBehaviour {

    [SerializeField]
    private Transform tile;
    /// <summary>
    /// Grid of each tile's NavMeshSourceTag, indexed [x, y] in the same order the tiles are
    /// spawned.
    /// </summary>
    private NavMeshSourceTag[,] navMeshSourceTags;
    private int currentX, currentY;

    public int tileWidth = 79;
   [SerializeField]
    private float tileHeight = -2f;
    public int mapWidthInTiles = 3;
    public float xoffset1, xoffset2, yoffset1, yoffset2;
    public float falloffDistance = 20f;
    public List<Vector3> spawnPoints;
    /// <summary>
    /// lowest and highest are used by SpawnFlatWorld to derive middleHeight after all tiles have
    /// generated.
    /// </summary>
    public float lowest, highest,middleHeight;
    private SpawnPointGenerator spawnPointGenerator;

    public Queue<NavMeshSourceTag> _tilesToEnable;

    /// <summary>
    /// Creates the queue on first access, so reading it never returns null even when nothing has
    /// been assigned.
    /// </summary>
    public Queue<NavMeshSourceTag> tilesToEnable {
        get {
            if (_tilesToEnable == null) {
                _tilesToEnable = new Queue<NavMeshSourceTag>();
            }
            return _tilesToEnable;
        }
        set {
            _tilesToEnable = value;
        }

    }

    public ResourceControllerScriptableObject resourceController;


    [SerializeField]
    private StratPlayerList stratPlayerList;

    private PhotonView photonView;

    /// <summary>
    /// Non-master clients skip Generate and wait for the buffered RPC. The nav mesh timer starts on
    /// every client.
    /// </summary>
    void Start() {
        photonView = GetComponent<PhotonView>();
        if (NetworkSync.IsMasterClient) {
            Generate();
        }
        Invoke("GenerateNavMeshTimer", 1f);
    }

	private void Generate() {
        FlowDebug.Add("Generate",1);

        spawnPoints = new List<Vector3>();

        xoffset1 = Random.value * 100f;
        xoffset2 = Random.value * 100f;
        yoffset1 = Random.value * 100f;
        yoffset2 = Random.value * 100f;

        // Seed taken from seconds since midnight plus integer terms of this object's position; for
        // example, 14:03:25 gives 25 + 180 + 50400 = 50605 before the position terms.
        int seed = System.DateTime.Now.Second + System.DateTime.Now.Minute * 60 + System.DateTime.Now.Hour * 60 * 60 + (int)transform.position.x +
           (int)transform.position.y + (int)Vector3.Distance(transform.position, new Vector3(1,0,2));
       
        if (NetworkSync.PlayingOnline){
            if (NetworkSync.IsMasterClient){
                // AllBufferedViaServer also runs the RPC on the master and replays it to players
                // who join later, so all clients build from the same offsets and seed.
                GetComponent<PhotonView>().RPC("SpawnFlatWorldRPC",RpcTarget.AllBufferedViaServer, xoffset1,xoffset2,yoffset1,yoffset2,seed);
            }
        }else{
             SpawnFlatWorld(xoffset1,xoffset2,yoffset1,yoffset2,seed);
        }
    }

    //Called when the network is done generating the map, hopefully this is reliable
    private void OnFinishGeneratingMap() {
        Debug.Log("Invoking OnFinishGeneratingMap " + gameObject.name, gameObject);
        spawnPointGenerator = FindObjectOfType<SpawnPointGenerator>();
        if (spawnPointGenerator != null) {
            spawnPointGenerator.GenerateSpawnPoints();
        } else {
            Debug.LogError("Couldn't find a spawn point in the scene!", gameObject);
        }
    }

    /// <summary>
    /// True when spawnPoint is at least minDistance from every stored point; an empty list always
    /// gives true.
    /// </summary>
    public bool SpawnPointIsFarEnoughFromOthers(Vector3 spawnPoint, float minDistance) {
        int spawnPointCount = spawnPoints.Count;
        for (int i = 0; i < spawnPointCount; i++) {
            if (Vector3.Distance(spawnPoint, spawnPoints[i]) < minDistance) {
                return false;
            }
        }
        return true;
    }

    // Spawn the map tiles and generate each one
    private void SpawnFlatWorld(float xoffset1, float xoffset2,float yoffset1, float yoffset2, int seed) {
        FlowDebug.Add("SpawnFlatWorld",1);

        // For 3 tiles of width 79 this is 1.5 * 79 - 30 = 88.5.
        falloffDistance = mapWidthInTiles / 2f * tileWidth - 30;
        navMeshSourceTags = new NavMeshSourceTag[mapWidthInTiles, mapWidthInTiles];
        this.xoffset1 = xoffset1;
        this.xoffset2 = xoffset2;
        this.yoffset1 = yoffset1;
        this.yoffset2 = yoffset2;
        int tileCount = 0;
        for (int x = 0; x < mapWidthInTiles; x++) {
            for (int y = 0; y < mapWidthInTiles; y++) {
                // Centres the grid on the origin: for 3 tiles of width 79, the x index 0, 1, 2
                // gives centres at -79, 0 and 79. The -90 degree x rotation is applied to every
                // tile.
                Transform t = Instantiate(tile, new Vector3((x - mapWidthInTiles / 2f) * tileWidth + tileWidth / 2f,
                   tileHeight, (y - mapWidthInTiles / 2f) * tileWidth + tileWidth / 2f), Quaternion.Euler(-90, 0, 0));
                navMeshSourceTags[x, y] = t.GetComponent<NavMeshSourceTag>();
                MapGenerator mapGenerator = t.GetComponent<MapGenerator>();
                mapGenerator.tileSpawner = this;
                // Each tile gets one more row than its width, so 79 units give 80 rows.
                mapGenerator.rows = tileWidth + 1;
                mapGenerator.Generate(seed);
                tileCount++;
            }
        }
        // Enables the tile at index [1, 1], the centre tile for a 3-wide map; this index needs
        // mapWidthInTiles of at least 2.
        navMeshSourceTags[1, 1].enabled = true;
        // Three quarters of the way from lowest to highest, plus 0.5; for lowest 0 and highest 8
        // this gives (4 + 8) / 2 + 0.5 = 6.5.
        middleHeight = ((highest + lowest) / 2 + highest) / 2 + 0.5f;
        if (!NetworkSync.PlayingOnline){
            Invoke("OnFinishGeneratingMap",0.1f);
        }
    }
    [PunRPC]
    public void SpawnFlatWorldRPC(float xoffset1, float xoffset2,float yoffset1, float yoffset2, int seed) {
         Debug.Log("SpawnFlatWorldRPC was called " + gameObject.name, gameObject);
         SpawnFlatWorld(xoffset1,xoffset2,yoffset1,yoffset2,seed);
         Invoke("OnFinishGeneratingMap",0.1f);
    }

    /// <summary>
    /// Dequeues until it enables one tag that was still disabled, skipping tags that are already
    /// enabled, then reschedules itself for one second later. This spreads nav mesh updates over
    /// time.
    /// </summary>
    void GenerateNavMeshTimer() {
        if (tilesToEnable.Count > 0) {
            bool enabledATile = false;
            do {
                NavMeshSourceTag sourceTag = tilesToEnable.Dequeue();
                if (!sourceTag.enabled) {
                    sourceTag.enabled = true;
                    enabledATile = true;
                }
            } while (!enabledATile && tilesToEnable.Count > 0);
        }
        Invoke("GenerateNavMeshTimer", 1);
    }
}
