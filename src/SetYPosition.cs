using UnityEngine;

public class SetYPosition : MonoBehaviour
{
    public float ypos;

    // Start is called before the first frame update
    void Start()
    {
        transform.position = new Vector3(transform.position.x, ypos, transform.position.z);
    }
}
