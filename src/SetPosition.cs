/*
 * Moves obj to the world position point when Go is called, logging its position before and after.
 */
using UnityEngine;

public class SetPosition : MonoBehaviour
{
    public Transform obj;
    public Vector3 point;

    public void Go()
    {
        Debug.Log("GetsHere22 obj.position = " + obj.position);
        obj.position = point;
        Debug.Log("GetsHere23 obj.position = " + obj.position);
    }
}
