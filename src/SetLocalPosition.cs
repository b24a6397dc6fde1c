/*
 * Moves this object to a fixed position relative to its parent once, on start.
 */
using UnityEngine;

public class SetLocalPosition : MonoBehaviour
{
    [SerializeField] Vector3 localPosition;

    void Start()
    {
        transform.localPosition = localPosition;
    }
}
