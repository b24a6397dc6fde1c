using UnityEngine;

/// <summary>
/// Moves the object by speed units per second, independent of frame rate.
/// </summary>
public class Move : MonoBehaviour {
    [SerializeField]
    private Vector3 speed;

    void Start() {

    }

    void Update() {
        transform.position += speed * Time.deltaTime;
    }
}
