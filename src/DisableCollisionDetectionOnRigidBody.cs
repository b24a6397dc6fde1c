using UnityEngine;

public class DisableCollisionDetectionOnRigidBody : MonoBehaviour
{

    private Rigidbody rb;
    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        // The body stays simulated, but takes part in no collisions or triggers. Needs a Rigidbody
        // on this object.
        rb.detectCollisions =false;
    }
}
