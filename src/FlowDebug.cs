/*
 * Keeps one scene-wide FlowDebug instance, either found lazily or registered in Awake, holding a
 * list of named status items mirrored as PlayerPrefs integers. Awake resets the key of each
 * serialized item to 0. Add resets the key to 0 and appends a FlowItem with the given value if an
 * instance exists. Set writes the value to the key directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FlowDebug : MonoBehaviour {

	public List<FlowItem> _flowItems;
	public List<FlowItem> flowItems;
	static FlowDebug _flowDebug;
	public static FlowDebug flowDebug{
		get{
			if (_flowDebug == null) {
			_flowDebug = FindObjectOfType<FlowDebug>();
			}
			return FlowDebug._flowDebug;
		}
		set{

			FlowDebug._flowDebug = value;
		}
	}


	[Serializable]
	public struct FlowItem
	{
		public string name;
		public int status;

		public FlowItem (string name, int status )
		{
			this.name = name;
			this.status = status;
		}
	}
	public Texture aTexture;
	void Awake () {
		if(flowItems==null) flowItems = new List<FlowItem>();
		// Registering here lets later static Add calls reach this instance without a scene search.
		flowDebug = this;
		for (int i = 0, n = flowItems.Count; i < n; i++) {
            PlayerPrefs.SetInt(flowItems[i].name, 0);
		}
	}

	// Use this for initialization
	public void Start () {
	
	}
	

	
	public static void Set(string name, int value){
        PlayerPrefs.SetInt(name, value);
    }
	
	public static void Add (string name, int value){
        PlayerPrefs.SetInt(name, 0);
        // With no instance in the scene, only the PlayerPrefs key is reset and the item is not
        // recorded.
        if (FlowDebug.flowDebug != null)
        {
            FlowDebug.flowDebug.flowItems.Add(new FlowItem(name, value));
        }
	}
}
