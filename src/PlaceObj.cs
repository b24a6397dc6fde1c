using UnityEngine;

/// <summary>
/// Tracks whether some trigger collider currently overlaps this object.
/// </summary>
public class PlaceObj : MonoBehaviour
{   
    public bool isColliding;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter(){
        isColliding = true;
    }

    /// <summary>
    /// A single flag, so with two overlaps leaving either one clears it.
    /// </summary>
    private void OnTriggerExit(){
        isColliding = false;
    }

    public bool colliding(){
        return isColliding;
    }
}
