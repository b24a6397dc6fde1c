/*
 * Runs one of two inspector-set UnityEvents depending on whether NetworkSync reports this client
 * as master, and logs which branch ran. OnJoinedLobby triggers the same choice.
 */
using UnityEngine;
using UnityEngine.Events;

public class ExecuteOnClients : MonoBehaviour
{
    [SerializeField]
    UnityEvent clientAction;
    [SerializeField]
    UnityEvent masterAction;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void Execute()
    {
        // Exactly one event fires per call: masterAction on the master client and clientAction on
        // every other client.
        if (NetworkSync.IsMasterClient)
        {
            Debug.Log("Execute Master "+this.gameObject.name, this.gameObject);
            masterAction.Invoke();
        }
        else
        {
            Debug.Log("Execute Client " + this.gameObject.name, this.gameObject);
            clientAction.Invoke();
        }
    }

    public void OnJoinedLobby()
    {
        Debug.Log("OnJoinedLobby " + this.gameObject.name, this.gameObject);
        Execute();
    }
}
