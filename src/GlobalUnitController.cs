using UnityEngine;
using UnityEngine.SceneManagement;
using System.Threading;
using System.Collections.Generic;

/// <summary>
/// Keeps one unit list per worker thread. Each thread steps through its own list one unit per pass,
/// round-robin.
/// </summary>
public class GlobalUnitController : MonoBehaviour
{
    private List<Attack>[] unitsList;   // array of lists
    private int[] currentUnit;

    private int logicalCores;
    private int currentAddUnitThread;

    private bool gameOver;
    private bool gamePaused;
    private int executionsBeforeCleanup = 100;
    private Thread[] thread;
    private BucketGrid[] bucketgrids;

    private int[] completedExecutions;

    public BucketGrid unitBucketGrid;

    private bool debugThreads = false;

    private int timeSinceLasteUpdate = 0;
    private Scene startScene;

    private bool IsMasterClient;
    private bool pausePrev = false;
    void Awake()
    {
        unitBucketGrid = GameObject.Find("UnitBucketGrid").GetComponent<BucketGrid>();
    }
    // Start is called before the first frame update
    void Start()
    {
        IsMasterClient = NetworkSync.IsMasterClient;
        bucketgrids = FindObjectsOfType<BucketGrid>();
        startScene = SceneManager.GetActiveScene();
        // One core is left free. Example: 8 logical cores give 7 worker threads and 7 lists.
        logicalCores = SystemInfo.processorCount - 1; //-1 is because we want to leave a thread open for the rest of the game
        completedExecutions = new int[logicalCores];
        unitsList = new List<Attack>[logicalCores];
        thread = new Thread[logicalCores];

        currentUnit = new int[logicalCores];
        for (int i = 0; i < logicalCores; i++)
        {
            currentUnit[i] = 0;
            unitsList[i] = new List<Attack>();
            int targetIndex = i;
            thread[i] = new Thread(() => UnitProcessingThread(targetIndex));
        }
        StartThreads();
    }

    /// <summary>
    /// New Thread objects are built every time because a stopped thread cannot be started again.
    /// A thread still running is aborted first, so none is left behind.
    /// </summary>
    void StartThreads()
    {
        for (int i = 0; i < logicalCores; i++)
        {
            if (thread[i] != null && thread[i].IsAlive) thread[i].Abort();
            int targetIndex = i;
            thread[i] = new Thread(() => UnitProcessingThread(targetIndex));
            thread[i].Start();
        }
    }
    public void StopThreads()
    {
        for (int i = 0; i < logicalCores; i++)
        {
            thread[i].Abort();
        }
    }

    /// <summary>
    /// Ties go to the lowest index. Returns 0 when the lists are missing.
    /// </summary>
    public int LeastPopulatedThread()
    {
        int leastPopulatedQueueSize = int.MaxValue;
        int leastPopulatedThreadIndex = 0;
        if (unitsList != null)
        {
            int threadQuantity = unitsList.Length;
            for (int i = 0; i < threadQuantity; i++)
            {
                int size = unitsList[i].Count;
                if (size < leastPopulatedQueueSize)
                {
                    leastPopulatedQueueSize = size;
                    leastPopulatedThreadIndex = i;
                }
            }
        }
        else
        {
            Debug.LogError("Unit's list is null!");
        }
        return leastPopulatedThreadIndex;
    }

    /// <summary>
    /// Returns the chosen list index. Callers must keep it and pass it back to RemoveUnit.
    /// </summary>
    public int AddUnit(Attack unit)
    {
        int leastPopulatedThread = LeastPopulatedThread(); //the thread to add to is determined by choosing the thread with the fewest current objects in that threads list, if its the same in all, it will add to the first.
        lock (unitsList[leastPopulatedThread]) unitsList[leastPopulatedThread].Add(unit);
        return leastPopulatedThread;
    }
    public void RemoveUnit(Attack unit, int threadToRemoveFrom) // remove unit from the thread's list if unit is not null
    {
        if(unitsList != null && unitsList[threadToRemoveFrom] != null && unit != null)
        {
            lock (unitsList[threadToRemoveFrom]) unitsList[threadToRemoveFrom].Remove(unit);
        }
    }




    /// <summary>
    /// Each pass updates at most one unit and then sleeps 5 ms. After executionsBeforeCleanup
    /// passes the thread does no more work until Update resets its counter.
    /// </summary>
    private void UnitProcessingThread(int threadID)
    {
        while (!gameOver)
        {
            if (completedExecutions[threadID] < executionsBeforeCleanup)
            {
                // Only the master client runs unit logic. Passes are still counted on every
                // client, so cleanup runs everywhere.
                if(IsMasterClient)
                {
                    List<Attack> currentList = unitsList[threadID];
                    int listLength = currentList.Count;
                    int unitIndex = currentUnit[threadID];
                    Attack unit = null;
                    // The main thread adds and removes units, so the unit is read under the list's lock.
                    lock (currentList)
                    {
                        if (listLength > 0 && currentList != null && unitIndex < currentList.Count) unit = currentList[unitIndex];
                    }
                    if (unit != null) unit.SlowUpdate();

                    currentUnit[threadID]++;
                    // Wraps to the first unit after the last one. An empty list keeps the index at
                    // 0.
                    if (currentUnit[threadID] >= listLength)
                    {
                        currentUnit[threadID] = 0;
                    }
                }
                
               completedExecutions[threadID]++;
               Thread.Sleep(5);
            }
        }
    }

    private void OnDestroy()
    {
        for (int i = 0; i < logicalCores; i++)
        {
            if (thread[i] != null)
            {
                thread[i].Abort(); // Ensure thread is cleaned up on destroy
            }
        }
    }

    private void Update()
    {
        if (gamePaused)
        {
            gamePaused = false;
        }
        timeSinceLasteUpdate = 0;
        DoCleanupIfDoneWithThreads();
    }

    /// <summary>
    /// Pausing aborts the workers. Resuming starts fresh threads with new lambdas.
    /// </summary>
    private void OnPause(bool paused)
    {
        if(paused)StopThreads();
        else StartThreads();
    }

    private void OnApplicationPause(bool paused)
    {
        OnPause(paused);
    }

    private void OnApplicationFocus(bool focus)
    {
        if (focus == true)
        {
            StartThreads();
        }
        else if (focus == false)
        {
            StopThreads();
        }

    }
    /// <summary>
    /// Does nothing until every thread has finished its batch of passes. It then flushes every
    /// bucket grid and resets the counters, but the reset happens only when bucketgrids exists.
    /// </summary>
    private void DoCleanupIfDoneWithThreads()
    {
        for (int i = 0; i < logicalCores; i++)
        {
            if(completedExecutions[i] != executionsBeforeCleanup)
            {
                return;
            }
        }
        if (bucketgrids != null)
        {
            for (int i = 0, l = bucketgrids.Length; i < l; i++)
            {
                if (bucketgrids[i] != null)
                {
                    bucketgrids[i].UpdateAllBucketablesInUpdateQueue();
                }

            }
            for (int i = 0; i < logicalCores; i++)
            {
                completedExecutions[i] = 0;
            }
        }
    }
}
