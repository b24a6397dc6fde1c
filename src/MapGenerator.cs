/*
 * Builds a square terrain from a seed. Generate makes a flat rows-by-rows grid mesh, raises each
 * vertex with two layers of Perlin noise and an edge falloff, hands the result to the
 * MeshCollider, and on the master client scatters trees and flags through NetworkSync. The steps
 * must run in that order, since each reads the mesh the previous one left in meshFilter. Local z
 * of each vertex holds its height, while noise is sampled on world x and z. Height extremes are
 * written back into tileSpawner, which also supplies the noise offsets and falloff distance.
 */
using UnityEngine;
using UnityEngine.Events;

[DefaultExecutionOrder(-1000)] // to ensure that map generates first, before Awake() in other scripts
public class MapGenerator : MonoBehaviour
{
    [SerializeField]
    public int rows = 50;
    [SerializeField]
    private float perlinScalar = 1f;
    [SerializeField]
    private float flagMinTerrainHeight = 1f;
    [SerializeField]
    private float treeMinTerrainHeight = -0.5f;




    
    public MapGeneratorTileSpawner tileSpawner;
    public bool belowWater;
    private MeshFilter meshFilter;
    private LocalNavMeshBuilder localNavMeshBuilder;
    [SerializeField]
    private Transform flagPrefab;
    [SerializeField]
    private Transform rockPrefab;
    [SerializeField]
    private Transform treePrefab;
    [SerializeField]
    private Transform ocean;

    [SerializeField]
    private BucketGrid flagBucketGrid;
    [SerializeField]
    private ResourceControllerScriptableObject resourceController;

    public UnityEvent onGenerateMapComplete;

	#region map generation functions
	/// <summary>
	/// With rows 50 the ocean is scaled to 5 on every axis, and the flag and tree prefabs are
	/// reloaded from Resources on each call, replacing inspector values.
	/// </summary>
	public void Generate(int seed)
    {
        //resize the ocean to the map size
        ocean.localScale = Vector3.one * (rows / 10f);
        //get resources and initialize random
        flagPrefab = Resources.Load<Transform>("Flag");
        treePrefab = Resources.Load<Transform>("PineTree");
        // Seeds Unity's shared Random so the tree and flag rolls in SpawnFlags repeat for the same
        // seed; the noise draws nothing from Random.
        Random.InitState(seed);
        localNavMeshBuilder = FindObjectOfType<LocalNavMeshBuilder>();
        meshFilter = GetComponent<MeshFilter>();

        CreateSquareMesh();
        GenerateRandomMeshPerlin();
        UpdateCollider();
        // Only the master client spawns, so other clients get just the mesh and collider here.
        if(NetworkSync.IsMasterClient)SpawnFlags();
    }
    private void SpawnFlags()
    {
        Vector3[] vertices = meshFilter.mesh.vertices;
        for (int i = 0, l = vertices.Length; i < l; i++)
        {
            int x = GetXFromI(i);
            int y = GetYFromI(i);
            Vector3 newPosition = transform.TransformPoint(vertices[i]);
            // A vertex above world height 0.5 gets a tree with about a 5% chance, and the same
            // vertex can also get a flag.
            if (newPosition.y > 0.5f && Random.value > 0.95f)
            {
                Transform tree = NetworkSync.Create(treePrefab, newPosition, Quaternion.identity).transform;
            }
            // With rows 50 the margin is 5, so flags are kept to grid columns and rows 5 through
            // 45.
            float margin = rows / 10f;
            // The local height plus the object's y position must exceed flagMinTerrainHeight, and
            // the final roll passes about 90% of the time.
            if(x >= margin && y >= margin && x <= rows - margin && y <= rows - margin && vertices[i].z > -transform.position.y + flagMinTerrainHeight && Random.value > 0.1f)
            {
                FlagController nearestFlag = resourceController.NearestFlag(newPosition);
                bool nearbyFlag = false;
                if(nearestFlag != null && Vector3.Distance(nearestFlag.transform.position, newPosition) < 15) //don't spawn a flag within 15 spaces of another flag
                {
                    nearbyFlag = true;
                }
                if (!nearbyFlag)
                {
                    Transform flag = NetworkSync.Create(flagPrefab, newPosition, Quaternion.identity);
                    // Registering each flag immediately lets later vertices in this loop see it in
                    // the distance check; vertices are visited row by row, so earlier rows claim a
                    // spot first.
                    resourceController.AddFlag(flag.GetComponent<FlagController>());
                }
            }

        }
    }


