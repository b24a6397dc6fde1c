using UnityEngine;

/// <summary>
/// Slides the door by openOffset from where it starts (its closed position) and back.
/// </summary>
public class Slide : MonoBehaviour
{
    public Transform door;
    public Vector3 openOffset;

    Vector3 closedPosition;

    void Start()
    {
        closedPosition = door.localPosition;
    }

    public void Open()
    {
        door.localPosition = closedPosition + openOffset;
    }

    public void Close()
    {
        door.localPosition = closedPosition;
    }
}
