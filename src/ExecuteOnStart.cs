using UnityEngine;
using UnityEngine.Events;

public class ExecuteOnStart : MonoBehaviour
{
    public UnityEvent actions;

    // Start is called before the first frame update
    void Start()
    {
        // Fires once per enabled Start, after every object in the scene has run Awake.
        actions.Invoke();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
