using UnityEngine;

public class Follow : MonoBehaviour
{
    [SerializeField]
    Transform transformToFollow;
    // Update is called once per frame
    void Update()
    {
        // Copies position only; rotation and scale keep their own values. Target moves made later
        // in the frame show up one frame late.
        transform.position = transformToFollow.position;
    }
}
