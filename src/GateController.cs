/*
 * Opens a gate's sliding door when a unit of the gate's own team is within one unit of the gate,
 * and closes it otherwise. It polls every 0.2 seconds through a coroutine that starts itself again
 * after each check. The team comes from the Team component on the same object, and nearby units
 * come from the scene's shared bucket grid.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class GateController : MonoBehaviour
{
    public BucketGrid bucketGrid;
    Team team;
    [SerializeField]
    GameObject modelDoorToDisable;
    public Slide slide;
    NavMeshObstacle obstacle;

    // Start is called before the first frame update
    void Start()
    {
        modelDoorToDisable.SetActive(false);

        obstacle = slide.transform.GetComponentInChildren<NavMeshObstacle>();

        bucketGrid = GameObject.Find("UnitBucketGrid").GetComponent<BucketGrid>();

        team = GetComponent<Team>();

        StartGateCheckTimer();
    }

    void StartGateCheckTimer ()
    {
        IEnumerator coroutine = Timer(0.2f);
        StartCoroutine(coroutine);
    }

    IEnumerator Timer(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        BucketGrid.SearchFilter filter = new BucketGrid.SearchFilter
        {
            isUnit = Logic.trilean.mustBeTrue,
            mustBeOnTeam = team.teamID
        };
        ThreadableTransform friendlyUnit = bucketGrid.getNearestFriendly(transform.position, 1f, filter);

        if (friendlyUnit != null)
        {
            // The distance is checked again against the same one-unit limit before opening, and
            // every other outcome closes the slide.
            if (Vector3.Distance(transform.position, friendlyUnit.position) < 1f)
            {
                slide.Open();
            }
            else
            {
                slide.Close();
            }
        }
        else
        {
            slide.Close();
        }

        StartGateCheckTimer();
    }
}
