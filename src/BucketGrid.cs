using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sorts ThreadableTransforms into hbuckets x vbuckets buckets starting at this transform's
/// position, so searches only look at nearby buckets. Worker threads may search it while only the
/// main thread changes it: adds, moves and removals are queued and applied in
/// UpdateAllBucketablesInUpdateQueue, while the workers rest.
/// </summary>
public class BucketGrid : MonoBehaviour
{
    public int hbuckets;
    public int vbuckets;
    public float bucketWidth;
    public float bucketHeight;

    public static SearchFilter emptySearchFilter = new SearchFilter();

    public class SearchFilter
    {
        public StratPlayer mustBeOnTeam;
        public Logic.trilean isUnit = Logic.trilean.falseOrTrue;
        // Reads NavMeshSourceTag.enabled, so only search with it on the main thread.
        public bool mustContainDisabledNavMeshSource;
    }

    // Searches may run on worker threads, so they use (object) comparisons and never Unity calls.
    Vector3 origin;
    List<ThreadableTransform>[] buckets;
    List<ThreadableTransform> updateQueue = new List<ThreadableTransform>();
    List<ThreadableTransform> removeQueue = new List<ThreadableTransform>();
    bool flushesOwnQueue;

    void Awake()
    {
        origin = transform.position;
        buckets = new List<ThreadableTransform>[hbuckets * vbuckets];
        for (int i = 0; i < buckets.Length; i++)
        {
            buckets[i] = new List<ThreadableTransform>();
        }
    }

    void Start()
    {
        // GlobalUnitController flushes the queue between its threads' batches; without one the
        // grid does it itself.
        flushesOwnQueue = FindObjectOfType<GlobalUnitController>() == null;
    }

    void LateUpdate()
    {
        if (flushesOwnQueue)
        {
            UpdateAllBucketablesInUpdateQueue();
        }
    }

    int Column(float x)
    {
        return Mathf.Clamp(Mathf.FloorToInt((x - origin.x) / bucketWidth), 0, hbuckets - 1);
    }

    int Row(float z)
    {
        return Mathf.Clamp(Mathf.FloorToInt((z - origin.z) / bucketHeight), 0, vbuckets - 1);
    }

    /// <summary>
    /// Positions outside the grid fall in the edge buckets.
    /// </summary>
    public int BucketIndex(Vector3 point)
    {
        return Row(point.z) * hbuckets + Column(point.x);
    }

    /// <summary>
    /// Adds or moves the bucketable at the next flush.
    /// </summary>
    public void QueueUpdateBucketable(ThreadableTransform bucketable)
    {
        if (!bucketable.queued)
        {
            bucketable.queued = true;
            updateQueue.Add(bucketable);
        }
    }

    /// <summary>
    /// Searches skip it at once; it leaves its bucket at the next flush.
    /// </summary>
    public void QueueRemoveBucketable(ThreadableTransform bucketable)
    {
        if (!bucketable.removed)
        {
            bucketable.removed = true;
            removeQueue.Add(bucketable);
        }
    }

    public void UpdateAllBucketablesInUpdateQueue()
    {
        for (int i = 0, count = updateQueue.Count; i < count; i++)
        {
            ThreadableTransform bucketable = updateQueue[i];
            bucketable.queued = false;
            int index = BucketIndex(bucketable.position);
            if (!bucketable.removed && index != bucketable.bucket)
            {
                if (bucketable.bucket >= 0)
                {
                    buckets[bucketable.bucket].Remove(bucketable);
                }
                buckets[index].Add(bucketable);
                bucketable.bucket = index;
            }
        }
        updateQueue.Clear();

        for (int i = 0, count = removeQueue.Count; i < count; i++)
        {
            ThreadableTransform bucketable = removeQueue[i];
            if (bucketable.bucket >= 0)
            {
                buckets[bucketable.bucket].Remove(bucketable);
                bucketable.bucket = -1;
            }
        }
        removeQueue.Clear();
    }

    public ThreadableTransform getNearestObject(Vector3 point, float radius)
    {
        return getNearestObject(point, radius, emptySearchFilter);
    }

    public ThreadableTransform getNearestObject(Vector3 point, float radius, SearchFilter filter)
    {
        return GetNearest(point, radius, filter, false, null);
    }

    /// <summary>
    /// The filter's mustBeOnTeam names the friendly side.
    /// </summary>
    public ThreadableTransform getNearestFriendly(Vector3 point, float radius, SearchFilter filter)
    {
        return getNearestObject(point, radius, filter);
    }

    /// <summary>
    /// Nearest bucketable that has a side other than side.
    /// </summary>
    public ThreadableTransform getNearestEnemy(Vector3 point, float radius, StratPlayer side)
    {
        return GetNearest(point, radius, emptySearchFilter, true, side);
    }

    public bool PositionEmpty(Vector3 point, SearchFilter filter, float radius)
    {
        return (object)getNearestObject(point, radius, filter) == null;
    }

    ThreadableTransform GetNearest(Vector3 point, float radius, SearchFilter filter, bool enemiesOnly, StratPlayer side)
    {
        ThreadableTransform nearest = null;
        float nearestSqrDistance = radius * radius;
        int maxColumn = Column(point.x + radius);
        int maxRow = Row(point.z + radius);
        for (int row = Row(point.z - radius); row <= maxRow; row++)
        {
            for (int column = Column(point.x - radius); column <= maxColumn; column++)
            {
                List<ThreadableTransform> bucket = buckets[row * hbuckets + column];
                for (int i = 0, count = bucket.Count; i < count; i++)
                {
                    ThreadableTransform bucketable = bucket[i];
                    if (bucketable.removed || !Passes(bucketable, filter))
                    {
                        continue;
                    }
                    if (enemiesOnly)
                    {
                        StratPlayer bucketableSide = SideOf(bucketable);
                        if ((object)bucketableSide == null || (object)bucketableSide == (object)side)
                        {
                            continue;
                        }
                    }
                    float sqrDistance = (bucketable.position - point).sqrMagnitude;
                    if (sqrDistance < nearestSqrDistance)
                    {
                        nearestSqrDistance = sqrDistance;
                        nearest = bucketable;
                    }
                }
            }
        }
        return nearest;
    }

    static StratPlayer SideOf(ThreadableTransform bucketable)
    {
        // Read through the cached Team, so a change of side is seen at once.
        return (object)bucketable.team == null ? null : bucketable.team.teamID;
    }

    static bool Passes(ThreadableTransform bucketable, SearchFilter filter)
    {
        if ((object)filter.mustBeOnTeam != null && (object)SideOf(bucketable) != (object)filter.mustBeOnTeam)
        {
            return false;
        }
        if (!Logic.TrileanMatchesBool(filter.isUnit, bucketable.isUnit))
        {
            return false;
        }
        if (filter.mustContainDisabledNavMeshSource)
        {
            return (object)bucketable.navMeshSourceTag != null && !bucketable.navMeshSourceTag.enabled;
        }
        return true;
    }
}
