/*
 * Every 0.2 seconds, asks the team's resource controller for the nearest flag and, if the flag is
 * within 2.5 units, calls Capture on it with this object's team and name. The first check waits a
 * random 0 to 5 seconds, so objects started together check at staggered times.
 */
using UnityEngine;

public class CaptureBase : MonoBehaviour {

	private Team team;

    private float capturebaseTimer;

    FlagController[] flags;
    FlagController nearestFlag;
    
    int currentFlag;
    float distanceToNearestBase;

    private ResourceControllerScriptableObject resourceController;
	// Use this for initialization
	void Start () {
        team = GetComponent<Team>();
        if(team == null){
            Debug.LogError("Couldn't find team component for gameObject: " + gameObject.name);
        }
        resourceController = team.resourceController;

        capturebaseTimer = Random.value*5f;
    }

    // Update is called once per frame
    void Update () {
        capturebaseTimer -= Time.deltaTime;
        if(capturebaseTimer <= 0) {
            capturebaseTimer = 0.2f;
            nearestFlag = resourceController.NearestFlag(transform.position);
            if(nearestFlag != null) {
                // When no flag is found the previous distance is kept, but it is only read when a
                // flag exists.
                distanceToNearestBase = Vector3.Distance(transform.position, nearestFlag.transform.position);
            }

            if(nearestFlag != null) {
                if(team != null) {
                if (distanceToNearestBase < 2.5f) {
                        nearestFlag.Capture(team, gameObject.name);
                }
                }else {
                    Debug.LogError("Team is null for gameobject: " + gameObject.name);
                }
            }
        }
	}
}
