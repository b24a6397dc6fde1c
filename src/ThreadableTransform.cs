using UnityEngine;

/// <summary>
/// Copies the transform's position on the main thread so worker threads can read it, and keeps
/// this object in its BucketGrid.
/// </summary>
public class ThreadableTransform : MonoBehaviour
{
    public Vector3 position;
    public string gameObjectName;
    public string bucketGridName;
    public ResourceControllerScriptableObject resourceController;

    BucketGrid bucketGrid;

    // Cached on the main thread when joining, so the grid's filters never call Unity off it.
    // Not public, so Instantiate does not copy them.
    internal Team team;
    internal bool isUnit;
    internal NavMeshSourceTag navMeshSourceTag;

    // Kept by the grid: the bucket this is listed in (-1 for none), and its queue state.
    internal int bucket = -1;
    internal bool queued;
    internal bool removed;

    void Start()
    {
        position = transform.position;
        team = GetComponent<Team>();
        isUnit = GetComponent<UnitController>() != null;
        navMeshSourceTag = GetComponent<NavMeshSourceTag>();
        bucketGrid = resourceController.GetBucketgridByName(bucketGridName);
        bucketGrid.QueueUpdateBucketable(this);
    }

    void Update()
    {
        position = transform.position;
        if (bucketGrid.BucketIndex(position) != bucket)
        {
            bucketGrid.QueueUpdateBucketable(this);
        }
    }

    void OnDestroy()
    {
        // Null when destroyed before Start.
        if (bucketGrid != null)
        {
            bucketGrid.QueueRemoveBucketable(this);
        }
    }
}
