using UnityEngine;

/// <summary>
/// Moves the PC camera rig across the map with the arrow keys.
/// </summary>
public class CameraControllerPC : MonoBehaviour
{
    public float speed = 20f;

    void Update()
    {
        Vector3 direction = Vector3.zero;
        if (Input.GetKey(KeyCode.LeftArrow)) { direction.x -= 1; }
        if (Input.GetKey(KeyCode.RightArrow)) { direction.x += 1; }
        if (Input.GetKey(KeyCode.DownArrow)) { direction.z -= 1; }
        if (Input.GetKey(KeyCode.UpArrow)) { direction.z += 1; }
        transform.position += direction * speed * Time.deltaTime;
    }
}
