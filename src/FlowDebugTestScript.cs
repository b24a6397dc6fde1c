using UnityEngine;

public class FlowDebugTestScript : MonoBehaviour {

	FlowDebug flowDebug;
	// Use this for initialization
	void Start () {
		flowDebug = GetComponent<FlowDebug>();
		FlowDebug.Add("TEST",0);
	}
	
	// Update is called once per frame
	void Update () {
		// Each Space press appends another "TEST" entry and resets its key to 0.
		if(Input.GetKeyDown(KeyCode.Space)){
			FlowDebug.Add("TEST",0);
		}
	}
}