    private void UpdateCollider()
    {
        // Must follow the height pass so collisions match the displaced surface.
        gameObject.GetComponent<MeshCollider>().sharedMesh = meshFilter.mesh;
    }

    private void CreateSquareMesh()
    {
        int widthSize = rows; // mesh starts as size of mesh altered in the editor, but it will resize
        Mesh mesh = new Mesh();
        // One vertex per grid point, row-major at index rows * row + col, matching GetIFromXY.
        Vector3[] vertices = new Vector3[widthSize * widthSize];
        Vector2[] uv = new Vector2[widthSize * widthSize];
        // Each of the (rows - 1) squared cells gets two triangles of three indices: rows 50 gives
        // 49 * 49 * 6 = 14406 entries.
        int[] triangles = new int[(widthSize - 1) * 2 * (widthSize - 1) * 3];

        int trianglePointer = 0;

        for (int row = 0; row < widthSize; row++)
        {
            for (int col = 0; col < widthSize; col++)
            {
                // Integer division centres the grid: rows 50 spans -25 to 24 on x and y, with z
                // left at 0 for the height pass.
                vertices[widthSize * row + col] = new Vector3(col - rows/2, row - rows/2, 0);
                uv[widthSize * row + col] = new Vector2((float)col / widthSize, (float)row / widthSize);
                // The last column and row only serve as far corners of cells, so they start no
                // cell of their own.
                if (col < widthSize - 1 && row < widthSize - 1)
                {
                    // The cell is split along its diagonal into
                    // (row,col),(row,col+1),(row+1,col+1) and (row,col),(row+1,col+1),(row+1,col).
                    triangles[trianglePointer] = (widthSize * row) + col;
                    triangles[trianglePointer + 1] = (widthSize * row) + col + 1;
                    triangles[trianglePointer + 2] = (widthSize * (row + 1)) + col + 1;
                    triangles[trianglePointer + 3] = (widthSize * row) + col;
                    triangles[trianglePointer + 4] = (widthSize * (row + 1)) + (col + 1);
                    triangles[trianglePointer + 5] = (widthSize * (row + 1)) + col;
                    trianglePointer += 6;
                }
            }
        }
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv = uv;
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
        meshFilter.mesh = mesh;
    }

