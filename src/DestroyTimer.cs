/*
 * Destroys its own GameObject time seconds after Start runs.
 */
using UnityEngine;

public class DestroyTimer : MonoBehaviour
{
    [SerializeField]
    private float time;

    void Start() {
        Destroy(gameObject, time);
    }
}
