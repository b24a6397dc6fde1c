using UnityEngine;
using UnityEngine.Events;

public class KeyboardEvent : MonoBehaviour
{
    /// <summary>
    /// Configured in the Inspector; invoked on the combo.
    /// </summary>
    public UnityEvent action;

    public KeyCode key1;
    public KeyCode key2;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Fires once per press of key2 while key1 is held; pressing in reverse order does nothing.
        if (Input.GetKey(key1) && Input.GetKeyDown(key2))
        {
            Debug.Log("Gets here 0");
            action.Invoke();
        }
    }
}
