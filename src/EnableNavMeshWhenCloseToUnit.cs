/*
 * Every half second after Start, looks up the tile bucket grid for the nearest tile within 30
 * units whose nav mesh source is disabled. It queues that tile's NavMeshSourceTag on the scene's
 * MapGeneratorTileSpawner to be enabled. Both grids are found by GameObject name in Start, and the
 * timer only starts when the tile grid exists.
 */
using UnityEngine;

public class EnableNavMeshWhenCloseToUnit : MonoBehaviour
{
    BucketGrid unitBucketGrid;
    NavMeshSourceTag navMeshSourceTag;
    public BucketGrid tileBucketGrid;
    MapGeneratorTileSpawner _mapGeneratorTileSpawner;
    /// <summary>
    /// Looks up the spawner on first access and caches it, so the slow FindObjectOfType search runs
    /// again only while the cached reference is null.
    /// </summary>
    MapGeneratorTileSpawner mapGeneratorTileSpawner
    {
        get
        {
            if (_mapGeneratorTileSpawner == null)
            {
                _mapGeneratorTileSpawner = FindObjectOfType<MapGeneratorTileSpawner>();
            }
            return _mapGeneratorTileSpawner;
        }
    }
    void Start()
    {
        navMeshSourceTag = GetComponent<NavMeshSourceTag>();
        var go = GameObject.Find("UnitBucketGrid");
        if (go != null)
        {
            unitBucketGrid = go.GetComponent<BucketGrid>();
        }
        else
        {
            Debug.LogWarning("No unit bucketgrid found in the scene! Make sure to add the StratBucketGrids prefab to the scene."+this.gameObject.name,this.gameObject);
        }

        var tileGo = GameObject.Find("TileBucketGrid");
        if (tileGo != null)
        {
            tileBucketGrid = tileGo.GetComponent<BucketGrid>();
            Invoke("GenerateNavMeshTimer", .5f);
        }
        else
        {
            Debug.LogWarning("No tile bucketgrid found in the scene! Make sure to add StratBucketGrids prefab to the scene."+this.gameObject.name, this.gameObject);
        }
    }

    void GenerateNavMeshTimer()
    {
        var searchFilter = new BucketGrid.SearchFilter();
        searchFilter.mustContainDisabledNavMeshSource = true;
        // The filter limits the search to tiles whose nav mesh source is still disabled. With none
        // in range, nothing is queued this tick.
        var nearest = tileBucketGrid.getNearestObject(transform.position, 30, searchFilter);
        if (nearest != null)
        {
            mapGeneratorTileSpawner.tilesToEnable.Enqueue(nearest.GetComponent<NavMeshSourceTag>());
        }


        // Reschedules itself with no stop condition, so the search repeats on every tick.
        Invoke("GenerateNavMeshTimer", .5f);
    }
}
