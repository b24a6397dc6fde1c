using UnityEngine;

/// <summary>
/// Has no behaviour; only its presence on an object can matter.
/// </summary>
public class PlaceHoverObject : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }
}
