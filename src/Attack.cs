using UnityEngine;

/// <summary>
/// Picks the nearest enemy in range on a GlobalUnitController worker thread and fires projectiles
/// at it from the main thread.
/// </summary>
public class Attack : MonoBehaviour
{
    public float reloadTime = 2f;
    public float range = 6f;
    public float damage = 10f;
    public Transform projectilePrefab;

    Team team;
    Health health;
    GlobalUnitController globalUnitController;
    int threadIndex;
    float reloadTimer;

    // Read by SlowUpdate on a worker thread; the main thread sets them.
    BucketGrid unitBucketGrid;
    Vector3 position;
    StratPlayer stratPlayer;
    ThreadableTransform target;

    void Start()
    {
        team = GetComponent<Team>();
        health = GetComponent<Health>();
        position = transform.position;
        stratPlayer = team.teamID;
        ResourceControllerScriptableObject resourceController = team.resourceController;
        unitBucketGrid = resourceController.unitBucketGrid;
        globalUnitController = resourceController.globalUnitController;
        threadIndex = globalUnitController.AddUnit(this);
    }

    void OnDestroy()
    {
        if (globalUnitController != null)
        {
            globalUnitController.RemoveUnit(this, threadIndex);
        }
    }

    /// <summary>
    /// Runs on a worker thread, so it touches no Unity API.
    /// </summary>
    public void SlowUpdate()
    {
        target = unitBucketGrid.getNearestEnemy(position, range, stratPlayer);
    }

    void Update()
    {
        position = transform.position;
        stratPlayer = team.teamID;
        if (health.underConstruction)
        {
            return;
        }
        reloadTimer -= Time.deltaTime;
        ThreadableTransform currentTarget = target;
        if (reloadTimer <= 0 && currentTarget != null && currentTarget.gameObject.activeInHierarchy
            && Vector3.Distance(position, currentTarget.position) <= range)
        {
            reloadTimer = reloadTime;
            Fire(currentTarget.position);
        }
    }

    void Fire(Vector3 targetPosition)
    {
        Transform projectileTransform = Instantiate(projectilePrefab, transform.position + Vector3.up, Quaternion.identity);
        Projectile projectile = projectileTransform.GetComponent<Projectile>();
        projectile.SetTeam(team.teamID);
        projectile.damage = damage;
        projectile.SetTarget(targetPosition);
    }
}