    private void GenerateRandomMeshPerlin()
    {
        Mesh mesh = meshFilter.mesh;
        Vector3[] vertices = mesh.vertices;
        for (int i = 0; i < vertices.Length; i++)
        {
            // World x and z pick the noise sample, so the terrain shape depends on where the
            // object sits.
            Vector3 NewPosition = transform.TransformPoint(vertices[i]);
            float x = NewPosition.x;
            float z = NewPosition.z;


            // Two noise layers, one stretched over 33 world units and one over 55, each shifted by
            // its own tileSpawner offset.
            float xScaling1 = x / 33 + .01f + tileSpawner.xoffset1;
            float yScaling1 = z / 33 + .01f + tileSpawner.yoffset1;

            float xScaling2 = x / 55 + .01f + tileSpawner.xoffset2;
            float yScaling2 = z / 55 + .01f + tileSpawner.yoffset2;




            // Starts from the vertex's existing height. With noise values roughly 0 to 1, the
            // first layer adds about -2 to 8 and the second 0 to 0.5.
            float y = vertices[i].z + Mathf.PerlinNoise(xScaling1 * perlinScalar, yScaling1 * perlinScalar) * 10 - 2 + Mathf.PerlinNoise(xScaling2 * perlinScalar, yScaling2 * perlinScalar) / 2;
            //middle terrain is cut off slowly
            float falloffPoint = tileSpawner.falloffDistance;
            // Past the falloff distance d on any side, the overshoot squared over 4d is
            // subtracted: d 20 and x 30 give 100 / 80 = 1.25. A corner vertex past both x and z
            // loses both amounts.
            if (x > falloffPoint)
            {
                y -= Mathf.Pow(falloffPoint - x, 2) / (tileSpawner.falloffDistance * 4);
            }
            if (x < -falloffPoint)
            {
                y -= Mathf.Pow(falloffPoint + x, 2) / (tileSpawner.falloffDistance * 4);
            }
            if (z > falloffPoint)
            {
                y -= Mathf.Pow(falloffPoint - z, 2) / (tileSpawner.falloffDistance * 4);
            }
            if (z < -falloffPoint)
            {
                y -= Mathf.Pow(falloffPoint + z, 2) / (tileSpawner.falloffDistance * 4);
            }

            // lowest and highest are compared with values already on tileSpawner and are not reset
            // here, so they carry over between calls.
            if (y < tileSpawner.lowest)
            {
                tileSpawner.lowest = y;
            }
            if (y > tileSpawner.highest)
            {
                tileSpawner.highest = y;
            }
            vertices[i] = new Vector3(vertices[i].x, vertices[i].y, y);
        }
        // belowWater is only set to true here, when no vertex rose above 0.
        if (tileSpawner.highest <= 0)
        {
            belowWater = true;
        }
        
        // Edits above act on a copied array, and the mesh changes only with this assignment.
        mesh.vertices = vertices;
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
    }

    /// <summary>
    /// Replaces each height with a sum over a square window, each neighbour weighted 5 / (distance
    /// + 0.1). The sum is divided by 1 plus the neighbour count, not by the weight total. Upper
    /// bounds are exclusive, so radius 1 covers rows y-1 and y and columns x-1 and x.
    /// </summary>
    private void SmoothMesh(int radius)
    {
        Mesh mesh = meshFilter.mesh;
        Vector3[] vertices = mesh.vertices;
        // A second copy, so every sum reads the unsmoothed heights in vertices.
        Vector3[] smoothedVertices = mesh.vertices;
        for (int i = 0, l = vertices.Length; i < l; i++)
        {
            int x = GetXFromI(i);
            int y = GetYFromI(i);
            float averagedWaveHeight = 0;
            float averageDivisor = 1;
            int startY = Mathf.Max(0, y - radius);
            int endY = Mathf.Min(rows, y + radius);
            int startX = Mathf.Max(0, x - radius);
            int endX = Mathf.Min(rows, x + radius);
            for (int row = startY; row < endY; row++)
            {
                for (int col = startX; col < endX; col++)
                {
                    float distance = Vector2.Distance(new Vector2(x, y), new Vector2(col, row)) + .1f;
                    averagedWaveHeight += vertices[GetIFromXY(col, row)].z / (distance / 5);
                    averageDivisor++;
                }
            }
            smoothedVertices[i].z = averagedWaveHeight / averageDivisor;
        }
        mesh.vertices = smoothedVertices;
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
    }
	#endregion
	#region mesh tools
	public int GetIFromXY(int x, int y)
    {
        // Row-major: with rows 50, x 23 and y 2 give 123, and GetXFromI and GetYFromI recover 23
        // and 2 from it.
        return y * rows + x;
    }
    public int GetXFromI(int i)
    {
        return i % rows;
    }
    public int GetYFromI(int i)
    {
        return i / rows;
    }
	#endregion
}
